/*
 * Loads the surveys for the current user's plant, category, area, department, position and date,
 * numbers and colors them, and groups them into tabs: a "Todas" tab with every survey plus one tab
 * per distinct label. The constructor reads title, note and layout parameters, hooks the page's
 * Appearing event, runs Actualizar, creates the commands and scales text and button sizes to the
 * screen. Actualizar fills ColorN, which the Tab setter reuses to recolor a tab when it is
 * selected. Tap opens an answer screen for an unanswered survey and passes ActualizarContestadas
 * as the callback, so flags are refreshed after answering.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.Common;
using LansaNo.Xamarin.Essentials.Tools;
namespace BrideLio.Portable
{
    public class EncuestasVM : NotifyPropertyChangedBase
    {
        private ObservableCollection<ItemTab> tabs;
        private TabViewItem tab;
        private Encuesta encuestaSel;

        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeSubtitle;
        private double size13;
        private double size12;


        private string sNuevas;
        private double hButon;
        private double fSize30;


        /// <summary>
        /// Each read builds a new ImageSource over the stored logo bytes, and the stream is only
        /// created when the image is loaded.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.Regresar));

        public Command RegresarCommand { get; set; }
        /// <summary>
        /// Created at construction time, unlike the commands assigned in the constructor body, so
        /// it exists even when the constructor's try block fails.
        /// </summary>
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command CerrarCommand { get; set; }
        public Command TapCommand { get; set; }
        public Command ComprobanteCommand { get; set; }
        public Command EnviarCommand { get; set; }

        public ObservableCollection<ItemTab> Tabs
        {
            get => tabs;

            set
            {
                tabs = value;
                OnPropertyChanged("Tabs");
            }
        }

        /// <summary>
        /// Selecting a tab renumbers that tab's surveys from 1 and restarts the ColorN cycle, so
        /// row colors alternate within the tab and not across the whole list. The cast requires the
        /// tab's BindingContext to be an ItemTab whose Datos is an
        /// ObservableCollection&lt;object&gt; of Encuesta. That cast sits outside the try, so a
        /// mismatch throws from the setter.
        /// </summary>
        public TabViewItem Tab
        {
            get => tab;

            set
            {
                if (value != null)
                {
                    int no = 1;
                    int x = 0;
                    // The tab collections hold the same Encuesta instances as "Todas", so
                    // renumbering a label tab also changes No and colors of those items where they
                    // appear in "Todas".
                    foreach (Encuesta e in ((ObservableCollection<object>)((ItemTab)value?.BindingContext).Datos).Select(i => (Encuesta)i))
                    {
                        e.No = no++;
                        try
                        {
                            // If ColorN is empty or null, this throws and the catch skips the rest
                            // of the body, so the item keeps its previous colors, including
                            // BColor.
                            Parametro p = ColorN[x++];
                            e.TColor = p.Parametro1.ToColor();
                            e.TColor2 = p.Parametro2.ToColor();


                            // Wraps the color index after the last entry: with 3 colors and 5
                            // surveys the indices used are 0, 1, 2, 0, 1.
                            if (x >= ColorN.Count) x = 0;
                            // Even numbers get ColorTema19 and odd numbers ColorTema20, so item 2
                            // uses ColorTema19 and items 1 and 3 use ColorTema20.
                            e.BColor = (e.No % 2 == 0 ? (Color)App.Diccionario["ColorTema19"] : (Color)App.Diccionario["ColorTema20"]);
                        }
                        catch { }
                    }
                }
                tab = value;
                OnPropertyChanged("Tab");
            }
        }

        /// <summary>
        /// These defaults stay in effect unless the constructor finds the matching parameters.
        /// </summary>
        private string titulo = "Encuestas";
        private string nota = "TODA LA INFORMACION QUE NOS COMPARTAS ES CONFIDENCIAL.";
        private GridLength hFooter = new GridLength(0.47, GridUnitType.Star);
        private double vCornerRadius = 15;
        private Thickness marginOpcion = new Thickness(0, 0, 0, 0);

        public string Titulo
        {
            get => titulo;

            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        public string Nota
        {
            get => nota;

            set
            {
                nota = value;
                OnPropertyChanged("Nota");
            }
        }

        public Encuesta EncuestaSel
        {
            get => encuestaSel;

            set
            {
                encuestaSel = value;
                OnPropertyChanged("EncuestaSel");
            }
        }


        public double SizeBody
        {
            get => sizeBody;

            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }

        public double SizeSmall
        {
            get => sizeSmall;

            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }

        public double SizeTitle
        {
            get => sizeTitle;

            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }

        public double SizeSubtitle
        {
            get => sizeSubtitle;

            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }

        public double Size13
        {
            get => size13;

            set
            {
                size13 = value;
                OnPropertyChanged("Size13");
            }
        }

        public double Size12
        {
            get => size12;

            set
            {
                size12 = value;
                OnPropertyChanged("Size12");
            }
        }

        public string SNuevas
        {
            get
            {
                return sNuevas;
            }

            set
            {
                sNuevas = value;
                OnPropertyChanged("SNuevas");
            }
        }

        public double HButon
        {
            get
            {
                return hButon;
            }

            set
            {
                hButon = value;
                OnPropertyChanged("HButon");
            }
        }

        public double FSize30
        {
            get
            {
                return fSize30;
            }

            set
            {
                fSize30 = value;
                OnPropertyChanged("FSize30");
            }
        }

        /// <summary>
        /// The page's tab control, used only to pick the first tab when the page appears with no
        /// tab selected.
        /// </summary>
        private RadTabView Tabview { get; set; }
        /// <summary>
        /// Color pairs whose Codigo parses as an integer, kept in repository order. Parametro1
        /// gives TColor and Parametro2 gives TColor2.
        /// </summary>
        private List<Parametro> ColorN { get; set; }

        public GridLength HFooter
        {
            get => hFooter;

            set
            {
                hFooter = value;
                OnPropertyChanged("HFooter");
            }
        }

        public double VCornerRadius
        {
            get => vCornerRadius;

            set
            {
                vCornerRadius = value;
                OnPropertyChanged("VCornerRadius");
            }
        }

        public Thickness MarginOpcion
        {
            get => marginOpcion;

            set
            {
                marginOpcion = value;
                OnPropertyChanged("MarginOpcion");
            }
        }

        /// <summary>
        /// Falls back to "Avatar.png" when the stored avatar name is null, empty or whitespace.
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

        /// <summary>
        /// The preference save and the title and note lookups happen before the commands are
        /// assigned; if one of them throws, the catch leaves RegresarCommand, TapCommand and
        /// ComprobanteCommand null. Actualizar reports its own errors, so a failed data load does not.
        /// </summary>
        public EncuestasVM(Encuestas encuestas, string id)
        {
            try
            {
                // Records this view model's type name as the last opened option and persists it
                // before anything else can fail.
                App.DPreferencias.UOpcion = GetType().Name;
                Constants.GuardarPreferencias();

                Tabview = encuestas.tabView;
                ParametrosRepository parametrosRepository = new ParametrosRepository();
                Parametro p = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Menu", "Encuestas");
                // The title is replaced only when the parameter exists and has a Codigo, otherwise
                // it stays "Encuestas".
                if (p != null && p.Codigo != null)
                    Titulo = p.Descripcion;

                Parametro pNota = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Encuestas", "Nota");
                if (pNota != null && pNota.Codigo != null)
                    Nota = pNota.Descripcion;

                // Subscribed before loading, so each later appearance can select a tab and refresh
                // the new-survey count.
                encuestas.Appearing += Encuestas_Appearing;
                Actualizar();
                RegresarCommand = new Command(Regresar);
                TapCommand = new Command(Tap);
                ComprobanteCommand = new Command(Comprobante);


                // Screen factor is screen area over 288000. A 480×600 screen gives 1.0 and
                // SizeBody 16, and a 360×640 screen gives 230400/288000 = 0.8 and SizeBody 12.8.
                double factor = (App.ScreenHeight * App.ScreenWidth) / 288000d;
                // Button factor scales with screen factor only, relative to 800 and clamped the
                // same way. A screen 1000 high gives 1.25, so HButon becomes 21.25.
                double factorAltura = App.ScreenHeight / 800;
                // Both factors are clamped to 0.75–1.6, so very small or very large screens never
                // go past 0.75 or 1.6 times the base sizes.
                if (factor < 0.75) factor = 0.75;
                if (factor > 1.6) factor = 1.6;
                if (factorAltura < 0.75) factorAltura = 0.75;
                if (factorAltura > 1.6) factorAltura = 1.6;
                SizeBody = factor * 16;
                SizeSmall = factor * 11.5;
                SizeTitle = factor * 20;
                SizeSubtitle = factor * 12;
                Size13 = factor * 10.5;
                Size12 = factor * 13;
                FSize30 = factor * 30;
                HButon = factorAltura * 17;

                // The CONFIG codes are compared after ToUpper on both sides, so "fheight" and
                // "FHeight" match alike.
                List<Parametro> pars = parametrosRepository.GetParametro(App.DPreferencias.Planta, "CONFIG");
                Parametro p1 = pars.FirstOrDefault(i => i.Codigo?.ToUpper() == "FHeight".ToUpper());
                // A non-negative Parametro3 replaces the default 0.47-star footer height.
                if (p1 != null && !string.IsNullOrWhiteSpace(p1.Codigo) && p1.Parametro3 >= 0)
                {
                    HFooter = new GridLength(p1.Parametro3, GridUnitType.Star);
                }
                Parametro p2 = pars.FirstOrDefault(i => i.Codigo?.ToUpper() == "CMargen".ToUpper());
                // A non-negative Parametro3 becomes the corner radius. Parametro2, if present, is
                // read as "left,top,right,bottom" for the option margin.
                if (p2 != null && !string.IsNullOrWhiteSpace(p2.Codigo) && p2.Parametro3 >= 0)
                {
                    VCornerRadius = p2.Parametro3;
                    if (!string.IsNullOrWhiteSpace(p2.Parametro2))
                    {
                        double x1 = 0, x2 = 0, x3 = 0, x4 = 0;
                        // Empty entries are dropped before positions are assigned, so "10,,5"
                        // becomes Thickness(10,5,0,0) and not (10,0,5,0). Missing or unparsable
                        // values stay 0, because TryParse writes 0 on failure.
                        string[] xs = p2.Parametro2.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (xs.Length > 0) double.TryParse(xs[0], out x1);
                        if (xs.Length > 1) double.TryParse(xs[1], out x2);
                        if (xs.Length > 2) double.TryParse(xs[2], out x3);
                        if (xs.Length > 3) double.TryParse(xs[3], out x4);
                        MarginOpcion = new Thickness(x1, x2, x3, x4);
                    }
                }

            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }

        /// <summary>
        /// A tab is selected only when none is, so returning to the page keeps the current tab.
        /// Assigning Tab runs the setter's renumbering and recoloring.
        /// </summary>
        void Encuestas_Appearing(object sender, EventArgs e)
        {
            if (Tab == null)
                Tab = Tabview.Items.FirstOrDefault();
            // Not wrapped in a try here, so an exception from the count query propagates out of
            // the event handler.
            ActualizarNuevas();
        }

        void Actualizar()
        {
            try
            {
                ParametrosRepository parametros = new ParametrosRepository();
                // The color list is loaded before the surveys so the numbering loop below can
                // cycle through it.
                ColorN = parametros.GetParametro(App.DPreferencias.Planta, "ColorN");
                ColorN = ColorN.Where(i =>
                {
                    int t;
                    return int.TryParse(i.Codigo, out t);
                }).ToList();
                EncuestasRepository encuestasRepository = new EncuestasRepository();
                // The user key is the employee number as text, or the user name when the employee
                // number is 0.
                var encuestas = encuestasRepository.GetEncuestas(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, new DateTimeOffset(App.Now).DateTime, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString());


                // Numbers and colors follow the full survey list, which is the order shown in
                // "Todas".
                int no = 1;
                int x = 0;
                foreach (var e in encuestas)
                {
                    e.No = no++;
                    try
                    {
                        Parametro p = ColorN[x++];
                        e.TColor = p.Parametro1.ToColor();
                        e.TColor2 = p.Parametro2.ToColor();


                        if (x >= ColorN.Count) x = 0;
                    }
                    catch { }
                    // Set outside the try, so every survey gets an alternating background even
                    // when no ColorN entries exist.
                    e.BColor = (e.No % 2 == 0 ? (Color)App.Diccionario["ColorTema19"] : (Color)App.Diccionario["ColorTema20"]);
                }

                ParametrosRepository parametrosRepository = new ParametrosRepository();
                var pa = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Etiquetas");


                // "Todas" is always the first tab and holds every survey.
                List<ItemTab> items = new List<ItemTab>()
                {
                    new ItemTab() { HeaderText = "Todas", Datos = new ObservableCollection<object>(encuestas) }
                };
                // Labels are deduplicated and sorted. A null or empty label gets no tab, so such
                // surveys appear only under "Todas".
                var itms = encuestas.Select(i => i.Etiqueta).Distinct().OrderBy(i => i);
                foreach (var item in itms)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        var e = encuestas.Where(i => i.Etiqueta == item);
                        // The tab header is the Descripcion of the "Etiquetas" parameter whose
                        // Codigo equals the label, otherwise the raw label.
                        Parametro p = pa.FirstOrDefault(i => i.Codigo == item);
                        items.Add(new ItemTab() { HeaderText = p == null ? item : p.Descripcion, Datos = new ObservableCollection<object>(e) });
                    }
                }
                // Replaces the whole collection, raising a single Tabs change instead of per-item
                // events.
                Tabs = new ObservableCollection<ItemTab>(items);
                ActualizarNuevas();
            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }

        /// <summary>
        /// Counts surveys still unanswered. Unlike the survey query, it always passes the numeric
        /// employee number, even when that is 0. For example, 3 gives "3 Nuevas", and 0 or less
        /// clears the text.
        /// </summary>
        void ActualizarNuevas()
        {
            EncuestasRepository encuestasRepository = new EncuestasRepository();
            int s = encuestasRepository.SinContestar(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, new DateTimeOffset(App.Now).DateTime, App.DPreferencias.NumeroEmpleado);
            if (s > 0)
                SNuevas = $"{s.ToString()} Nuevas";
            else
                SNuevas = "";
        }

        /// <summary>
        /// Called back after a survey is answered. It reloads the surveys and copies EsContestada
        /// and IsVisibleComprobante onto items already in the tabs, matched by ID. Surveys not
        /// already in Tabs are not added, and tabs, numbering and colors are left unchanged. An
        /// item is updated in every tab it appears in.
        /// </summary>
        public void ActualizarContestadas()
        {
            try
            {

                EncuestasRepository encuestasRepository = new EncuestasRepository();
                var encuestas = encuestasRepository.GetEncuestas(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, new DateTimeOffset(App.Now).DateTime, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString());

                foreach (var item in encuestas)
                {
                    foreach (var itemTab in Tabs)
                    {
                        // Each fetched survey is searched in every tab, so the work grows with
                        // surveys times tabs times items per tab.
                        Encuesta e = (Encuesta)itemTab.Datos.FirstOrDefault(i => (i as Encuesta).ID == item.ID);
                        if (e != null)
                        {
                            e.EsContestada = item.EsContestada;
                            e.IsVisibleComprobante = item.IsVisibleComprobante;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }

        /// <summary>
        /// Opens the receipt screen for the given survey. A value that is not an Encuesta fails the
        /// cast and is reported by the catch.
        /// </summary>
        async void Comprobante(object eSelected)
        {
            try
            {
                if (eSelected != null)
                {

                    Encuesta sencuesta = (Encuesta)eSelected;
                    if (sencuesta != null)
                    {
                        // The receipt opens only when exactly one modal is on the stack, so a tap
                        // made while another modal is already open does nothing.
                        if (Application.Current.MainPage.Navigation.ModalStack.Count == 1)
                        {
                            Comprobante comprobante = new Comprobante(sencuesta);
                            await Application.Current.MainPage.Navigation.PushModalAsync(comprobante);
                        }

                    }

                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
        /// <summary>
        /// Answered surveys are ignored. Otherwise the survey becomes EncuestaSel even when no
        /// screen is opened.
        /// </summary>
        async void Tap(object eSelected)
        {
            try
            {
                if (eSelected != null)
                {

                    Encuesta sencuesta = (Encuesta)eSelected;
                    if (sencuesta != null)
                    {
                        if (sencuesta.EsContestada) return;
                        EncuestaSel = sencuesta;
                        // Same single-modal check as Comprobante, so repeated taps cannot stack
                        // answer screens.
                        if (Application.Current.MainPage.Navigation.ModalStack.Count == 1)
                        {
                            // Surveys with no ImagenAntes go straight to the answers screen, and
                            // the others show the image screen first. Both receive
                            // ActualizarContestadas as their callback.
                            if (string.IsNullOrWhiteSpace(sencuesta.ImagenAntes))
                            {
                                Respuestas respuestas = new Respuestas(new RespuestasVM(sencuesta) { CallBack = ActualizarContestadas });
                                await Application.Current.MainPage.Navigation.PushModalAsync(respuestas);
                            }
                            else
                            {
                                ImagenAntesEncuestas imagen = new ImagenAntesEncuestas(new ImagenAntesEncuestasVM(sencuesta) { CallBack = ActualizarContestadas });
                                await Application.Current.MainPage.Navigation.PushModalAsync(imagen);
                            }
                        }

                    }

                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
        /// <summary>
        /// Refreshes the unread-message count when the main page's binding context is a
        /// MenuAnteriorVM, then closes the top modal.
        /// </summary>
        public void Regresar()
        {
            try
            {
                var mvm = Application.Current.MainPage.BindingContext as MenuAnteriorVM;
                mvm?.ActualizarMensajesSinLeer();
                // Not awaited, so Regresar returns before the pop completes.
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception e)
            {
                Constants.GetError(e);
            }
        }
    }
}
