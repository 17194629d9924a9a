/*
 * Builds the page layout in code, binding controls to binding-context properties by name.
 */
using Xamarin.Forms;

namespace BrideLio.Portable.Views
{
    public partial class Gps : ContentPage
    {
        private MapWithIconControl Mapa;
        private WebView MapaWeb;
        private Label LblCamionId;
        private Label LblDistancia;

        /// <summary>
        /// The overlay and panel span all four rows and are added last, so they draw above
        /// everything.
        /// </summary>
        private void InitializeComponent()
        {
            var regresar = new ImageButton { BackgroundColor = Color.Transparent, WidthRequest = 40, HeightRequest = 40 };
            regresar.SetBinding(Button.CommandProperty, "RegresarCommand");
            regresar.SetBinding(ImageButton.SourceProperty, "SourceRegresar");

            var avatar = new Image { WidthRequest = 40, HeightRequest = 40 };
            avatar.SetBinding(Image.SourceProperty, "Avatar");

            var titulo = new Label { VerticalOptions = LayoutOptions.Center };
            titulo.SetBinding(View.MarginProperty, "MargenTitulo");
            titulo.SetBinding(Label.FontSizeProperty, "FSize33");
            titulo.SetBinding(Label.TextProperty, "Titulo");

            var encabezado = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { regresar, avatar, titulo }
            };

            LblCamionId = new Label();
            LblCamionId.SetBinding(Label.TextProperty, "CamionID");

            LblDistancia = new Label();
            LblDistancia.SetBinding(Label.TextProperty, "Distancia");

            var datos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { LblCamionId, LblDistancia }
            };

            Mapa = new MapWithIconControl();
            Mapa.SetBinding(Grid.RowProperty, "RowMaps");
            Mapa.SetBinding(Grid.RowSpanProperty, "RowSpanMaps");
            Mapa.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleGoogleMaps");

            MapaWeb = new WebView();
            MapaWeb.SetBinding(WebView.SourceProperty, "SourceLink");
            // The route's tracking page shows when the native map does not.
            MapaWeb.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleGoogleMaps", converter: new BooleanInverterConverter());

            var seguir = new RadioButton { Content = "Seguir" };
            seguir.SetBinding(RadioButton.IsCheckedProperty, "Seguir");

            var ruta = new RadioButton { Content = "Ruta" };
            ruta.SetBinding(RadioButton.IsCheckedProperty, "Ruta");

            var otro = new RadioButton { Content = "Otro" };
            otro.SetBinding(RadioButton.IsCheckedProperty, "Otro");

            var opciones = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = { seguir, ruta, otro }
            };
            opciones.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleGoogleMaps");

            var fondoModificar = new BoxView { BackgroundColor = Color.FromRgba(0, 0, 0, 0.5) };
            fondoModificar.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleModificar");

            var tituloModificar = new Label { Text = "Modificar", HorizontalOptions = LayoutOptions.Center };
            tituloModificar.SetBinding(Label.FontSizeProperty, "SizeTitle");

            var lblTurno = new Label { Text = "Turno" };
            lblTurno.SetBinding(Label.FontSizeProperty, "Size19");

            var pickerTurno = new Picker();
            pickerTurno.SetBinding(Picker.FontSizeProperty, "Size19");
            pickerTurno.SetBinding(VisualElement.IsEnabledProperty, "IsEnableTurno");
            pickerTurno.SetBinding(Picker.ItemsSourceProperty, "Turnos");
            pickerTurno.SetBinding(Picker.SelectedItemProperty, "SelectedTurno");
            pickerTurno.ItemDisplayBinding = new Binding("Tn_desc");

            var lblRuta = new Label { Text = "Ruta" };
            lblRuta.SetBinding(Label.FontSizeProperty, "Size19");

            var pickerRuta = new Picker();
            pickerRuta.SetBinding(Picker.FontSizeProperty, "Size19");
            pickerRuta.SetBinding(Picker.ItemsSourceProperty, "Rutas");
            pickerRuta.SetBinding(Picker.SelectedItemProperty, "SelectedRuta");
            pickerRuta.ItemDisplayBinding = new Binding("Rt_desc2");

            var cancelar = new Button { Text = "Cancelar" };
            cancelar.SetBinding(Button.CommandProperty, "CancelarModCommand");
            cancelar.SetBinding(Button.FontSizeProperty, "Size18");

            var seleccionar = new Button { Text = "Seleccionar" };
            seleccionar.SetBinding(Button.CommandProperty, "SeleccionarModCommand");
            seleccionar.SetBinding(Button.FontSizeProperty, "Size18");

            var panelModificar = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20),
                Content = new StackLayout
                {
                    Children =
                    {
                        tituloModificar,
                        lblTurno,
                        pickerTurno,
                        lblRuta,
                        pickerRuta,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.Center,
                            Children = { cancelar, seleccionar }
                        }
                    }
                }
            };
            panelModificar.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleModificar");

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            grid.Children.Add(encabezado, 0, 0);
            grid.Children.Add(datos, 0, 1);
            grid.Children.Add(Mapa);
            grid.Children.Add(MapaWeb, 0, 2);
            grid.Children.Add(opciones, 0, 3);
            grid.Children.Add(fondoModificar, 0, 0);
            Grid.SetRowSpan(fondoModificar, 4);
            grid.Children.Add(panelModificar, 0, 0);
            Grid.SetRowSpan(panelModificar, 4);

            Content = grid;
        }
    }
}
