// Stand-in for Telerik.XamarinForms.Primitives.RadTabView and TabViewUtilities (Telerik UI for Xamarin, not served here):
// one TabViewItem per ItemsSource item, a header strip and the selected item's content.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadTabView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadTabView), null,
                propertyChanged: (b, o, n) => ((RadTabView)b).CambiarOrigen(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty ItemHeaderTemplateProperty =
            BindableProperty.Create(nameof(ItemHeaderTemplate), typeof(ControlTemplate), typeof(RadTabView), null,
                propertyChanged: (b, o, n) => ((RadTabView)b).AplicarPlantillas());

        public static readonly BindableProperty ItemContentTemplateProperty =
            BindableProperty.Create(nameof(ItemContentTemplate), typeof(ControlTemplate), typeof(RadTabView), null,
                propertyChanged: (b, o, n) => ((RadTabView)b).AplicarPlantillas());

        // TwoWay by default: a tab chosen on the view goes back to the bound property.
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(TabViewItem), typeof(RadTabView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadTabView)b).Seleccionar((TabViewItem)o, (TabViewItem)n));

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(TabViewHeader), typeof(RadTabView), null,
                propertyChanged: (b, o, n) => ((RadTabView)b).CambiarEncabezado((TabViewHeader)o, (TabViewHeader)n));

        private readonly ObservableCollection<TabViewItem> items = new ObservableCollection<TabViewItem>();
        /// <summary>
        /// The header strip always sits in the top row here. Telerik's RadTabView can place its
        /// header elsewhere through HeaderPosition, which this stub does not have.
        /// </summary>
        private readonly Grid raiz = new Grid { RowSpacing = 0 };
        private readonly ContentView contenido = new ContentView();

        public RadTabView()
        {
            raiz.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            raiz.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Grid.SetRow(contenido, 1);
            raiz.Children.Add(contenido);
            Content = raiz;
            Header = new TabViewHeader();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ControlTemplate ItemHeaderTemplate
        {
            get => (ControlTemplate)GetValue(ItemHeaderTemplateProperty);
            set => SetValue(ItemHeaderTemplateProperty, value);
        }

        public ControlTemplate ItemContentTemplate
        {
            get => (ControlTemplate)GetValue(ItemContentTemplateProperty);
            set => SetValue(ItemContentTemplateProperty, value);
        }

        public TabViewItem SelectedItem
        {
            get => (TabViewItem)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public TabViewHeader Header
        {
            get => (TabViewHeader)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        // Filled as soon as ItemsSource is set, one TabViewItem per item, in order.
        public ObservableCollection<TabViewItem> Items => items;

        private void CambiarOrigen(INotifyCollectionChanged anterior, INotifyCollectionChanged nuevo)
        {
            if (anterior != null)
                anterior.CollectionChanged -= CambioColeccion;
            if (nuevo != null)
                nuevo.CollectionChanged += CambioColeccion;
            Construir();
        }

        private void CambioColeccion(object sender, NotifyCollectionChangedEventArgs e)
        {
            Construir();
        }

        // Rebuilds the tabs from ItemsSource. A selected tab whose item is still there stays
        // selected (as the new TabViewItem of that item); otherwise nothing is selected.
        private void Construir()
        {
            object datoSeleccionado = SelectedItem?.BindingContext;
            foreach (var item in items)
                Header?.Children.Remove(item.Header);
            items.Clear();
            if (ItemsSource != null)
            {
                foreach (object dato in ItemsSource)
                {
                    var item = new TabViewItem(dato, ItemHeaderTemplate, ItemContentTemplate);
                    // A tab is chosen here only by tapping its header. The stub has no swiping
                    // between contents, which Telerik's RadTabView offers.
                    item.Header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedItem = item) });
                    items.Add(item);
                    Header?.Children.Add(item.Header);
                }
            }
            SelectedItem = datoSeleccionado == null ? null : items.FirstOrDefault(i => Equals(i.BindingContext, datoSeleccionado));
        }

        private void AplicarPlantillas()
        {
            foreach (var item in items)
            {
                item.Header.ControlTemplate = ItemHeaderTemplate;
                item.Content.ControlTemplate = ItemContentTemplate;
            }
        }

        private void Seleccionar(TabViewItem anterior, TabViewItem nuevo)
        {
            if (anterior != null)
                anterior.IsSelected = false;
            if (nuevo != null)
                nuevo.IsSelected = true;
            contenido.Content = nuevo?.Content;
        }

        private void CambiarEncabezado(TabViewHeader anterior, TabViewHeader nuevo)
        {
            if (anterior != null)
            {
                raiz.Children.Remove(anterior);
                foreach (var item in items)
                    anterior.Children.Remove(item.Header);
            }
            if (nuevo != null)
            {
                Grid.SetRow(nuevo, 0);
                raiz.Children.Add(nuevo);
                foreach (var item in items)
                    nuevo.Children.Add(item.Header);
            }
        }
    }

    // The same bindable properties as RadTabView's, for code that sets them through this class.
    public static class TabViewUtilities
    {
        public static readonly BindableProperty ItemsSourceProperty = RadTabView.ItemsSourceProperty;
        public static readonly BindableProperty ItemHeaderTemplateProperty = RadTabView.ItemHeaderTemplateProperty;
        public static readonly BindableProperty ItemContentTemplateProperty = RadTabView.ItemContentTemplateProperty;
    }
}
