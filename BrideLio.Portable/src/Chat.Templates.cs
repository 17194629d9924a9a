using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    public partial class Chat : ContentPage
    {
        private sealed partial class MessageTemplate
        {
            /// <summary>
            /// Builds the cell for one chat row. All three layouts share one root Grid and are
            /// stacked in the same cell, so the item's Isline, IsIn and IsOut flags must select
            /// exactly one of them; if two are true the layouts draw on top of each other.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var celda = new ViewCell();
                var nameScope = new NameScope();
                // The name scope lets bindings or lookups inside this cell find it by the name
                // "celda" without clashing with other cells built from the same template.
                NameScope.SetNameScope(celda, nameScope);
                ((INameScope)nameScope).RegisterName("celda", celda);
                if (celda.StyleId == null)
                    celda.StyleId = "celda";

                var root = new Grid();

                // Separator row: text centered between two lines
                var separatorGrid = new Grid { Margin = new Thickness(0d) };
                separatorGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Isline"));
                separatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The Auto middle column sizes to the label text, and the two star columns share
                // what remains equally. This keeps the text centered whatever its length.
                separatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                separatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The line runs from x = 5 to x = 2000, much wider than a star column, and the
                // column clips it. Any column width is therefore filled without measuring. Y = 10
                // places it level with the first line of the label text.
                var leftLine = new Line
                {
                    Stroke = new SolidColorBrush(Color.Black),
                    StrokeThickness = 1d,
                    X1 = 5d,
                    X2 = 2000d,
                    Y1 = 10d,
                    Y2 = 10d
                };
                // This line gets no Grid.SetColumn call, so it stays in column 0, the left star
                // column.
                separatorGrid.Children.Add(leftLine);

                var separatorLabel = new Label
                {
                    Padding = new Thickness(0d, 0d, 0d, 0d),
                    FontFamily = "Helvetica",
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(separatorLabel, 0);
                Grid.SetColumn(separatorLabel, 1);
                separatorLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                separatorGrid.Children.Add(separatorLabel);

                var rightLine = new Line
                {
                    Stroke = new SolidColorBrush(Color.Black),
                    StrokeThickness = 1d,
                    X1 = 5d,
                    X2 = 2000d,
                    Y1 = 10d,
                    Y2 = 10d
                };
                Grid.SetColumn(rightLine, 2);
                separatorGrid.Children.Add(rightLine);

                root.Children.Add(separatorGrid);

                // Incoming message bubble
                var incomingGrid = new Grid { Margin = new Thickness(5d) };
                incomingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsIn"));
                incomingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Column 0 is Auto and the bubble sits in it, so the bubble grows with its text.
                // The trailing star column takes up the unused width on the right.
                incomingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var incomingBorder = new RadBorder
                {
                    Margin = new Thickness(5d, 0d, 0d, 0d),
                    Padding = new Thickness(5d),
                    BorderColor = Color.Black,
                    CornerRadius = new Thickness(0d, 9d, 9d, 9d)
                };
                Grid.SetColumn(incomingBorder, 0);
                // The colour comes from a dynamic resource, so a theme change recolours bubbles
                // that are already shown. If "ColorTema2" is missing, the bubble keeps the default
                // background.
                incomingBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema2");

                var incomingContent = new Grid();
                incomingContent.RowDefinitions.Add(new RowDefinition());
                incomingContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var incomingText = new Label
                {
                    Padding = new Thickness(0d, 0d, 0d, 0d),
                    FontFamily = "Helvetica",
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(incomingText, 0);
                incomingText.SetBinding(Label.TextProperty, new Binding("Text"));
                incomingContent.Children.Add(incomingText);

                var incomingTime = new Label
                {
                    FontAttributes = FontAttributes.None,
                    FontFamily = "Helvetica",
                    FontSize = 11d,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.End
                };
                Grid.SetRow(incomingTime, 1);
                // The format gives 12-hour time with an AM/PM marker, for example 14:05 shows as
                // "02:05 PM". The marker text follows the current culture.
                incomingTime.SetBinding(Label.TextProperty, new Binding("Fecha", stringFormat: "{0:hh:mm tt}"));
                incomingContent.Children.Add(incomingTime);

                incomingBorder.Content = incomingContent;
                incomingGrid.Children.Add(incomingBorder);
                root.Children.Add(incomingGrid);

                // Outgoing message bubble
                var outgoingGrid = new Grid { Margin = new Thickness(5d) };
                outgoingGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOut"));
                // The leading star column pushes the Auto column 1, which holds the bubble, to the
                // right edge. Column 2 is Auto and holds nothing, so it takes no width.
                outgoingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                outgoingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                outgoingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var outgoingBorder = new RadBorder
                {
                    Margin = new Thickness(0d, 5d, 0d, 0d),
                    Padding = new Thickness(5d),
                    BorderColor = Color.Black,
                    CornerRadius = new Thickness(9d, 0d, 9d, 9d)
                };
                Grid.SetColumn(outgoingBorder, 1);
                // The outgoing bubble uses "ColorTema", and the incoming one uses "ColorTema2".
                outgoingBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema");

                var outgoingContent = new Grid();
                outgoingContent.RowDefinitions.Add(new RowDefinition());
                outgoingContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var outgoingText = new Label
                {
                    Padding = new Thickness(0d, 0d, 0d, 0d),
                    FontFamily = "Helvetica",
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(outgoingText, 0);
                outgoingText.SetBinding(Label.TextProperty, new Binding("Text"));
                outgoingContent.Children.Add(outgoingText);

                var outgoingTime = new Label
                {
                    FontAttributes = FontAttributes.None,
                    FontFamily = "Helvetica",
                    FontSize = 11d,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.End
                };
                Grid.SetRow(outgoingTime, 1);
                outgoingTime.SetBinding(Label.TextProperty, new Binding("Fecha", stringFormat: "{0:hh:mm tt}"));
                outgoingContent.Children.Add(outgoingTime);

                outgoingBorder.Content = outgoingContent;
                outgoingGrid.Children.Add(outgoingBorder);
                root.Children.Add(outgoingGrid);

                celda.View = root;
                return celda;
            }
        }

        private sealed class UserItemTemplate
        {
            internal Chat root;

            /// <summary>
            /// Builds the row of one contact: photo, name and unread badge; a tap passes the cell to TapCommand.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var celda = new ViewCell();
                var fila = new Grid { Padding = new Thickness(5d) };
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var tap = new TapGestureRecognizer { CommandParameter = celda };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapCommand", source: root));
                fila.GestureRecognizers.Add(tap);

                var foto = new Image { Aspect = Aspect.AspectFill, HeightRequest = 50d, WidthRequest = 50d };
                foto.SetBinding(Image.SourceProperty, new Binding("ProfileImageSource"));
                fila.Children.Add(foto);

                var nombre = new Label { FontFamily = "Helvetica", VerticalTextAlignment = TextAlignment.Center };
                Grid.SetColumn(nombre, 1);
                nombre.SetBinding(Label.TextProperty, new Binding("Name"));
                nombre.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                fila.Children.Add(nombre);

                var sinLeer = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Center, WidthRequest = 30d };
                Grid.SetColumn(sinLeer, 2);
                sinLeer.SetBinding(Label.TextProperty, new Binding("MensajesSinLeer"));
                sinLeer.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColorMensajesSinLeer"));
                sinLeer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleMensajesSinLeer"));
                fila.Children.Add(sinLeer);

                celda.View = fila;
                return celda;
            }
        }
    }
}
