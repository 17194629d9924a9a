/*
 * Builds, in code, the cell that shows each temperature record in the page's list. A nested loader
 * class calls the page's cell builder, which lays out a bordered grid with the date across the
 * top, a photo on the left, and labelled rows for temperature, employee, name and mask. Texts,
 * photo and border colour bind to each row's item. Font sizes, photo height and the mask row's
 * visibility bind to the page's own BindingContext, so one page-level value drives every cell at
 * once.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Telerik.XamarinForms.Primitives;

namespace BrideLio.Portable
{
    /// <summary>
    /// Interfaz de usuario para la pantalla de temperaturas.
    /// </summary>
    public partial class Temperaturas : ContentPage
	{
        private Temperaturas TemperaturasPage;
        private ListView Lista;

        /// <summary>
        /// Loader of the list's cell: the page's CrearCeldaTemperatura.
        /// </summary>
        private sealed class PlantillaCelda
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, since the call goes through it.
            /// </summary>
            internal Temperaturas root;

            internal object LoadDataTemplate()
            {
                return root.CrearCeldaTemperatura();
            }
        }

        /// <summary>
        /// Crea la celda que muestra un registro de temperatura en la lista.
        /// </summary>
        private ViewCell CrearCeldaTemperatura()
        {
            var celda = new ViewCell { StyleId = "celda" };
            var contenedor = new Grid();

            var borde = new RadBorder
            {
                Margin = new Thickness(5, 0, 5, 25),
                Padding = new Thickness(5, 10, 0, 0),
                BackgroundColor = Color.White,
                BorderThickness = new Thickness(5),
                CornerRadius = new Thickness(9, 9, 9, 9)
            };
            // Without an explicit source, this binds to the row's item, so each record can choose
            // its own border colour.
            borde.SetBinding(RadBorder.BorderColorProperty, "ColorFondo");

            var rejilla = new Grid();
            // Three columns (photo, titles, values) size to their content, and the fourth keeps
            // the default width, which takes whatever space is left.
            rejilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rejilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rejilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rejilla.ColumnDefinitions.Add(new ColumnDefinition());
            // Row 0 holds the date, and rows 1 to 4 hold the four title and value pairs beside the
            // photo.
            for (int fila = 0; fila < 5; fila++)
            {
                rejilla.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            Label CrearEtiqueta(int fila, int columna, bool negrita, string fuente)
            {
                var etiqueta = new Label { FontFamily = "Helvetica" };
                if (negrita)
                {
                    etiqueta.FontAttributes = FontAttributes.Bold;
                }
                Grid.SetRow(etiqueta, fila);
                Grid.SetColumn(etiqueta, columna);
                // With source set to the page, the path "BindingContext.X" reads the page's view
                // model rather than the row's item, so one setting resizes every cell.
                etiqueta.SetBinding(Label.FontSizeProperty, new Binding(fuente, source: this));
                rejilla.Children.Add(etiqueta);
                return etiqueta;
            }

            Label CrearTitulo(int fila, string texto)
            {
                var titulo = CrearEtiqueta(fila, 1, true, "BindingContext.FuenteLetra");
                titulo.Text = texto;
                // A dynamic resource lets the title colour follow later changes to the
                // "ColorTema2" resource.
                titulo.SetDynamicResource(Label.TextColorProperty, "ColorTema2");
                return titulo;
            }

            Label CrearValor(int fila, string ruta, string formato)
            {
                var valor = CrearEtiqueta(fila, 2, false, "BindingContext.FuenteLetra");
                // With a null format the raw value is shown, as for the ID and the name.
                valor.SetBinding(Label.TextProperty, new Binding(ruta, stringFormat: formato));
                valor.TextColor = Color.Black;
                return valor;
            }

            var fecha = CrearEtiqueta(0, 0, true, "BindingContext.FuenteLetra2");
            Grid.SetColumnSpan(fecha, 4);
            fecha.HorizontalOptions = LayoutOptions.Center;
            fecha.VerticalOptions = LayoutOptions.Center;
            fecha.TextColor = Color.Black;
            // The backslashes make "de" and "del" literal text. Here hh is a 12-hour clock with a
            // tt designator, and the month name comes from the current culture.
            fecha.SetBinding(Label.TextProperty, new Binding("Fecha", stringFormat: "{0:dd \\de MMMM \\del yyyy hh:mm tt}"));

            var foto = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(foto, 1);
            Grid.SetRowSpan(foto, 4);
            Grid.SetColumn(foto, 0);
            foto.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.Height", source: this));
            foto.SetBinding(Image.SourceProperty, "URLazure");
            rejilla.Children.Add(foto);

            CrearTitulo(1, "Temperatura:");
            // F0 rounds to a whole number, so 36.6 is shown as "37 °C".
            var temperatura = CrearValor(1, "Temperatura", "{0:F0} °C");
            temperatura.Margin = new Thickness(0);
            temperatura.HorizontalOptions = LayoutOptions.Start;

            CrearTitulo(2, "Empleado:");
            CrearValor(2, "ID", null);

            var tituloNombre = CrearTitulo(3, "Nombre:");
            tituloNombre.Margin = new Thickness(0);
            var nombre = CrearValor(3, "Nombre", null);
            // Spanning into the remaining-space column gives long names room beyond the value
            // column's width.
            Grid.SetColumnSpan(nombre, 2);

            var tituloMascarilla = CrearTitulo(4, "Mascarilla:");
            tituloMascarilla.Margin = new Thickness(0);
            tituloMascarilla.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.MMascarilla", source: this));
            var mascarilla = CrearValor(4, "Mascarilla", null);
            // The title and the value share the same page flag, so the whole mask row appears or
            // hides together.
            mascarilla.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.MMascarilla", source: this));

            // The nesting is grid inside border inside the outer grid, and the outer grid becomes
            // the cell's view.
            borde.Content = rejilla;
            contenedor.Children.Add(borde);
            celda.View = contenedor;
            return celda;
        }
	}
}
