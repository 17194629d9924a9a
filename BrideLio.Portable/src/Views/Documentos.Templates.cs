/*
 * Builds code-defined data templates for the Documentos page: a wrapping status label and a bold
 * header label. Font size, and the status width, bind to values on the page's own BindingContext,
 * while text and color come from each cell's data; header color comes from a resource lookup
 * instead.
 */
using System.Collections.Generic;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Documentos : ContentPage
    {
        private DataTemplate CreateEstatusCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(2, 0, 2, 0),
                    HorizontalOptions = LayoutOptions.Fill,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Source is the page itself, so the path goes through its BindingContext rather
                // than the row item that becomes the label's context.
                label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size11", source: this));
                // Unsourced bindings like these read Estatus and ColorTexto from the row's data
                // object.
                label.SetBinding(Label.TextProperty, "Estatus");
                label.SetBinding(Label.TextColorProperty, "ColorTexto");
                label.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.SizeEstatus", source: this));
                return label;
            });
        }

        private DataTemplate CreateHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size11", source: this));
                label.SetBinding(Label.TextProperty, "HeaderText");
                // Read once per created label, not bound, so later resource changes don't reach
                // existing headers; a non-Color value fails the cast.
                label.TextColor = (Color)FindStaticResource("ColorTema32");
                return label;
            });
        }

        /// <summary>
        /// Checks the page's resources before the application's, so a page entry shadows an
        /// app-wide one with the same key; absent from both, it throws.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
