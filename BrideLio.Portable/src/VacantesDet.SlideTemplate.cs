using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class VacantesDet
    {
        /// <summary>
        /// Set to this page by InitializeComponent.
        /// </summary>
        internal VacantesDet VacantesPage;

        /// <summary>
        /// One slide: the vacancy card (post, date, description and requirements with tappable
        /// links, HR's comment, and the apply button that passes the vacancy's Id). Sizes and the
        /// command come from the page's BindingContext.
        /// </summary>
        private sealed class SlideLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Each slide's BindingContext is its Vacante, so bindings that need the view model go
            /// through this page's BindingContext.
            /// </summary>
            internal VacantesDet root;

            /// <summary>
            /// Called once per slide; each call builds a new tree, so nothing is shared between
            /// slides.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var tarjeta = new Grid { Margin = new Thickness(0, 6, 0, 6) };
                // Star widths total 1.445: the text column gets about 69%, the button column about
                // 28%, the last column nothing.
                foreach (var ancho in new[] { 0.025, 0.01, 1, 0.4, 0.01, 0 })
                    tarjeta.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ancho, GridUnitType.Star) });
                // Rows 0–7 size to their content; row 8 takes the space left.
                for (int fila = 0; fila < 8; fila++)
                    tarjeta.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                tarjeta.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

                var fondo = new RadBorder { CornerRadius = new Thickness(10) };
                fondo.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema20");
                // Added first so it draws under the rest; it spans all nine rows and columns 1–3.
                Grid.SetRowSpan(fondo, 9);
                Grid.SetColumn(fondo, 1);
                Grid.SetColumnSpan(fondo, 3);
                tarjeta.Children.Add(fondo);

                var puesto = new Label { FontAttributes = FontAttributes.Bold, FontFamily = "Helvetica", VerticalOptions = LayoutOptions.Center };
                puesto.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeTitle", source: root));
                puesto.SetBinding(Label.TextProperty, "Puesto");
                puesto.SetDynamicResource(Label.TextColorProperty, "ColorTema30");
                var marcoPuesto = Vacantes.Degradado(new Frame { Padding = new Thickness(10, 3, 0, 3), CornerRadius = 10, Content = puesto });
                Grid.SetColumn(marcoPuesto, 1);
                Grid.SetColumnSpan(marcoPuesto, 2);
                tarjeta.Children.Add(marcoPuesto);

                // The backslashes keep the d of "de" and "del" literal instead of a day number;
                // the month name follows the current culture.
                tarjeta.Children.Add(Texto(1, false, "FechaInicioPublicacion", "{0:dd \\de MMMM \\del yyyy}", null));
                tarjeta.Children.Add(Texto(2, false, null, null, "Descripcion:"));
                tarjeta.Children.Add(Enlaces(3, "Descripcion"));
                tarjeta.Children.Add(Texto(4, true, null, null, "Requisitos:"));
                tarjeta.Children.Add(Enlaces(5, "Requerimientos"));
                var tituloComentario = Texto(6, true, null, null, "Comentario:");
                tituloComentario.SetBinding(VisualElement.IsVisibleProperty, "VibleComentario");
                tarjeta.Children.Add(tituloComentario);
                var comentario = Texto(7, false, "ComentarioEstatus", null, null);
                comentario.SetBinding(VisualElement.IsVisibleProperty, "VibleComentario");
                tarjeta.Children.Add(comentario);

                var boton = new RadButton { BackgroundColor = Color.Transparent, CornerRadius = 15 };
                boton.SetDynamicResource(VisualElement.StyleProperty, "ActionButtonStyle");
                // The command comes from the view model, its parameter from the slide's Vacante,
                // so AplicarCommand receives the vacancy's Id.
                boton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AplicarCommand", source: root));
                boton.SetBinding(Button.CommandParameterProperty, "Id");
                boton.SetBinding(Button.FontSizeProperty, new Binding("BindingContext.SizeTitle", source: root));
                boton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleBoton");
                boton.SetBinding(Button.TextProperty, "Boton");
                boton.SetDynamicResource(Button.TextColorProperty, "ColorTema11");
                var marcoBoton = Vacantes.Degradado(new Frame { Padding = new Thickness(0), CornerRadius = 25, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Start, Content = boton });
                marcoBoton.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.HBoton", source: root));
                // Bound like the button itself, so a hidden button leaves no empty frame.
                marcoBoton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleBoton");
                // Rows 4–6 of columns 3–4, beside the requirements and the comment.
                Grid.SetRow(marcoBoton, 4);
                Grid.SetRowSpan(marcoBoton, 3);
                Grid.SetColumn(marcoBoton, 3);
                Grid.SetColumnSpan(marcoBoton, 2);
                tarjeta.Children.Add(marcoBoton);

                var borde = new RadBorder { Margin = new Thickness(0), BackgroundColor = Color.Transparent, Content = new ScrollView { Content = tarjeta } };
                var raiz = new Grid();
                raiz.RowDefinitions.Add(new RowDefinition());
                var pie = new RowDefinition();
                // The first row is one star, so the default HFooter of 0.25 leaves the card 1/1.25
                // = 80% of the height.
                pie.SetBinding(RowDefinition.HeightProperty, new Binding("BindingContext.HFooter", source: root));
                raiz.RowDefinitions.Add(pie);
                raiz.Children.Add(borde);
                return raiz;
            }

            private Label Texto(int fila, bool negrita, string ruta, string formato, string texto)
            {
                // A constant caption; when ruta is given the binding replaces it.
                var label = new Label { FontFamily = "Helvetica", FontAttributes = negrita ? FontAttributes.Bold : FontAttributes.None, Text = texto };
                Grid.SetRow(label, fila);
                Grid.SetColumn(label, 2);
                label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeSubtitle", source: root));
                if (ruta != null)
                    label.SetBinding(Label.TextProperty, new Binding(ruta, stringFormat: formato));
                // Only the date row (1) takes ColorTema8.
                label.SetDynamicResource(Label.TextColorProperty, fila == 1 ? "ColorTema8" : "ColorTema7");
                return label;
            }

            // Links in the text become tappable spans that open the browser.
            private Label Enlaces(int fila, string ruta)
            {
                var label = Texto(fila, false, null, null, null);
                label.LineBreakMode = LineBreakMode.WordWrap;
                label.SetBinding(Label.FormattedTextProperty, new Binding(ruta, converter: new HtmlLabelConverter()));
                return label;
            }
        }
    }
}
