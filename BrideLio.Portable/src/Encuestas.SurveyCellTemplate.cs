/*
 * Builds, in code, the visual tree for one survey row: a ViewCell holding a card with a title, a
 * date, instructions, a note, a "Participar" button, a "Comprobante" button and a tinted overlay.
 * Values come from two sources. Plain paths bind to the row's own item (Titulo, BColor,
 * EsContestada and the like). "BindingContext.*" paths use the object found under the name
 * "EncuestasPage" as their source, so sizes, margins, commands and the note come from the page's
 * view model. FindByName and FindResource search the cell's own name scope, then parentValues, and
 * for resources finally the application.
 */
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrideLio.Portable
{
    public partial class Encuestas : ContentPage
    {
        private sealed partial class TabContentTemplate
        {
            internal sealed partial class SurveyCellTemplate
            {
                internal object LoadDataTemplate()
                {
                    // The cell gets its own NameScope with itself registered as "celda" before any
                    // lookup, so FindByName has a scope to search first.
                    var celda = new ViewCell();
                    var nameScope = new NameScope();
                    NameScope.SetNameScope(celda, nameScope);
                    ((INameScope)nameScope).RegisterName("celda", celda);
                    if (celda.StyleId == null) celda.StyleId = "celda";

                    // The cell's scope holds only "celda", so this lookup is answered by the
                    // parentValues scopes. Every page-sourced binding below reuses this one
                    // result.
                    var page = FindByName(celda, "EncuestasPage");

                    // Side columns of 0.05* around a 1* centre leave the card about 91% of the
                    // width (1 / 1.1) and put a gutter of about 4.5% on each side.
                    var rootGrid = new Grid();
                    rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });
                    rootGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });

                    var cardFrame = new Frame { Padding = new Thickness(0, 0, 0, 0) };
                    Grid.SetColumn(cardFrame, 1);
                    // Margin and corner radius come from the page, so every card shares them,
                    // while the background colour follows each item's BColor.
                    cardFrame.SetBinding(View.MarginProperty, new Binding("BindingContext.MarginOpcion", source: page));
                    cardFrame.SetBinding(VisualElement.BackgroundColorProperty, "BColor");
                    cardFrame.SetBinding(Frame.CornerRadiusProperty, new Binding("BindingContext.VCornerRadius", source: page));

                    var frameGrid = new Grid();

                    // There are five auto-height rows: title, date, instructions, note and
                    // buttons. Columns of 1*, 1* and 0.7* give the last column 0.7 / 2.7, about
                    // 26% of the width, which is where the Participar button sits.
                    var contentGrid = new Grid { Padding = new Thickness(10) };
                    contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    contentGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    contentGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });

                    var tituloLabel = new Label
                    {
                        Padding = new Thickness(0),
                        FontAttributes = FontAttributes.Bold,
                        FontFamily = "Helvetica",
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.End
                    };
                    Grid.SetRow(tituloLabel, 0);
                    // The title spans all three columns, so long titles are not squeezed into the
                    // first column.
                    Grid.SetColumnSpan(tituloLabel, 3);
                    tituloLabel.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeTitle", source: page));
                    tituloLabel.SetBinding(Label.TextProperty, "Titulo");
                    tituloLabel.SetBinding(Label.TextColorProperty, "TColor");
                    contentGrid.Children.Add(tituloLabel);

                    var fechaLabel = new Label
                    {
                        Margin = new Thickness(0, 0, 0, 0),
                        Padding = new Thickness(0),
                        FontFamily = "Helvetica",
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    };
                    Grid.SetRow(fechaLabel, 1);
                    Grid.SetColumnSpan(fechaLabel, 2);
                    fechaLabel.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeSubtitle", source: page));
                    // The backslashes make the "d" in "de" and "del" literal. The text "de" and
                    // "del" comes out as written, with the month name taken from the current
                    // culture. For example, 5 March 2021 renders as "05 de March del 2021" under
                    // an English culture.
                    fechaLabel.SetBinding(Label.TextProperty, new Binding("FechaInicioPublicacion", stringFormat: "{0:dd \\de MMMM \\del yyyy}"));
                    fechaLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema8");
                    contentGrid.Children.Add(fechaLabel);

                    var instruccionesLabel = new Label
                    {
                        FontFamily = "Helvetica",
                        HorizontalTextAlignment = TextAlignment.Start,
                        LineBreakMode = LineBreakMode.WordWrap,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    Grid.SetRow(instruccionesLabel, 2);
                    Grid.SetColumnSpan(instruccionesLabel, 3);
                    instruccionesLabel.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size13", source: page));
                    // Instrucciones is turned into FormattedText by the "HtmlLabelConverter"
                    // resource. If no resource has that key, the cast yields null and the binding
                    // runs without a converter.
                    instruccionesLabel.SetBinding(Label.FormattedTextProperty, new Binding("Instrucciones", converter: (IValueConverter)FindResource("HtmlLabelConverter")));
                    instruccionesLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema7");
                    contentGrid.Children.Add(instruccionesLabel);

                    var notaLabel = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontFamily = "Helvetica",
                        HorizontalTextAlignment = TextAlignment.Start,
                        LineBreakMode = LineBreakMode.WordWrap,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    Grid.SetRow(notaLabel, 3);
                    Grid.SetColumnSpan(notaLabel, 3);
                    notaLabel.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size13", source: page));
                    // The note comes from the page, not the item, so every row shows the same note
                    // text.
                    notaLabel.SetBinding(Label.FormattedTextProperty, new Binding("BindingContext.Nota", source: page));
                    notaLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema7");
                    contentGrid.Children.Add(notaLabel);

                    var participarFrame = new Frame
                    {
                        Padding = new Thickness(0),
                        CornerRadius = 5f,
                        HorizontalOptions = LayoutOptions.End
                    };
                    Grid.SetRow(participarFrame, 4);
                    Grid.SetColumn(participarFrame, 2);
                    // Each frame gets its own brush from CreateGradient, because the gradient
                    // colours are bound per item.
                    participarFrame.Background = CreateGradient();

                    var participarButton = new RadButton
                    {
                        BackgroundColor = Color.Transparent,
                        FontAttributes = FontAttributes.Bold
                    };
                    // The "." parameter passes the row's item itself to the page's TapCommand, so
                    // one command serves every row.
                    participarButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.TapCommand", source: page));
                    participarButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                    participarButton.SetValue(Button.CornerRadiusProperty, 15);
                    participarButton.SetBinding(Button.FontSizeProperty, new Binding("BindingContext.Size12", source: page));
                    participarButton.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.HButon", source: page));
                    participarButton.Style = (Style)FindResource("ActionButtonStyle");
                    // The label is fixed text, not bound, so it is the same on every row.
                    participarButton.Text = "Participar>>";
                    participarButton.SetDynamicResource(Button.TextColorProperty, "ColorTema11");
                    participarFrame.Content = participarButton;
                    contentGrid.Children.Add(participarFrame);

                    // A margin of -10 cancels the content grid's padding of 10, so the overlay
                    // reaches the card's edges. It is sized by the 5-row, 3-column span.
                    var contestadaGrid = new Grid
                    {
                        Margin = new Thickness(-10, -10, -10, -10),
                        Opacity = 0.7
                    };
                    Grid.SetRowSpan(contestadaGrid, 5);
                    Grid.SetColumnSpan(contestadaGrid, 3);
                    contestadaGrid.SetBinding(VisualElement.BackgroundColorProperty, "BColor");
                    // When EsContestada is true, this layer at 0.7 opacity in the card's BColor is
                    // shown over the rows above.
                    contestadaGrid.SetBinding(VisualElement.IsVisibleProperty, "EsContestada");
                    // Children added later draw on top. Added here, the overlay sits above the
                    // title, labels and Participar button, but below the Comprobante button added
                    // next.
                    contentGrid.Children.Add(contestadaGrid);

                    var comprobanteFrame = new Frame
                    {
                        Padding = new Thickness(0),
                        CornerRadius = 5f
                    };
                    Grid.SetRow(comprobanteFrame, 4);
                    Grid.SetColumn(comprobanteFrame, 0);
                    // The Comprobante button sits in the first column of the button row and shows
                    // only when the item's IsVisibleComprobante is true. It is added after the
                    // overlay, so it stays drawn above it.
                    comprobanteFrame.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleComprobante");
                    comprobanteFrame.Background = CreateGradient();

                    var comprobanteButton = new RadButton
                    {
                        BackgroundColor = Color.Transparent
                    };
                    // The page's ComprobanteCommand is likewise given the whole item as its
                    // parameter.
                    comprobanteButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ComprobanteCommand", source: page));
                    comprobanteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                    comprobanteButton.SetValue(Button.CornerRadiusProperty, 15);
                    comprobanteButton.SetBinding(Button.FontSizeProperty, new Binding("BindingContext.Size12", source: page));
                    comprobanteButton.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.HButon", source: page));
                    comprobanteButton.Style = (Style)FindResource("ActionButtonStyle");
                    comprobanteButton.Text = "Comprobante";
                    comprobanteButton.SetDynamicResource(Button.TextColorProperty, "ColorTema11");
                    comprobanteFrame.Content = comprobanteButton;
                    contentGrid.Children.Add(comprobanteFrame);

                    frameGrid.Children.Add(contentGrid);
                    // The chain is cell, rootGrid, cardFrame, frameGrid, contentGrid. The cell's
                    // View is set last, once the whole tree is built.
                    cardFrame.Content = frameGrid;
                    rootGrid.Children.Add(cardFrame);
                    celda.View = rootGrid;
                    return celda;
                }

                /// <summary>
                /// Builds a two-stop brush whose colours follow the item's TColor and TColor2. Its
                /// BindingContext is bound to that of the nearest ancestor Frame, so the plain
                /// "TColor" paths resolve against the row's item.
                /// </summary>
                private static LinearGradientBrush CreateGradient()
                {
                    var brush = new LinearGradientBrush();
                    brush.SetBinding(BindableObject.BindingContextProperty,
                        new Binding("BindingContext", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Frame))));
                    // Start and end are both (1,1), and both stops sit at offset 0.
                    brush.StartPoint = new Point(1, 1);
                    brush.EndPoint = new Point(1, 1);

                    var firstStop = new GradientStop { Offset = 0f };
                    firstStop.SetBinding(GradientStop.ColorProperty, "TColor");
                    brush.GradientStops.Add(firstStop);

                    var secondStop = new GradientStop { Offset = 0f };
                    secondStop.SetBinding(GradientStop.ColorProperty, "TColor2");
                    brush.GradientStops.Add(secondStop);

                    return brush;
                }

                /// <summary>
                /// Searches the given object's name scope, then each BindableObject in parentValues
                /// in order, and returns the first match. Entries without a scope or that are not
                /// bindable are skipped, and null means no match.
                /// </summary>
                private object FindByName(BindableObject cell, string name)
                {
                    var found = NameScope.GetNameScope(cell)?.FindByName(name);
                    if (found != null) return found;

                    foreach (var value in parentValues)
                    {
                        if (value is BindableObject bindable)
                        {
                            found = NameScope.GetNameScope(bindable)?.FindByName(name);
                            if (found != null) return found;
                        }
                    }
                    return null;
                }

                /// <summary>
                /// Resolution runs in order. Each VisualElement in parentValues whose Resources
                /// holds the key wins first, then the application's Resources. Null means no match.
                /// Callers cast the result, and a null result casts to null without an exception.
                /// </summary>
                private object FindResource(string key)
                {
                    foreach (var value in parentValues)
                    {
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                            return resource;
                    }
                    // Application.Current can be null, and the null-conditional check then skips
                    // straight to returning null.
                    if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                        return appResource;
                    return null;
                }
            }
        }
    }
}
