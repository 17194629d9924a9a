// Stand-in for Telerik.XamarinForms.Primitives.TabViewItem, TabViewHeaderItem, TabViewHeader and RadToolbarBase
// (Telerik UI for Xamarin, not served here).
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    // One tab: its data item is the BindingContext of the tab and of its header and content views.
    public class TabViewItem : BindableObject
    {
        public TabViewItem(object dato, ControlTemplate plantillaEncabezado, ControlTemplate plantillaContenido)
        {
            BindingContext = dato;
            Header = Plantilla(new TabViewHeaderItem(), dato, plantillaEncabezado);
            Content = Plantilla(new ContentView(), dato, plantillaContenido);
        }

        // The header view; the tab view's ItemHeaderTemplate is its ControlTemplate.
        public TabViewHeaderItem Header { get; }

        // The content view; the tab view's ItemContentTemplate is its ControlTemplate.
        public ContentView Content { get; }

        public bool IsSelected
        {
            get => Header.IsSelected;
            set => Header.IsSelected = value;
        }

        // A templated view does not hand its BindingContext to its template's root, so the item is
        // given to each root the template adds.
        private static T Plantilla<T>(T vista, object dato, ControlTemplate plantilla) where T : ContentView
        {
            vista.ChildAdded += (sender, e) => SetInheritedBindingContext(e.Element, dato);
            vista.BindingContext = dato;
            vista.ControlTemplate = plantilla;
            return vista;
        }
    }

    // The templated parent of a tab's header, so {TemplateBinding IsSelected} reads this.
    public class TabViewHeaderItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewHeaderItem), false);

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }

    // A strip holding the header items side by side.
    public abstract class RadToolbarBase<T> : StackLayout where T : View
    {
        public static readonly BindableProperty OverflowPopupBackgroundColorProperty =
            BindableProperty.Create(nameof(OverflowPopupBackgroundColor), typeof(Color), typeof(RadToolbarBase<T>), Color.Default);

        public static readonly BindableProperty OverflowButtonTemplateProperty =
            BindableProperty.Create(nameof(OverflowButtonTemplate), typeof(DataTemplate), typeof(RadToolbarBase<T>), null);

        protected RadToolbarBase()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public Color OverflowPopupBackgroundColor
        {
            get => (Color)GetValue(OverflowPopupBackgroundColorProperty);
            set => SetValue(OverflowPopupBackgroundColorProperty, value);
        }

        public DataTemplate OverflowButtonTemplate
        {
            get => (DataTemplate)GetValue(OverflowButtonTemplateProperty);
            set => SetValue(OverflowButtonTemplateProperty, value);
        }
    }

    public class TabViewHeader : RadToolbarBase<TabViewHeaderItem>
    {
    }
}
