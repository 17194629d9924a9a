/*
 * Drives a page that steps through the audits of the current plant and points a web view at each
 * audit's rating page. The constructor saves the current option to preferences, takes the title
 * from a parameter record, scales text and button sizes to the screen, loads the audit list and,
 * if it has entries, shows the first. Anterior and Siguiente move a wrapping index through the
 * list and call CargarCalificaciones, which sets Titulo, Niveles, IsVisiblePagina and Url from the
 * chosen audit. The web view's CallBack is wired to imagen, which captures the view as a picture
 * into SourceImagen and hides the page.
 */
using ImageFromXamarinUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable.ViewModel
{
    public class AuditoriasVM : Telerik.XamarinForms.Common.NotifyPropertyChangedBase
    {
        /// <summary>
        /// Builds a new stream over the stored back-button bytes each time the image source asks
        /// for one.
        /// </summary>
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
        //======================COMMAND==========================
        public Command RegresarCommand { get; set; }
        public Command AnteriorCommand { get; set; }
        public Command SiguienteCommand { get; set; }
        //======================COMMAND==========================

        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        public string Avatar
        {
            get { return avatar; }
            set
            {
                avatar = value;
                OnPropertyChanged("Avatar");
            } }

        private double fSize20;
        public double FSize20
        {
            get
            {
                return fSize20;
            }
            set
            {
                fSize20 = value;
                OnPropertyChanged("FSize20");
            }
        }

        private string titulo = "Auditorias";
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
        private bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        /// <summary>
        /// Audits of the current plant as returned by the repository; Posicion indexes into this
        /// list.
        /// </summary>
        private List<AuditoriaD> lAuditorias;

        public List<AuditoriaD> LAuditorias
        {
            get { return lAuditorias; }
            set { lAuditorias = value; OnPropertyChanged("LAuditorias"); }
        }

        private string url;

        public string Url
        {
            get { return url; }
            set { url = value; OnPropertyChanged("Url"); }
        }
        private ImageSource sourceImagen;

        public ImageSource SourceImagen
        {
            get { return sourceImagen; }
            set { sourceImagen = value; OnPropertyChanged("SourceImagen"); }
        }
        private bool isVisiblePagina;

        public bool IsVisiblePagina
        {
            get { return isVisiblePagina; }
            set { isVisiblePagina = value; OnPropertyChanged("IsVisiblePagina"); }
        }

        /// <summary>
        /// Index of the audit on display. Anterior and Siguiente wrap it so it stays between 0 and
        /// Count-1 while the list has entries.
        /// </summary>
        private int Posicion = 0;

        public AuditoriasVM(string id, string extra, CalifWebView califWebView)
        {
            try
            {
                IsBusy = true;
                App.DPreferencias.UOpcion = "AuditoriasVM";
                Constants.GuardarPreferencias();
                // Keeps the web view for imagen to capture; when one is passed, its CallBack is
                // set to run imagen.
                calif = califWebView;
                if (califWebView != null)
                    califWebView.CallBack = imagen;

                ParametrosRepository parametrosRepository = new ParametrosRepository();
                // The title stays "Auditorias" unless a Menu/Auditorias parameter for the plant
                // exists with a Codigo. When audits exist, CargarCalificaciones later replaces it
                // with the first audit's description.
                Parametro parametro = parametrosRepository.GetParametro(App.DPreferencias.Planta,"Menu","Auditorias");
                if (parametro != null && parametro.Codigo != null)
                    Titulo = parametro.Descripcion;

                RegresarCommand = new Command(Regresar);
                AnteriorCommand = new Command(Anterior);
                SiguienteCommand = new Command(Siguiente);

                // Scale factors are relative to a 360×800 screen and clamped to 0.75–1.6. For
                // example, 720×1600 gives FactorF 4, clamped to 1.6, so FSize20 is 32. A 360-wide
                // screen gives FactorH 1 and WidthButton 50.
                double FactorF = App.ScreenHeight*App.ScreenWidth / 288000;
                double FactorH = App.ScreenWidth / 360;
                double FactorV = App.ScreenHeight / 800;
                if (FactorF < 0.75) FactorF = 0.75;
                if (FactorF > 1.6) FactorF = 1.6;

                if (FactorH < 0.75) FactorH = 0.75;
                if (FactorH > 1.6) FactorH = 1.6;

                FSize20 = FactorF * 20;
                WidthButton = FactorH * 50;
                AuditoriasRepository auditoriasRepository = new AuditoriasRepository();
                LAuditorias = auditoriasRepository.GetAuditoriasD(App.DPreferencias.Planta);
                // With no audits no URL is set and the default title stays.
                if (LAuditorias.Count <= 0)
                {
                    IsBusy = false;
                    return;
                }
                CargarCalificaciones();
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                Constants.GetError(e);
            }
        }

        private double widthButton;
        public double WidthButton
        {
            get
            {
                return widthButton;
            }
            set
            {
                widthButton = value;
                OnPropertyChanged("WidthButton");
            }
        }
        /// <summary>
        /// Level count of the current audit, copied into the rating URL.
        /// </summary>
        int Niveles;
        CalifWebView calif;

        /// <summary>
        /// Runs as the web view's callback. It waits 250 ms, captures the view, and copies the
        /// stream into a byte array so the image source can open a fresh MemoryStream over the same
        /// bytes each time it is read. IsVisiblePagina stays false until CargarCalificaciones sets
        /// it again.
        /// </summary>
        public async void imagen()
        {
            try
            {
                IsBusy =  true;
                await Task.Delay(250);
                Stream imageStream = await calif.CaptureImageAsync();
                byte[] imagearray = StreamToByteArray(imageStream);
                SourceImagen = ImageSource.FromStream(() => new MemoryStream(imagearray));

                IsVisiblePagina = false;
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
        /// <summary>
        /// Reads the input from its current position to the end into a new in-memory buffer.
        /// </summary>
        public byte[] StreamToByteArray(Stream input)
        {
            MemoryStream ms = new MemoryStream();
            input.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Steps back one audit, wrapping from the first to the last. For example, with 3 audits, 0
        /// becomes -1 and is then set to 2. The 100 ms wait yields after IsBusy is raised.
        /// </summary>
        private async void Anterior()
        {
            try
            {
                IsBusy = true;
                await Task.Delay(100);
                Posicion--;
                if (Posicion < 0)
                {
                    Posicion = LAuditorias.Count() - 1;

                }
                CargarCalificaciones();
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
        /// <summary>
        /// Steps forward, wrapping past the last audit back to 0. For example, with 3 audits, 2
        /// becomes 3, which exceeds Count-1 and is reset to 0.
        /// </summary>
        private async void Siguiente()
        {
            try
            {
                IsBusy = true;
                await Task.Delay(50);
                Posicion++;
                if (Posicion> LAuditorias.Count()-1)
                {
                    Posicion = 0;

                }
                CargarCalificaciones();
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }       

        /// <summary>
        /// Shows the audit at Posicion: it sets the title, makes the page visible and builds the
        /// rating URL from the audit's company, plant, type, code and level count. An index outside
        /// the list throws, and the callers' catch blocks pass the exception to Constants.GetError.
        /// </summary>
        private void CargarCalificaciones()
        {
            AuditoriaD auditoria = LAuditorias[Posicion];
            Titulo = auditoria.aud_descripcion;
            Niveles = auditoria.Niveles;
            IsVisiblePagina = true;
            Url = string.Format("https://scores.example/Calificacion?Empresa={0}&Planta={1}&Tipo={2}&Codigo={3}&Niveles={4}", auditoria.empresa, auditoria.planta, auditoria.Tipo, auditoria.aud_codigo, Niveles);
        }


        /// <summary>
        /// Closes the top modal page of the main page's navigation stack.
        /// </summary>
        public void Regresar()
        {
            try
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
    }
}
