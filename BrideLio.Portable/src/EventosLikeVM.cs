/*
 * Backs a screen that lists event view records alongside a total record. The constructor saves
 * this screen's name in the preferences and then copies the list. It builds the back and close
 * commands and scales fonts, margins and column widths from the screen size. Last, it reads
 * per-plant configuration parameters for the footer height and two visibility flags. Regresar pops
 * the current modal page, while Cerrar asks for confirmation, unregisters and replaces the main
 * page with a login page.
 */
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.Common;
using System.Collections.ObjectModel;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace BrideLio.Portable
{
    public class EventosLikeVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Each read builds a new ImageSource, and each time its stream factory runs it wraps the
        /// preference's byte array in a new MemoryStream.
        /// </summary>
        public ImageSource SourceLogo { get => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco)); }
        public ImageSource SourceRegresar { get => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar)); }
        public Command RegresarCommand { get; set; }
        public Command CerrarCommand { get; set; }

        private ObservableCollection<EventoVistas> eventosVistas;

        public ObservableCollection<EventoVistas> EventosVistas
        {
            get { return eventosVistas; }
            set
            {
                eventosVistas = value;
                OnPropertyChanged("EventosVistas");
            }
        }

        private EventoVistas eventosVista;

        public EventoVistas EventosVista
        {
            get { return eventosVista; }
            set
            {
                eventosVista = value;
                OnPropertyChanged("EventosVista");
            }
        }


        private Thickness marginRegresar;

        public Thickness MarginRegresar
        {
            get { return marginRegresar; }
            set
            {
                marginRegresar = value;
                OnPropertyChanged("MarginRegresar");
            }
        }


        private GridLength ancho;

        public GridLength Ancho
        {
            get { return ancho; }
            set
            {
                ancho = value;
                OnPropertyChanged("Ancho");
            }
        }


        private int sizeLetra;

        public int SizeLetra
        {
            get { return sizeLetra; }
            set
            {
                sizeLetra = value;
                OnPropertyChanged("SizeLetra");
            }
        }


        private double sizeBody;

        public double SizeBody
        {
            get { return sizeBody; }
            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }


        private double sizeSmall;

        public double SizeSmall
        {
            get { return sizeSmall; }
            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }


        private double sizeTitle;

        public double SizeTitle
        {
            get { return sizeTitle; }
            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }


        private double sizeSubtitle;

        public double SizeSubtitle
        {
            get { return sizeSubtitle; }
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }


        private double fSize38;

        public double FSize38
        {
            get { return fSize38; }
            set
            {
                fSize38 = value;
                OnPropertyChanged("FSize38");
            }
        }


        /// <summary>
        /// Default footer height of 0.47 star, kept unless the constructor finds a usable FHeight
        /// parameter.
        /// </summary>
        private GridLength hFooter = new GridLength(0.47, GridUnitType.Star);

        public GridLength HFooter
        {
            get { return hFooter; }
            set
            {
                hFooter = value;
                OnPropertyChanged("HFooter");
            }
        }

        /// <summary>
        /// Evaluated during construction before the constructor body runs; a null, empty or
        /// whitespace avatar preference falls back to "Avatar.png".
        /// </summary>
        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;

        public string Avatar
        {
            get { return avatar; }
            set
            {
                avatar = value;
                OnPropertyChanged("Avatar");
            }
        }


        private bool noVisRegular;

        public bool NoVisRegular
        {
            get { return noVisRegular; }
            set
            {
                noVisRegular = value;
                OnPropertyChanged("NoVisRegular");
            }
        }


        private bool noVisMalo;

        public bool NoVisMalo
        {
            get { return noVisMalo; }
            set
            {
                noVisMalo = value;
                OnPropertyChanged("NoVisMalo");
            }
        }


        public EventosLikeVM(List<EventoVistas> eventoVistas, EventoVistas total)
        {
            try
            {
                // Records this view model as the last visited option and persists it first, so the
                // preference is already saved even if a later step throws.
                App.DPreferencias.UOpcion = "EventosLikeVM";
                Constants.GuardarPreferencias();

                // The list is copied into a new collection, so later changes to the caller's list
                // are not reflected; a null list throws here and skips every later step, leaving
                // both commands null.
                EventosVistas = new ObservableCollection<EventoVistas>(eventoVistas);
                EventosVista = total;

                RegresarCommand = new Command(Regresar);
                CerrarCommand = new Command(Cerrar);

                // Truncation happens before the integer division, so the result is always a whole
                // number: a height of 1920 gives 67200 / 1280 = 52, not 52.5.
                SizeLetra = (int)(App.ScreenHeight * 35) / 1280;
                // Shrinks as the screen gets taller: 1280 gives 0.1 star and 2560 gives 0.05 star.
                Ancho = new GridLength((1280d / App.ScreenHeight) * 0.1, GridUnitType.Star);
                // Margins scale from a 1280-high reference; the large negative top
                // and bottom values pull the back button outside its row's bounds.
                MarginRegresar = new Thickness(App.ScreenHeight * 5 / 1280, App.ScreenHeight * -275 / 1280, 0, App.ScreenHeight * -275 / 1280);

                // The scale factor is the screen area relative to a 360 by 800 reference, clamped
                // to the range 0.8 to 1.6. For example, 360 by 800 gives 1.0 and a body size of
                // 16, while 720 by 1600 gives 4.0, clamped to 1.6, for a body size of 25.6.
                double newSize = (App.ScreenHeight * App.ScreenWidth) / (360 * 800d);
                if (newSize < 0.8)
                    newSize = 0.8;
                if (newSize > 1.6)
                    newSize = 1.6;
                SizeBody = newSize * 16;
                SizeSmall = newSize * 11.5;
                SizeTitle = newSize * 24;
                SizeSubtitle = newSize * 15;
                FSize38 = newSize * 38;


                ParametrosRepository pRepo = new ParametrosRepository();
                Parametro pHeight = pRepo.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                // The footer is overridden only when the parameter row exists, has a non-blank
                // Codigo and has a non-negative Parametro3; otherwise the 0.47 star default stays.
                if (pHeight != null && !string.IsNullOrWhiteSpace(pHeight.Codigo) && pHeight.Parametro3 >= 0)
                {
                    HFooter = new GridLength(pHeight.Parametro3, GridUnitType.Star);
                }

                // This second repository serves both visibility lookups below.
                ParametrosRepository pRepo2 = new ParametrosRepository();
                Parametro pNoVis = pRepo2.GetParametro(App.DPreferencias.Planta, "CONFIG", "NoVisRegular");
                // Any value other than "S", including null or a missing parameter row, sets the
                // flag to true.
                NoVisRegular = pNoVis?.Parametro1 != "S";

                // Reuses the same variable and the same rule: only "S" in Parametro1 makes
                // NoVisMalo false.
                pNoVis = pRepo2.GetParametro(App.DPreferencias.Planta, "CONFIG", "NoVisMalo");
                NoVisMalo = pNoVis?.Parametro1 != "S";

            }
            catch (Exception ex)
            {
                // Any failure is passed to Constants.GetError, and properties after the failing
                // step keep their field defaults.
                Constants.GetError(ex);
            }

        }

        private void Regresar()
        {
            try
            {
                // The returned task is not awaited, so the method returns before the modal page
                // has finished closing.
                App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }

        /// <summary>
        /// It is async void because Command takes a plain Action, and awaiting lets the
        /// confirmation dialog finish before any sign-out happens.
        /// </summary>
        private async void Cerrar()
        {
            try
            {
                // True only when the user picks "Si"; "No" leaves the session untouched.
                bool rslt = await App.Current.MainPage.DisplayAlert("Confirmación", "¿Desea cerrar sesión?", "Si", "No");
                if (rslt)
                {
                    // Unregistration runs before the main page is replaced, and replacing MainPage
                    // with a new Login root drops the current navigation stack.
                    DependencyService.Get<IRegister>().UnRegistrar();
                    App.Current.MainPage = new Login(true);
                }
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }
    }
}
