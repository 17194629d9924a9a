/*
 * Prepares the screen shown before a survey: a title, a picture for the selected survey, a title
 * font scaled to the screen and a footer height, all set once in the constructor. The constructor
 * first records this screen in the saved preferences. It then reads two settings rows for the
 * title and layout and asks a repository for the picture bytes. Setup errors go to
 * Constants.GetError, and the values set after the failing step keep their defaults. The back
 * command closes this modal page and opens the answers page for the same survey.
 */
using System;
using Xamarin.Forms;

using System.IO;


namespace BrideLio.Portable
{
    public class ImagenAntesEncuestasVM : Telerik.XamarinForms.Common.NotifyPropertyChangedBase
    {
        /// <summary>
        /// Both image properties build a new ImageSource on every read, and the preference bytes
        /// are wrapped in a stream only when the image loads.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        /// <summary>
        /// Regresar invokes this before leaving and then hands it to the next RespuestasVM, so one
        /// callback follows the user onto the answers page.
        /// </summary>
        public Action CallBack { get; set; }

        private ImageSource source;

        public ImageSource Source
        {
            get => source;
            set
            {

                source = value;
                OnPropertyChanged("Source");
            }
        }
        private string titulo = "Encuestas";

        public string Titulo
        {
            get => titulo;
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }
        private double fSize38;

        public double FSize38
        {
            get
            {
                return fSize38;
            }
            set
            {
                fSize38 = value;
                OnPropertyChanged("FSize38");
            }
        }
        public Command RegresarCommand { get; set; }
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Encuesta EncuestaSeleccionada { get; set; }
        /// <summary>
        /// Relative star height of the footer row. The constructor replaces 0.47 only when the
        /// CONFIG/FHeight setting is usable.
        /// </summary>
        private GridLength hFooter = new GridLength(0.47, GridUnitType.Star);
        public GridLength HFooter
        {
            get => hFooter;
            set
            {
                hFooter = value;
                OnPropertyChanged("HFooter");
            }
        }
        /// <summary>
        /// This is read once at construction, so an avatar picked later in InformacionVM shows here
        /// only on the next instance. A blank name falls back to Avatar.png.
        /// </summary>
        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;

        public string Avatar
        {
            get => avatar;
            set
            {
                avatar = value;
                OnPropertyChanged("Avatar");
            }
        }

        public ImagenAntesEncuestasVM(Encuesta encuesta)
        {
            try
            {
                App.DPreferencias.UOpcion = nameof(ImagenAntesEncuestasVM);
                Constants.GuardarPreferencias();
                ParametrosRepository parametrosRepository = new ParametrosRepository();
                // The Descripcion of the Menu/Encuestas setting becomes the title only when the
                // row exists and its Codigo is set. Otherwise the title stays Encuestas.
                Parametro parametro = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Menu", "Encuestas");
                if (parametro != null && parametro.Codigo != null)
                    Titulo = parametro.Descripcion;


                EncuestaSeleccionada = encuesta;

                RegresarCommand = new Command(Regresar);

                // The survey's ImagenAntes value is sent as the URL of a query image with ID 1,
                // and the Datos of the returned Imagen are used as the picture bytes.
                Imagen img1 = new Imagen { ID = 1, URL = encuesta.ImagenAntes };
                EncuestasRepository encuestasRepository = new EncuestasRepository();
                Imagen imDatos = encuestasRepository.GetImagensForSize(img1);

                // If the repository returns null, reading its bytes throws later, when the image
                // loads; the setup below still runs.
                Source = ImageSource.FromStream(() => new MemoryStream(imDatos.Datos));

                // Scale factor from the screen area. For example, 640 by 360 gives 230400 / 1440 /
                // 200 = 0.8, and 1280 by 720 gives 3.2, which the clamp below cuts to 1.6.
                double ResizeH = App.ScreenHeight * App.ScreenWidth / 1440d / 200d;
                // With a ScreenHeight of 1200 this gives 1.5, and the factor is clamped the same way as the height factor.
                double ResizeW = App.ScreenHeight / 800;

                // Both factors are held within 0.75 to 1.6, so the title font ranges from 28.5 to
                // 60.8.
                if (ResizeH < 0.75)
                    ResizeH = 0.75;
                if (ResizeH > 1.6)
                    ResizeH = 1.6;

                if (ResizeW < 0.75)
                    ResizeW = 0.75;
                if (ResizeW > 1.6)
                    ResizeW = 1.6;

                FSize38 = 38 * ResizeH;

                Parametro parametro1 = parametrosRepository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");

                // A Parametro3 of zero is accepted and collapses the footer row. A negative value,
                // a blank Codigo or a missing row leaves the 0.47 default.
                if (parametro1 != null && !string.IsNullOrWhiteSpace(parametro1.Codigo) && parametro1.Parametro3 >= 0)
                {
                    HFooter = new GridLength(parametro1.Parametro3, GridUnitType.Star);
                }
            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }

        /// <summary>
        /// The callback runs first, then this modal page is popped, and only after the pop
        /// completes is the answers page pushed, so the answers page replaces this one. Any failure
        /// shows the message and closes the application.
        /// </summary>
        private async void Regresar()
        {
            try
            {
                CallBack?.Invoke();

                await Application.Current.MainPage.Navigation.PopModalAsync();
                Respuestas repuestas = new Respuestas(new RespuestasVM(EncuestaSeleccionada) { CallBack = CallBack });
                await Application.Current.MainPage.Navigation.PushModalAsync(repuestas);
            }
            catch (Exception error)
            {
                await Application.Current.MainPage.DisplayAlert("Error", error.Message, "ok");
                DependencyService.Get<ICloseApplication>().CloseApplication();
            }
        }
    }
}
