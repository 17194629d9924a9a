/*
 * Backs the user registration screen with a title and font sizes. The constructor records this
 * screen in the saved preferences and takes the title from the plant's "Menu"/"Registro" parameter
 * when that parameter has a Codigo. It sizes fonts by screen area, and its single command closes
 * the modal page.
 */
using System;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrideLio.Portable
{
    public class RegistroVM : NotifyPropertyChangedBase
    {
        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeSubtitle;
        private double size19;
        public string Titulo
        {
            get { return titulo; }
            set 
            {
                titulo = value; 
                OnPropertyChanged("Titulo");
            }
        }
        public Command RegresarCommand { get; set; }
        public double SizeBody
        {
            get { return sizeBody; }
            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }

        public double SizeSmall
        {
            get { return sizeSmall; }
            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }

        public double SizeTitle
        {
            get { return sizeTitle; }
            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }
        public double SizeSubtitle
        {
            get { return sizeSubtitle; }
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }
        public double Size19
        {
            get { return size19; }
            set
            {
                size19 = value;
                OnPropertyChanged("Size19");
            }
        }
        /// <summary>
        /// Default title, kept when no "Registro" menu parameter with a Codigo is found.
        /// </summary>
        private string titulo= "Registro de usuarios";
        public RegistroVM()
        {
            try
            {
                App.DPreferencias.UOpcion = "RegistroVM";
                Constants.GuardarPreferencias();
                var parametros = new ParametrosRepository();
                var pMenu = parametros.GetParametro(App.DPreferencias.Planta, "Menu", "Registro");
                if (pMenu != null && pMenu.Codigo != null)
                    Titulo = pMenu.Descripcion;
                RegresarCommand = new Command(Regresar);
                // Same clamped area scaling as the news screen: a factor of 1 (area 288000) gives
                // a body of 16, small text of 11.5 and subtitles of 15. Any value is kept between
                // 0.75 and 1.6.
                var zoom = (App.ScreenHeight * App.ScreenWidth) / 288000;
                if (zoom < 0.75) zoom = 0.75;
                if (zoom > 1.6) zoom = 1.6;
                SizeBody    = zoom * 16;
                SizeSmall   = zoom * 11.5;
                SizeTitle   = zoom * 24;
                SizeSubtitle= zoom * 15;
                Size19      = zoom * 19;
            }
            catch (Exception bug)
            {
                Constants.GetError(bug);
            }
        }

        /// <summary>
        /// If closing the page fails, the app shows the error, waits until the alert is dismissed,
        /// and then closes the app.
        /// </summary>
        private async void Regresar()
        {
            try
            {
                // The pop is not awaited, so only exceptions thrown while the call starts reach
                // the catch below.
                App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception error)
            {
                await App.Current.MainPage.DisplayAlert("Error", error.Message, "ok");
                DependencyService.Get<ICloseApplication>().CloseApplication();
            }
        }
    }
}
