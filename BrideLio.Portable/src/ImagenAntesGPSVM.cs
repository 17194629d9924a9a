/*
 * Drives the recommendations screen that leads to the GPS page. The constructor records this
 * screen in the saved preferences and loads a restriction text from the settings. It also scales
 * two fonts and a title margin to the screen. Errors during setup go to Constants.GetError and
 * leave the later values unset. One command pushes the GPS page as a modal after a short pause,
 * and the other pops the current modal.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;



namespace BrideLio.Portable
{
    public class ImagenAntesGPSVM : NotifyPropertyChangedBase
    {
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
        public Command RegresarCommand { get; set; }
        public Command GoToTransporteGPS { get; set; }

        private Thickness margenTitulo;
        private double fSize33;
        private double fSizeLetra;
        private string titulo = "Recomendaciones";
        private string descRestriccion;

        public Thickness MargenTitulo
        {
            get { return margenTitulo; }
            set
            {
                margenTitulo = value;
                OnPropertyChanged("MargenTitulo");
            }
        }
        public double FSize33
        {
            get
            {
                return fSize33;
            }
            set
            {
                fSize33 = value;
                OnPropertyChanged("FSize33");
            }
        }
        public double FSizeLetra
        {
            get
            {
                return fSizeLetra;
            }
            set
            {
                fSizeLetra = value;
                OnPropertyChanged("FSizeLetra");
            }
        }
        public string Titulo
        {
            get
            {
                return titulo;
            }
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }
        public string DescRestriccion
        {
            get
            {
                return descRestriccion;
            }
            set
            {
                descRestriccion = value;
                OnPropertyChanged("DescRestriccion");
            }
        }

        public ImagenAntesGPSVM()
        {
            try
            {
                App.DPreferencias.UOpcion = nameof(ImagenAntesGPSVM);
                Constants.GuardarPreferencias();
                ParametrosRepository parametrosRepository = new ParametrosRepository();
                // DescRestriccion stays null unless the Config/Restricciones setting exists and
                // has a description.
                Parametro parametro = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Config", "Restricciones");
                if (parametro != null && parametro.Descripcion != null)
                    DescRestriccion = parametro.Descripcion;
                GoToTransporteGPS = new Command(TransporteGPS);


                RegresarCommand = new Command(Regresar);


                double ResizeH = App.ScreenHeight * App.ScreenWidth / 1440d / 200d;
                // Width factor. For example, a width of 540 gives 1.5, so margen below is 63. At
                // the 0.75 floor, 31.5 becomes 32, because Convert.ToInt32 rounds halves to the
                // even integer.
                double ResizeW = App.ScreenWidth / 360d;

                if (ResizeH < 0.75)
                    ResizeH = 0.75;
                if (ResizeH > 1.6)
                    ResizeH = 1.6;

                if (ResizeW < 0.75)
                    ResizeW = 0.75;
                if (ResizeW > 1.6)
                    ResizeW = 1.6;

                int margen = Convert.ToInt32(ResizeW * 42);

                // Titulo still holds its initial value at this point, so the 23 factor is the one
                // taken; at a factor of 0.8 that gives 18.4.
                FSize33 = Titulo == "Recomendaciones" ? ResizeH * 23 : ResizeH * 20;
                FSizeLetra = ResizeH * 30;

                // A negative left margin paired with an equal positive right margin moves the
                // title left by margen, for example (-63, 0, 63, 0).
                MargenTitulo = new Thickness(margen * -1, 0, margen, 0);
            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }
        public async void TransporteGPS()
        {
            try
            {
                // The half-second pause runs first. The Gps page is then created and pushed later,
                // inside the lambda posted to the main thread, so errors from that push happen
                // outside this try.
                await Task.Delay(500);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    BrideLio.Portable.Views.Gps transporteGPS = new BrideLio.Portable.Views.Gps(true);
                    await Application.Current.MainPage.Navigation.PushModalAsync(transporteGPS);
                });
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        public void Regresar()
        {
            try
            {
                // This starts closing the top modal page without waiting for it to finish, so only
                // errors raised while starting the pop reach the catch.
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }
    }
}
