/*
 * Builds, in code, the card that an event's detail page shows for each image: a rounded frame
 * holding the picture, its HTML description, a rating summary and an action row with like,
 * download and an "Imagen N de M" counter. CreateImageCell assembles the whole tree once per cell,
 * and the small helpers below it produce repeated pieces. Two binding sources meet here: plain
 * bindings resolve against the cell's BindingContext (the image item), while PageBinding points at
 * the page element so commands, font sizes and totals come from the page's view model. Commands
 * get the item through a "." parameter binding, so handlers know which image was touched.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using Telerik.XamarinForms.Input;
using Plugin.Permissions;
using Xamarin.CommunityToolkit.Extensions;
using Plugin.Media;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Primitives;

namespace BrideLio.Portable
{
	public partial class EventosDetail : ContentPage
    {
        // Card shown for each image of the event.
        private ViewCell CreateImageCell()
        {
            // The cell is kept in a local so the long-press binding further down can use the cell
            // itself as its source.
            var celda = new ViewCell { StyleId = "celda" };

            var frame = new Frame
            {
                Margin = new Thickness(5, 0, 5, 25),
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                CornerRadius = 15
            };

            // Row 0 is star-sized and row 1 is 0.01 star, so row 1 gets about 0.01 / 1.01, roughly
            // 1%, of the height; cardBorder is added without a row and lands in row 0.
            var frameGrid = new Grid();
            frameGrid.RowDefinitions.Add(new RowDefinition());
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.01, GridUnitType.Star) });

            var cardBorder = new RadBorder
            {
                Margin = new Thickness(5, 0, 5, 0),
                BackgroundColor = Color.White,
                BorderThickness = new Thickness(0),
                CornerRadius = new Thickness(0)
            };
            // A dynamic resource, unlike a one-time lookup, updates the border color if the
            // "ColorTema2" entry is replaced at run time.
            cardBorder.SetDynamicResource(RadBorder.BorderColorProperty, "ColorTema2");

            var content = new StackLayout
            {
                Padding = new Thickness(2),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(content, 0);

            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(image, 0);
            // The handler is attached to each new cell's image, so it runs for every card whose
            // image is resized.
            image.SizeChanged += Image_SizeChanged;
            image.SetBinding(Image.SourceProperty, "Source");
            // Tapping the picture runs the page's TapCommand with the image item as its parameter,
            // through CreateTap.
            image.GestureRecognizers.Add(CreateTap("BindingContext.TapCommand"));
            content.Children.Add(image);

            var descripcion = new Label
            {
                FontFamily = "Helvetica",
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(descripcion, 0);
            descripcion.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeBody"));
            // The description text comes from the item's Descripcion and is passed through the
            // converter found under "HtmlLabelConverter"; if FindConverter returns null, the
            // binding gets no converter and the value is not converted.
            descripcion.SetBinding(Label.FormattedTextProperty, new Binding("Descripcion", converter: FindConverter("HtmlLabelConverter")));
            descripcion.SetDynamicResource(Label.TextColorProperty, "ColorTema7");
            content.Children.Add(descripcion);

            // This summary row is shown only when the item's IsVisibleDetLike is true, and a tap
            // anywhere in it runs TapLikesCommand.
            var likesBar = new StackLayout
            {
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            likesBar.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleDetLike");
            likesBar.GestureRecognizers.Add(CreateTap("BindingContext.TapLikesCommand"));
            // Each of the three bars has its own visibility flag on the item, so any mix of them
            // can be shown; CreateBarra's -10 left margin makes neighbouring bars overlap.
            likesBar.Children.Add(CreateBarra("IsVisibleBueno", "BarraBueno.png"));
            likesBar.Children.Add(CreateBarra("IsVisibleRegular", "BarraRegular.png"));
            likesBar.Children.Add(CreateBarra("IsVisibleMalo", "BarraMalo.png"));

            var likesText = new Label
            {
                Margin = new Thickness(4, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                TextDecorations = TextDecorations.Underline,
                VerticalOptions = LayoutOptions.Center
            };
            likesText.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
            likesText.SetBinding(Label.TextProperty, "TxtDetLikes");
            likesBar.Children.Add(likesText);
            content.Children.Add(likesBar);

            // Thin divider: its negative margins let it reach past the sides of the stack and pull
            // the action row up by 7 units.
            content.Children.Add(new RadBorder
            {
                Margin = new Thickness(-6, 0, -10, -7),
                BorderColor = Color.LightGray,
                BorderThickness = new Thickness(0.3)
            });

            // Three columns: like (auto), download (auto) and the counter, which takes the
            // remaining star width and is pushed to the right by its End alignment.
            var actions = new Grid { Padding = new Thickness(0) };
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            actions.ColumnDefinitions.Add(new ColumnDefinition());

            var like = new StackLayout
            {
                StyleId = "Like",
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };

            var imgLike = new Image
            {
                StyleId = "ImgLike",
                Margin = new Thickness(4, 0, 0, 0),
                Aspect = Aspect.AspectFit,
                HeightRequest = 35,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 35
            };
            imgLike.SetBinding(Image.SourceProperty, "ImgLike");
            like.Children.Add(imgLike);

            var likeText = new Label
            {
                Margin = new Thickness(4, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            likeText.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
            likeText.SetBinding(Label.TextProperty, "TextoLike");
            like.Children.Add(likeText);
            // like and likeButton both go in column 0, and the transparent button is added after
            // it and fills the cell, so it lies on top and receives the touches while the icon and
            // text stay visible.
            actions.Children.Add(like);

            var likeButton = new RadButton
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var longPress = new LongPressBehavior();
            // The behavior's commands come from the page, and its parameter is bound to the cell's
            // BindingContext, which is the image item, not the page.
            longPress.SetBinding(LongPressBehavior.CommandProperty, PageBinding("BindingContext.CommandLongPress"));
            longPress.SetBinding(LongPressBehavior.CommandParameterProperty, new Binding("BindingContext", source: celda));
            longPress.SetBinding(LongPressBehavior.CommandSimpleProperty, PageBinding("BindingContext.CommandSimplePress"));
            likeButton.Behaviors.Add(longPress);

            // The reaction popup opens relative to the like icon rather than the button that owns
            // it.
            var popup = new RadPopup
            {
                AnimationType = PopupAnimationType.Zoom,
                IsModal = false,
                OutsideBackgroundColor = Color.Transparent,
                Placement = PlacementMode.Relative,
                PlacementTarget = imgLike
            };
            // Open state is read from the item's IsOpen, so each card's popup opens and closes
            // through its own item, not a shared page flag.
            popup.SetBinding(PopupBase.IsOpenProperty, "IsOpen");

            var popupBorder = new RadBorder
            {
                BackgroundColor = Color.Transparent,
                CornerRadius = new Thickness(0)
            };

            var options = new StackLayout
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };

            // The "Bueno" option has no visibility binding, so it is always offered; Regular and
            // Malo below depend on flags of the page's EventoGeneral.
            var bueno = new StackLayout { Spacing = 0 };
            bueno.GestureRecognizers.Add(CreateTap("BindingContext.PopBuenoCommand"));
            bueno.Children.Add(new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.Fill,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                Source = "PopBueno.png",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 40
            });
            var buenoText = CreatePopLabel("Bueno");
            // CreatePopLabel leaves vertical alignment at its default; only this label is set to
            // Center.
            buenoText.VerticalOptions = LayoutOptions.Center;
            bueno.Children.Add(buenoText);
            options.Children.Add(bueno);

            var regular = new StackLayout { Spacing = 0 };
            regular.SetBinding(VisualElement.IsVisibleProperty, PageBinding("BindingContext.EventoGeneral.NoVisRegular"));
            regular.GestureRecognizers.Add(CreateTap("BindingContext.PopRegularCommand"));
            regular.Children.Add(CreatePopImage("PopRegular.png"));
            regular.Children.Add(CreatePopLabel("Regular"));
            options.Children.Add(regular);

            var malo = new StackLayout { Spacing = 0 };
            malo.SetBinding(VisualElement.IsVisibleProperty, PageBinding("BindingContext.EventoGeneral.NoVisMalo"));
            malo.GestureRecognizers.Add(CreateTap("BindingContext.PopMaloCommand"));
            malo.Children.Add(CreatePopImage("PopMalo.png"));
            malo.Children.Add(CreatePopLabel("Malo"));
            options.Children.Add(malo);

            popupBorder.Content = options;
            popup.Content = popupBorder;
            // The popup is attached to the button through RadPopup's attached Popup property, not
            // added as a child of the layout.
            likeButton.SetValue(RadPopup.PopupProperty, popup);
            actions.Children.Add(likeButton);

            // Download icon and text for column 1; like the like area, it is covered by a
            // transparent button placed in the same column.
            var descargar = new StackLayout
            {
                StyleId = "Descargar",
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                IsVisible = true,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(descargar, 1);
            descargar.Children.Add(new Image
            {
                StyleId = "ImgDescargar",
                Margin = new Thickness(4, 0, 0, 0),
                Aspect = Aspect.AspectFit,
                HeightRequest = 35,
                Source = "PopDownloads.png",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 35
            });

            var descargarText = new Label
            {
                Margin = new Thickness(4, 0, 0, 0),
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                Text = "Descargar",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            descargarText.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
            descargar.Children.Add(descargarText);
            actions.Children.Add(descargar);

            var descargarButton = new RadButton
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = true,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(descargarButton, 1);
            descargarButton.SetBinding(Button.CommandProperty, PageBinding("BindingContext.DescargarCommand"));
            // "." passes the image item, so DescargarCommand receives the item being shown on this
            // card.
            descargarButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            actions.Children.Add(descargarButton);

            var contador = new StackLayout
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(contador, 2);

            // The four labels read, in order, "Imagen", the item's Row, "de" and the page's
            // TotalImagenes, e.g. "Imagen 3 de 12" for the third of twelve images.
            var imagenText = CreateCounterLabel();
            imagenText.Text = "Imagen";
            contador.Children.Add(imagenText);

            var rowText = CreateCounterLabel();
            rowText.SetBinding(Label.TextProperty, "Row");
            contador.Children.Add(rowText);

            var deText = CreateCounterLabel();
            Grid.SetColumn(deText, 1);
            deText.Text = "de";
            contador.Children.Add(deText);

            var totalText = CreateCounterLabel();
            Grid.SetColumn(totalText, 2);
            // The total comes from the page while Row comes from the item, so every card shows the
            // same total.
            totalText.SetBinding(Label.TextProperty, PageBinding("BindingContext.TotalImagenes"));
            contador.Children.Add(totalText);
            actions.Children.Add(contador);

            // Nesting runs inside out: content goes into the border, the border into the frame's
            // grid, the grid into the frame, and the frame becomes the cell's view.
            content.Children.Add(actions);
            cardBorder.Content = content;
            frameGrid.Children.Add(cardBorder);
            frame.Content = frameGrid;
            celda.View = frame;
            return celda;
        }

        /// <summary>
        /// Cell content binds to the item it shows. This binding instead targets the named page
        /// element, so paths beginning with "BindingContext." reach the page's
        /// EventosDetailVM, which holds the commands, font sizes and totals.
        /// </summary>
        private Binding PageBinding(string path)
        {
            return new Binding(path, source: EventosDetailPage);
        }

        /// <summary>
        /// Builds a single-tap recognizer whose command path is resolved on the page and whose
        /// parameter is the tapped element's own BindingContext, the image item inside a cell.
        /// </summary>
        private TapGestureRecognizer CreateTap(string commandPath)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding(commandPath));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tap;
        }

        /// <summary>
        /// Looks up a converter first in the page's resources and, failing that, in the
        /// application's; it returns null when the key is in neither place or the entry is not an
        /// IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            // When the page lookup fails and Application.Current is null, value keeps the null set
            // by the failed TryGetValue, so the method returns null.
            if (!Resources.TryGetValue(key, out value) && Application.Current != null)
                Application.Current.Resources.TryGetValue(key, out value);
            return value as IValueConverter;
        }

        /// <summary>
        /// Static because it binds only to the item and needs no page binding; the given property
        /// name decides when this bar image is visible.
        /// </summary>
        private static Image CreateBarra(string visibleProperty, string source)
        {
            var barra = new Image
            {
                Margin = new Thickness(-10, 0, 0, 0),
                Aspect = Aspect.Fill,
                HeightRequest = 20,
                Source = source,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 20
            };
            barra.SetBinding(VisualElement.IsVisibleProperty, visibleProperty);
            return barra;
        }

        /// <summary>
        /// Same 40-unit size and Fill aspect as the Bueno icon, but aligned to the top instead of
        /// the bottom-right.
        /// </summary>
        private static Image CreatePopImage(string source)
        {
            return new Image
            {
                Margin = new Thickness(0),
                Aspect = Aspect.Fill,
                HeightRequest = 40,
                Source = source,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 40
            };
        }

        /// <summary>
        /// An instance method, not static, because the font size binding goes through PageBinding
        /// and so needs the page.
        /// </summary>
        private Label CreatePopLabel(string text)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                Text = text
            };
            label.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSmall"));
            // The text color follows the "ColorTema2" resource, the same key as the card border.
            label.SetDynamicResource(Label.TextColorProperty, "ColorTema2");
            return label;
        }

        /// <summary>
        /// Counter labels use the page's SizeSubtitle, a different size key from the SizeSmall used
        /// elsewhere in the card.
        /// </summary>
        private Label CreateCounterLabel()
        {
            var label = new Label
            {
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.FontSizeProperty, PageBinding("BindingContext.SizeSubtitle"));
            return label;
        }
    }
}
