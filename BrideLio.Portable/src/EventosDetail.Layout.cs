/*
 * Builds the event detail page in code, binding its header, image list and paging footer to the
 * binding context.
 */
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public partial class EventosDetail : ContentPage
    {
        /// <summary>
        /// Header spans rows 0–1, the list fills row 2, and the footer and busy indicator share row
        /// 3.
        /// </summary>
        private void InitializeComponent()
        {
            if (StyleId == null)
                StyleId = "EventosDetailPage";
            EventosDetailPage = this;

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            BackgroundColor = Color.Transparent;
            BackgroundImageSource = "FondoEv.png";

            var filaFooter = new RowDefinition();
            filaFooter.SetBinding(RowDefinition.HeightProperty, new Binding("BindingContext.HFooter", source: this));

            var imagenEvento = new Image
            {
                Margin = new Thickness(0, 0, 0, 0),
                Aspect = Aspect.AspectFit,
                Source = "EventosS.png"
            };
            Grid.SetRow(imagenEvento, 0);
            Grid.SetRowSpan(imagenEvento, 2);
            Grid.SetColumn(imagenEvento, 0);

            var botonRegresar = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(botonRegresar, 1);
            Grid.SetColumn(botonRegresar, 1);
            botonRegresar.SetBinding(ImageButton.CommandProperty, "RegresarCommand");
            botonRegresar.SetBinding(ImageButton.SourceProperty, "SourceRegresar");

            var avatar = new AvatarView
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Color = (Color)App.Current.Resources["ColorTema15"]
            };
            Grid.SetRow(avatar, 1);
            Grid.SetColumn(avatar, 2);
            avatar.SetBinding(AvatarView.SourceProperty, "Avatar");
            var tapInformacion = new TapGestureRecognizer();
            tapInformacion.SetBinding(TapGestureRecognizer.CommandProperty, "InformacionCommand");
            tapInformacion.NumberOfTapsRequired = 1;
            avatar.GestureRecognizers.Add(tapInformacion);

            var titulo = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Callibri",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            titulo.SetBinding(Label.FontSizeProperty, "FSize18");
            titulo.SetBinding(Label.TextProperty, "EventoGeneral.Titulo");
            titulo.SetDynamicResource(Label.TextColorProperty, "ColorTema17");

            var gridTitulo = new Grid
            {
                Margin = new Thickness(-10, 0, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = new GridLength(0.31, GridUnitType.Star) },
                },
                Children = { titulo }
            };
            Grid.SetRow(gridTitulo, 1);
            Grid.SetColumn(gridTitulo, 3);

            var encabezado = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.0001, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.18, GridUnitType.Star) },
                    new ColumnDefinition(),
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.001, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                Children = { botonRegresar, avatar, gridTitulo }
            };
            Grid.SetRow(encabezado, 0);
            Grid.SetRowSpan(encabezado, 2);

            Lista = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                IsVisible = true,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = new DataTemplate(CreateImageCell)
            };
            if (Lista.StyleId == null)
                Lista.StyleId = "Lista";
            Grid.SetRow(Lista, 2);
            Lista.SetBinding(ListView.ItemsSourceProperty, "EventosImg");

            var botonAnterior = new RadButton
            {
                BorderThickness = new Thickness(1),
                Text = " << Anterior "
            };
            Grid.SetColumn(botonAnterior, 0);
            botonAnterior.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema");
            botonAnterior.SetDynamicResource(Button.BorderColorProperty, "ColorTema");
            botonAnterior.SetBinding(Button.CommandProperty, new Binding("BindingContext.AnteriorCommand", source: this));
            botonAnterior.SetBinding(Button.CommandParameterProperty, new Binding("."));
            botonAnterior.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleInicio");
            botonAnterior.SetDynamicResource(Button.TextColorProperty, "ColorTema3");

            Label CrearEtiquetaPagina()
            {
                var etiqueta = new Label
                {
                    FontFamily = "Helvetica",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                etiqueta.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeSubtitle", source: this));
                etiqueta.SetDynamicResource(Label.TextColorProperty, "ColorTema3");
                return etiqueta;
            }

            var etiquetaPagina = CrearEtiquetaPagina();
            etiquetaPagina.Text = "Pagina:";
            var pagina = CrearEtiquetaPagina();
            pagina.SetBinding(Label.TextProperty, "Pagina");
            var separador = CrearEtiquetaPagina();
            separador.Text = "/";
            var totalPaginas = CrearEtiquetaPagina();
            totalPaginas.SetBinding(Label.TextProperty, "TotalPaginas");

            var paginacion = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = { etiquetaPagina, pagina, separador, totalPaginas }
            };
            Grid.SetColumn(paginacion, 1);

            var botonSiguiente = new RadButton
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0),
                Text = " Siguiente >> "
            };
            Grid.SetColumn(botonSiguiente, 2);
            botonSiguiente.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema");
            botonSiguiente.SetBinding(Button.CommandProperty, new Binding("BindingContext.SiguienteCommand", source: this));
            botonSiguiente.SetBinding(Button.CommandParameterProperty, new Binding("."));
            botonSiguiente.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleFin");
            botonSiguiente.SetDynamicResource(Button.TextColorProperty, "ColorTema3");

            var pie = new RadBorder
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                BorderThickness = new Thickness(3),
                CornerRadius = new Thickness(24),
                Content = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition(),
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    },
                    Children = { botonAnterior, paginacion, botonSiguiente }
                }
            };
            Grid.SetRow(pie, 3);

            var indicador = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(indicador, 3);
            indicador.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            indicador.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            indicador.SetDynamicResource(ActivityIndicator.ColorProperty, "ColorTema");

            var contenido = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.17, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto },
                    filaFooter,
                },
                Children = { imagenEvento, encabezado, Lista, pie, indicador }
            };

            Content = new Grid
            {
                Children =
                {
                    new Image
                    {
                        Aspect = Aspect.Fill,
                        Source = "FondoEv.png"
                    },
                    contenido
                }
            };
        }
    }
}
