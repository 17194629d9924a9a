/*
 * Builds in code the view tree for one cell of an image list. Each cell has a tappable photo with
 * a semi-transparent strip over it holding a description and rating bars, plus an action row. The
 * action row has a like button that opens a reaction popup, a download button and a position
 * counter. Plain binding paths resolve against the cell's own item, while paths passed to
 * PageBinding resolve against the page held in root. That page supplies the commands, font sizes
 * and the image total. FindResource reads root.Resources, so root has to be assigned before
 * LoadDataTemplate is called.
 */
namespace BrideLio.Portable {
    using Telerik.XamarinForms.Input;
    using Telerik.XamarinForms.Primitives;
    using Xamarin.Forms;
    
    
    public partial class EventosImagen : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class CeldaTemplate {
            
            /// <summary>
            /// Page that owns this template. It is the explicit binding source for every
            /// PageBinding and the first dictionary FindResource searches.
            /// </summary>
            internal EventosImagen root;
            
            /// <summary>
            /// Each call builds a new, independent tree and returns its outer Grid. Nothing is
            /// cached, so cells share no views, only root.
            /// </summary>
            internal object LoadDataTemplate() {
                // Three rows at 0.001, 1 and 0.001 star. The star total is 1.002, so the middle
                // row takes 1/1.002, about 99.8% of the height, and the outer rows are almost
                // zero. This Grid is also the source for the long-press parameter below.
                var celda = new Grid { StyleId = "celda" };
                celda.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.001, GridUnitType.Star) });
                celda.RowDefinitions.Add(new RowDefinition());
                celda.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.001, GridUnitType.Star) });
                
                var borde = new RadBorder {
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    BorderThickness = new Thickness(0),
                    CornerRadius = new Thickness(0)
                };
                // Row 1 is the near-full-height middle row of celda.
                Grid.SetRow(borde, 1);
                // Dynamic resources follow later replacements of "ColorTema2" at runtime, unlike a
                // one-time lookup.
                borde.SetDynamicResource(RadBorder.BorderColorProperty, "ColorTema2");
                
                // Rows: star for the photo, then auto rows for the overlay strip and the action
                // bar.
                var contenido = new Grid();
                contenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                contenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contenido.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                
                var foto = new Image();
                // Spanning rows 0 and 1 lets the overlay frame in row 1 sit over the photo's lower
                // part. It draws on top because it is added to contenido after the photo.
                Grid.SetRowSpan(foto, 2);
                foto.SetBinding(Image.SourceProperty, "URLBytee");
                // Tap binds the command from the page and passes the cell's item as the parameter,
                // so the page command knows which photo was tapped.
                foto.GestureRecognizers.Add(Tap("BindingContext.TapFotoCommand"));
                contenido.Children.Add(foto);
                
                // At 0.7 opacity and aligned to the end of row 1, this frame forms a translucent
                // strip over the bottom of the photo.
                var sube = new Frame {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    Opacity = 0.7,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetRow(sube, 1);
                
                var detalle = new Grid();
                detalle.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                detalle.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                
                var descripcion = new Label {
                    Margin = new Thickness(10, 0, 0, 0),
                    FontFamily = "Helvetica",
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(descripcion, 0);
                descripcion.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeBody"));
                // FindResource checks the page's resources before the application's. The result is
                // cast to IValueConverter, so a resource of another type under that key throws
                // InvalidCastException here.
                descripcion.SetBinding(Label.FormattedTextProperty, new Binding("Descripcion", converter: (IValueConverter)FindResource("HtmlLabelConverter")));
                descripcion.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                detalle.Children.Add(descripcion);
                
                var detalleLikes = new StackLayout {
                    Margin = new Thickness(20, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(detalleLikes, 1);
                // The item's IsVisibleDetLike hides the whole rating row, bars and text together,
                // and a tap on any part of it sends the item to TapLikesCommand.
                detalleLikes.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleDetLike");
                detalleLikes.GestureRecognizers.Add(Tap("BindingContext.TapLikesCommand"));
                // Each bar has its own visibility flag on the item. Barra gives each a -10 left
                // margin, so neighbouring visible bars overlap.
                detalleLikes.Children.Add(Barra("IsVisibleBueno", "BarraBueno.png"));
                detalleLikes.Children.Add(Barra("IsVisibleRegular", "BarraRegular.png"));
                detalleLikes.Children.Add(Barra("IsVisibleMalo", "BarraMalo.png"));
                
                var txtDetLikes = new Label {
                    Margin = new Thickness(4, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "Helvetica",
                    HorizontalOptions = LayoutOptions.Center,
                    TextDecorations = TextDecorations.Underline,
                    VerticalOptions = LayoutOptions.Center
                };
                txtDetLikes.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
                txtDetLikes.SetBinding(Label.TextProperty, "TxtDetLikes");
                txtDetLikes.SetDynamicResource(Label.TextColorProperty, "ColorTema");
                detalleLikes.Children.Add(txtDetLikes);
                detalle.Children.Add(detalleLikes);
                
                // The overlay is added to contenido after the photo so it renders above it.
                sube.Content = detalle;
                contenido.Children.Add(sube);
                
                // Only the top edge is 1 thick, which draws a single separator line between the
                // photo and the actions.
                var bordeAcciones = new RadBorder {
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderColor = Color.LightGray,
                    BorderThickness = new Thickness(0, 1, 0, 0)
                };
                Grid.SetRow(bordeAcciones, 2);
                
                var acciones = new Grid {
                    Margin = new Thickness(10, 0, 10, 0),
                    Padding = new Thickness(0)
                };
                // Columns are Auto for the like area, then 0.7 star and 1 star. The width left
                // after column 0 splits 0.7:1.7, so the download area gets about 41% and the
                // position area about 59%.
                acciones.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                acciones.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
                acciones.ColumnDefinitions.Add(new ColumnDefinition());
                
                // With no column set, Like sits in column 0. botonLike, added later to the same
                // cell, lies over it and receives its touches.
                var Like = new StackLayout {
                    StyleId = "Like",
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                
                var ImgLike = new Image {
                    StyleId = "ImgLike",
                    Margin = new Thickness(4, 0, 0, 0),
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Start
                };
                ImgLike.SetBinding(Image.SourceProperty, "ImgLike");
                Like.Children.Add(ImgLike);
                
                var textoLike = new Label {
                    Margin = new Thickness(4, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "Helvetica",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                textoLike.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
                textoLike.SetBinding(Label.TextProperty, "TextoLike");
                textoLike.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                Like.Children.Add(textoLike);
                acciones.Children.Add(Like);
                
                // The transparent button fills column 0 so the like icon and text act as its hit
                // area.
                var botonLike = new RadButton {
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                
                // Both the long-press and simple-press commands come from the page. The parameter
                // is the item shown in this cell.
                var longPress = new LongPressBehavior();
                longPress.SetBinding(LongPressBehavior.CommandProperty, PageBinding("BindingContext.CommandLongPress"));
                // Binding to celda's BindingContext yields the current item and follows it when
                // the cell is given a new item.
                longPress.SetBinding(LongPressBehavior.CommandParameterProperty, new Binding("BindingContext", source: celda));
                longPress.SetBinding(LongPressBehavior.CommandSimpleProperty, PageBinding("BindingContext.CommandSimplePress"));
                botonLike.Behaviors.Add(longPress);
                
                // The popup is anchored above ImgLike and is not modal. Its open state comes from
                // the item's IsOpen, so each cell's popup opens independently.
                var popup = new RadPopup {
                    AnimationType = PopupAnimationType.Zoom,
                    IsModal = false,
                    OutsideBackgroundColor = Color.Transparent,
                    Placement = PlacementMode.Top,
                    PlacementTarget = ImgLike
                };
                popup.SetBinding(PopupBase.IsOpenProperty, "IsOpen");
                
                var bordePopup = new RadBorder {
                    BackgroundColor = Color.Transparent,
                    CornerRadius = new Thickness(0)
                };
                
                var reacciones = new StackLayout {
                    Padding = new Thickness(0),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5
                };
                
                // Bueno has no visibility binding. Regular and Malo below are shown or hidden by
                // the page flags NoVisRegular and NoVisMalo. Every option passes the item to its
                // page command.
                var bueno = new StackLayout { Spacing = 0 };
                bueno.GestureRecognizers.Add(Tap("BindingContext.PopBuenoCommand"));
                bueno.Children.Add(new Image {
                    Margin = new Thickness(0, 0, 0, 0),
                    Aspect = Aspect.Fill,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.End,
                    Source = ImageSource.FromFile("PopBueno.png"),
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 40
                });
                var textoBueno = TextoReaccion("Bueno");
                // Only the Bueno caption is centred vertically. The other captions keep the Label
                // default.
                textoBueno.VerticalOptions = LayoutOptions.Center;
                bueno.Children.Add(textoBueno);
                reacciones.Children.Add(bueno);
                
                var regular = new StackLayout { Spacing = 0 };
                regular.SetBinding(VisualElement.IsVisibleProperty, PageBinding("BindingContext.NoVisRegular"));
                regular.GestureRecognizers.Add(Tap("BindingContext.PopRegularCommand"));
                regular.Children.Add(ImagenReaccion("PopRegular.png"));
                regular.Children.Add(TextoReaccion("Regular"));
                reacciones.Children.Add(regular);
                
                var malo = new StackLayout { Spacing = 0 };
                malo.SetBinding(VisualElement.IsVisibleProperty, PageBinding("BindingContext.NoVisMalo"));
                malo.GestureRecognizers.Add(Tap("BindingContext.PopMaloCommand"));
                malo.Children.Add(ImagenReaccion("PopMalo.png"));
                malo.Children.Add(TextoReaccion("Malo"));
                reacciones.Children.Add(malo);
                
                bordePopup.Content = reacciones;
                popup.Content = bordePopup;
                // The popup is attached to botonLike through RadPopup's attached property, so it
                // belongs to that button.
                botonLike.SetValue(RadPopup.PopupProperty, popup);
                acciones.Children.Add(botonLike);
                
                // Column 1, right-aligned. botonDescargar is also placed in column 1 at End and is
                // added later, so it covers this icon and label.
                var Descargar = new StackLayout {
                    StyleId = "Descargar",
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.End,
                    IsVisible = true,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(Descargar, 1);
                
                var ImgDescargar = new Image {
                    StyleId = "ImgDescargar",
                    Margin = new Thickness(4, 0, 0, 0),
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromFile("PopDownloads.png"),
                    VerticalOptions = LayoutOptions.Start
                };
                Descargar.Children.Add(ImgDescargar);
                
                var textoDescargar = new Label {
                    Margin = new Thickness(4, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "Helvetica",
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "Descargar",
                    VerticalOptions = LayoutOptions.Center
                };
                textoDescargar.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
                textoDescargar.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                Descargar.Children.Add(textoDescargar);
                acciones.Children.Add(Descargar);
                
                var botonDescargar = new RadButton {
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsVisible = true,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(botonDescargar, 1);
                botonDescargar.SetBinding(Button.CommandProperty, PageBinding("BindingContext.DescargarCommand"));
                // The "." path passes the whole item, not a property of it, to DescargarCommand.
                botonDescargar.SetBinding(Button.CommandParameterProperty, new Binding("."));
                acciones.Children.Add(botonDescargar);
                
                // Column 2 holds the counter, for example item Row 3 and page TotalImagenes 12
                // display as "3 / 12".
                var posicion = new StackLayout {
                    Margin = new Thickness(0, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(posicion, 2);
                
                // The row number comes from the item, while the total comes from the page, so one
                // page value is shared by every cell.
                var fila = TextoPosicion();
                fila.SetBinding(Label.TextProperty, "Row");
                posicion.Children.Add(fila);
                
                var separador = TextoPosicion();
                Grid.SetColumn(separador, 1);
                separador.Text = "/";
                posicion.Children.Add(separador);
                
                var total = TextoPosicion();
                Grid.SetColumn(total, 2);
                total.SetBinding(Label.TextProperty, PageBinding("BindingContext.TotalImagenes"));
                posicion.Children.Add(total);
                acciones.Children.Add(posicion);
                
                // The tree is assembled inside-out: actions into their border, that into
                // contenido, contenido into borde, and borde into celda's middle row.
                bordeAcciones.Content = acciones;
                contenido.Children.Add(bordeAcciones);
                borde.Content = contenido;
                celda.Children.Add(borde);
                return celda;
            }
            
            /// <summary>
            /// Sets root as the source so the path resolves from the page, not the cell's item. For
            /// example, "BindingContext.SizeBody" reads root.BindingContext.SizeBody.
            /// </summary>
            private Binding PageBinding(string path) {
                return new Binding(path, source: root);
            }
            
            /// <summary>
            /// Single-tap recognizer whose command is looked up on the page and whose parameter is
            /// the item the tapped view is bound to.
            /// </summary>
            private TapGestureRecognizer Tap(string commandPath) {
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding(commandPath));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tap;
            }
            
            /// <summary>
            /// The page dictionary is searched first and may be null. Otherwise the key is read
            /// from Application.Current.Resources.
            /// </summary>
            private object FindResource(string key) {
                object value;
                if (root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                return Application.Current.Resources[key];
            }
            
            /// <summary>
            /// Static because the visibility path binds to the item and needs nothing from root.
            /// Each bar is a fixed 20x20 image.
            /// </summary>
            private static Image Barra(string visiblePath, string source) {
                var barra = new Image {
                    Margin = new Thickness(-10, 0, 0, 0),
                    Aspect = Aspect.Fill,
                    HeightRequest = 20,
                    Source = ImageSource.FromFile(source),
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 20
                };
                barra.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return barra;
            }
            
            /// <summary>
            /// Same 40x40 icon as the inline "Bueno" image, except for its horizontal and vertical
            /// placement.
            /// </summary>
            private static Image ImagenReaccion(string source) {
                return new Image {
                    Margin = new Thickness(0, 0, 0, 0),
                    Aspect = Aspect.Fill,
                    HeightRequest = 40,
                    Source = ImageSource.FromFile(source),
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 40
                };
            }
            
            /// <summary>
            /// An instance method because the font size binding goes through PageBinding and
            /// therefore root. The text colour follows the "ColorTema3" resource.
            /// </summary>
            private Label TextoReaccion(string texto) {
                var label = new Label {
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "Helvetica",
                    HorizontalOptions = LayoutOptions.Center,
                    Text = texto
                };
                label.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
                label.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                return label;
            }
            
            /// <summary>
            /// Shared styling for the three counter labels, with font size from the page's
            /// SizeSubtitle. Callers set each label's text or its binding afterwards.
            /// </summary>
            private Label TextoPosicion() {
                var label = new Label {
                    FontFamily = "Helvetica",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSubtitle"));
                label.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                return label;
            }
        }
    }
}
