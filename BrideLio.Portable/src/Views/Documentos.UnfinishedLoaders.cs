/*
 * Builds in code the label views for item templates on the Documentos page. Each LoadDataTemplate
 * creates a Label whose font size and width bind to the BindingContext of the element named
 * "DocumentosPage", while its text binds to the list item. FindByName and FindResource search the
 * parentValues array in order, so a template's parentValues must be set before it loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrideLio.Portable.Views
{
    public partial class Documentos : ContentPage
    {
        /// <summary>
        /// Returns the first non-null match from the name scopes of the BindableObject entries, in
        /// array order, or null when no scope holds the name.
        /// </summary>
        private static object FindByName(object[] parentValues, string name)
        {
            foreach (var value in parentValues)
            {
                if (value is BindableObject bindable)
                {
                    var scope = NameScope.GetNameScope(bindable);
                    var found = scope?.FindByName(name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks each VisualElement's own Resources in array order, then the application
        /// resources, and returns null when the key is found nowhere.
        /// </summary>
        private static object FindResource(object[] parentValues, string key)
        {
            foreach (var value in parentValues)
            {
                if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                    return resource;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                return appResource;
            return null;
        }

        private sealed partial class DescripcionTemplate
        {
            internal object LoadDataTemplate()
            {
                var label = new Label();
                label.Margin = new Thickness(2.0, 0.0, 2.0, 0.0);
                var sizePage = FindByName(parentValues, "DocumentosPage");
                // The font size comes from the page's BindingContext rather than the item, so
                // every row uses the same Size11 value.
                label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size11", source: sizePage));
                label.LineBreakMode = LineBreakMode.WordWrap;
                // These bindings name no source, so they resolve against the item bound to the
                // row.
                label.SetBinding(Label.TextProperty, new Binding("Descripcion"));
                label.SetBinding(Label.TextColorProperty, new Binding("ColorTexto"));
                label.VerticalOptions = LayoutOptions.Fill;
                label.VerticalTextAlignment = TextAlignment.Center;
                var widthPage = FindByName(parentValues, "DocumentosPage");
                label.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.SizeDesc", source: widthPage));
                return label;
            }
        }

        private sealed class HeaderTextTemplate
        {
            /// <summary>
            /// This array is what FindByName and FindResource search.
            /// </summary>
            internal object[] parentValues;
            internal Documentos root;

            public HeaderTextTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                var label = new Label();
                label.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);
                label.FontAttributes = FontAttributes.Bold;
                var sizePage = FindByName(parentValues, "DocumentosPage");
                label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size11", source: sizePage));
                label.SetBinding(Label.TextProperty, new Binding("HeaderText"));
                // Casting the lookup result to Color throws if "ColorTema32" is missing or holds
                // another type.
                label.TextColor = (Color)FindResource(parentValues, "ColorTema32");
                label.VerticalTextAlignment = TextAlignment.Center;
                var widthPage = FindByName(parentValues, "DocumentosPage");
                label.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.SizeDesc", source: widthPage));
                return label;
            }
        }

        private sealed partial class DocumentoTemplate
        {
            internal object[] parentValues;
            internal Documentos root;

            public DocumentoTemplate()
            {
            }
        }
    }
}
