// Stand-in for Telerik.XamarinForms.Primitives.RadSlideView (Telerik UI for Xamarin, not served here):
// shows the item at SelectedIndex through ItemTemplate.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadSlideView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadSlideView), null,
                propertyChanged: (b, o, n) => ((RadSlideView)b).CambiarOrigen(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadSlideView), null,
                propertyChanged: (b, o, n) => ((RadSlideView)b).Mostrar());

        // TwoWay by default: a slide moved on the view goes back to the bound index.
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadSlideView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadSlideView)b).Mostrar());

        private static readonly BindablePropertyKey CurrentItemPropertyKey =
            BindableProperty.CreateReadOnly(nameof(CurrentItem), typeof(object), typeof(RadSlideView), null);

        public static readonly BindableProperty CurrentItemProperty = CurrentItemPropertyKey.BindableProperty;

        /// <summary>
        /// Only stored: this stub paints no indicator dots and no previous/next slide buttons, so
        /// these colors change nothing, unlike Telerik's RadSlideView, which paints them.
        /// </summary>
        public static readonly BindableProperty IndicatorColorProperty =
            BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(RadSlideView), Color.Default);

        public static readonly BindableProperty SelectedIndicatorColorProperty =
            BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color), typeof(RadSlideView), Color.Default);

        public static readonly BindableProperty SlideButtonsColorProperty =
            BindableProperty.Create(nameof(SlideButtonsColor), typeof(Color), typeof(RadSlideView), Color.Default);

        /// <summary>
        /// Only stored: this stub offers no swipe or buttons, so the slide changes only when
        /// SelectedIndex is set. Telerik's control lets the user move between slides and, when this
        /// is true, wraps from the last slide to the first.
        /// </summary>
        public static readonly BindableProperty IsInfiniteScrollingEnabledProperty =
            BindableProperty.Create(nameof(IsInfiniteScrollingEnabled), typeof(bool), typeof(RadSlideView), false);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object CurrentItem => GetValue(CurrentItemProperty);

        public Color IndicatorColor
        {
            get => (Color)GetValue(IndicatorColorProperty);
            set => SetValue(IndicatorColorProperty, value);
        }

        public Color SelectedIndicatorColor
        {
            get => (Color)GetValue(SelectedIndicatorColorProperty);
            set => SetValue(SelectedIndicatorColorProperty, value);
        }

        public Color SlideButtonsColor
        {
            get => (Color)GetValue(SlideButtonsColorProperty);
            set => SetValue(SlideButtonsColorProperty, value);
        }

        public bool IsInfiniteScrollingEnabled
        {
            get => (bool)GetValue(IsInfiniteScrollingEnabledProperty);
            set => SetValue(IsInfiniteScrollingEnabledProperty, value);
        }

        private void CambiarOrigen(INotifyCollectionChanged anterior, INotifyCollectionChanged nuevo)
        {
            if (anterior != null)
                anterior.CollectionChanged -= CambioColeccion;
            if (nuevo != null)
                nuevo.CollectionChanged += CambioColeccion;
            Mostrar();
        }

        private void CambioColeccion(object sender, NotifyCollectionChangedEventArgs e)
        {
            Mostrar();
        }

        // The slide at SelectedIndex becomes CurrentItem and is shown as the content, built from
        // ItemTemplate with the item as its BindingContext. An index outside the items shows nothing.
        private void Mostrar()
        {
            var items = ItemsSource?.Cast<object>().ToList();
            object item = items != null && SelectedIndex >= 0 && SelectedIndex < items.Count ? items[SelectedIndex] : null;
            SetValue(CurrentItemPropertyKey, item);
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }
            var vista = (View)ItemTemplate.CreateContent();
            vista.BindingContext = item;
            Content = vista;
        }
    }
}
