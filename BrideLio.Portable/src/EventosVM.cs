/*
 * Loads the user's published events and drives an event list screen: it groups them into tabs,
 * shows one event's detail with images, records the user's Bueno, Regular or Malo rating and opens
 * the likes, gallery and image pages modally. The constructor runs Actualizar, which fills the
 * colour palette ColorN, the Tabs collection and the unread label. The page's Appearing handler
 * then picks a tab and, when an Id was passed in, opens that event. Tap sets EventoSelected, which
 * every rating, likes and detail method reads. After a rating is stored, Actualizar2 copies fresh
 * counters onto the EventoClick objects already on screen, so tabs, numbering and colours are
 * kept.
 */
using LansaNo.Xamarin.Essentials.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// Every bindable property stores its backing field and raises OnPropertyChanged with its own
    /// name, so the page's bindings update on each set, even when the value is unchanged.
    /// </summary>
    public class EventosVM : NotifyPropertyChangedBase
    {
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged("IsBusy"); }
        }
        public string Titulo
        {
            get { return titulo; }
            set { titulo = value; OnPropertyChanged("Titulo"); }
        }
        public bool IsVisibleDetalle
        {
            get { return isVisibleDetalle; }
            set { isVisibleDetalle = value; OnPropertyChanged("IsVisibleDetalle"); }
        }
        public ObservableCollection<ItemTab> Tabs
        {
            get => tabs;
            set { tabs = value; OnPropertyChanged("Tabs"); }
        }
        public TabViewItem Tab
        {
            get => tab;
            set
            {
                // A null value is stored without renumbering, which keeps the setter usable for
                // clearing the tab.
                if (value != null)
                {
                    // Renumbers the chosen tab's events from 1 and deals palette colours in turn,
                    // so each tab shows its own numbering and colour sequence. With three ColorN
                    // entries, five events get entries 0, 1, 2, 0, 1.
                    int num = 1;
                    int SigColor = 0;
                    // The tab's BindingContext is cast to ItemTab, and each item in Datos is cast
                    // to EventoClick as the loop reaches it.
                    IEnumerable<EventoClick> eventos = ((ItemTab)value?.BindingContext).Datos.Select(i => (EventoClick)i);
                    foreach (EventoClick e in eventos)
                    {
                        e.No = num++;
                        try
                        {
                            // An empty ColorN makes this index throw, and the empty catch swallows
                            // it. Because the BColor line sits inside the same try, BColor is then
                            // left as it was, unlike in Actualizar.
                            Parametro color = ColorN[SigColor++];
                            e.TColor = color.Parametro1.ToColor();
                            e.TColor2 = color.Parametro2.ToColor();
                            // Wraps the palette index back to 0 once past the last entry, so
                            // colours repeat in a cycle.
                            if (SigColor >= ColorN.Count)
                                SigColor = 0;
                            // Alternating row backgrounds: even numbers take ColorTema19 and odd
                            // numbers take ColorTema20 from the app resource dictionary.
                            e.BColor = e.No % 2 == 0 ? (Color)App.Diccionario["ColorTema19"] : (Color)App.Diccionario["ColorTema20"];
                        }
                        catch { }

                    }
                }
                tab = value; OnPropertyChanged("Tab");
            }
        }
        public EventoClick EventoSelected
        {
            get => eventoSelected;
            set { eventoSelected = value; OnPropertyChanged("EventoSelected"); }
        }

        /// <summary>
        /// The page's tab control, taken in the constructor and used only by Eventos_Appearing to
        /// find the first tab or the "Todas" tab.
        /// </summary>
        private RadTabView Tabview { get; set; }

        public ObservableCollection<EventoImgBin> EventosImg
        {
            get => eventosImg;
            set { eventosImg = value; OnPropertyChanged("EventosImg"); }
        }
        public Command RegresarCommand { get; set; }
        public Command TapCommand { get; set; }
        public Command PopBuenoCommand { get; set; }
        public Command PopRegularCommand { get; set; }
        public Command PopMaloCommand { get; set; }
        public Command CommandLongPress { get; set; }
        public Command CommandSimplePress { get; set; }
        public Command TapLikesCommand { get; set; }
        public Command TapFotoCommand { get; set; }
        public string Id
        {
            get => id1;
            set { id1 = value; OnPropertyChanged("Id"); }
        }
        public double SizeBody
        {
            get { return sizeBody; }
            set { sizeBody = value; OnPropertyChanged("SizeBody"); }
        }
        public double SizeSmall
        {
            get { return sizeSmall; }
            set { sizeSmall = value; OnPropertyChanged("SizeSmall"); }
        }
        public double SizeTitle
        {
            get { return sizeTitle; }
            set { sizeTitle = value; OnPropertyChanged("SizeTitle"); }
        }
        public double SizeSubtitle
        {
            get { return sizeSubtitle; }
            set { sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); }
        }
        public double FSize38
        {
            get { return fSize38; }
            set { fSize38 = value; OnPropertyChanged("FSize38"); }
        }

        public string SNuevas
        {
            get { return sNuevas; }
            set { sNuevas = value; OnPropertyChanged("SNuevas"); }
        }
        /// <summary>
        /// Colour palette read from the "ColorN" parameters, holding only rows whose Codigo parses
        /// as an integer. Parametro1 and Parametro2 become each event's TColor and TColor2.
        /// </summary>
        private List<Parametro> ColorN { get; set; }
        public GridLength HFooter
        {
            get => hFooter;
            set { hFooter = value; OnPropertyChanged("HFooter"); }
        }
        public bool NoVisRegular
        {
            get => noVisRegular;
            set { noVisRegular = value; OnPropertyChanged("NoVisRegular"); }
        }
        public bool NoVisMalo
        {
            get => noVisMalo;
            set { noVisMalo = value; OnPropertyChanged("NoVisMalo"); }
        }
        public string Avatar
        {
            get => avatar;
            set { avatar = value; OnPropertyChanged("Avatar"); }
        }
        /// <summary>
        /// Each time the image source opens its stream, a new MemoryStream is built over the
        /// LogoBlanco bytes, so the stream can be read again.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        #region Privadas

        private bool isBusy = true;
        private string titulo = "Eventos";
        private bool isVisibleDetalle;
        private ObservableCollection<ItemTab> tabs;
        private TabViewItem tab;
        private EventoClick eventoSelected;
        private ObservableCollection<EventoImgBin> eventosImg;
        private string id1;
        private double sizeBody;
        private double sizeSmall;
        private double sizeTitle;
        private double sizeSubtitle;
        private double fSize38;
        private string sNuevas;
        /// <summary>
        /// Default footer height of 0.47 star. The constructor replaces it when CONFIG/FHeight
        /// supplies a value.
        /// </summary>
        private GridLength hFooter = new GridLength(0.47, GridUnitType.Star);
        private bool noVisRegular;
        private bool noVisMalo;
        /// <summary>
        /// Falls back to "Avatar.png" when the stored avatar name is null, empty or whitespace.
        /// </summary>
        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        #endregion
        /// <summary>
        /// The order matters: Tabview and the Appearing handler are set before the first Appearing
        /// can fire, and Actualizar runs before the commands and sizes exist. Any exception stops
        /// the rest of the setup, and the catch only clears IsBusy.
        /// </summary>
        public EventosVM(Eventos eventos, string id)
        {
            try
            {
                // Stores "EventosVM" as the last screen opened and saves the preferences at once.
                App.DPreferencias.UOpcion = "EventosVM";
                Constants.GuardarPreferencias();
                Id = id;
                Tabview = eventos.tabView;
                eventos.Appearing += Eventos_Appearing;
                ParametrosRepository parametrosRepository = new ParametrosRepository();
                Parametro tit = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Menu", "Eventos");
                // The menu parameter replaces the default title "Eventos" only when a row is found
                // with a non-null Codigo.
                if (tit != null && tit.Codigo != null)
                    Titulo = tit.Descripcion;
                Actualizar();
                RegresarCommand = new Command(Regresar);
                TapCommand = new Command(Tap);
                PopBuenoCommand = new Command(PopBueno);
                PopRegularCommand = new Command(PopRegular);
                PopMaloCommand = new Command(PopMalo);
                CommandLongPress = new Command(LongPress);
                CommandSimplePress = new Command(SimplePress);
                TapLikesCommand = new Command(TapLikes);
                TapFotoCommand = new Command(TapFoto);

                // Font scale from screen area, clamped to the range 0.8 to 1.6. A 480 by 600
                // screen gives 288000/288000 = 1.0, so SizeBody is 16. A 720 by 1280 screen gives
                // 3.2, clamped to 1.6, so SizeBody is 25.6 and SizeTitle is 38.4.
                double tamH = App.ScreenHeight * App.ScreenWidth / 288000d;
                if (tamH < .8)
                    tamH = .8;
                if (tamH > 1.6)
                    tamH = 1.6;
                SizeBody = tamH * 16;
                SizeSmall = tamH * 11.5;
                SizeTitle = tamH * 24;
                SizeSubtitle = tamH * 15;
                FSize38 = tamH * 38;
                Parametro fHeight = parametrosRepository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                // A zero or positive Parametro3 is accepted as the star height. A missing row, a
                // blank Codigo or a negative value keeps the 0.47 default.
                if (fHeight != null && !string.IsNullOrWhiteSpace(fHeight.Codigo) && fHeight.Parametro3 >= 0)
                {
                    HFooter = new GridLength(fHeight.Parametro3, GridUnitType.Star);
                }

                IsBusy = false;
                ParametrosRepository repositoryVis = new ParametrosRepository();
                Parametro par = repositoryVis.GetParametro(App.DPreferencias.Planta, "CONFIG", "NoVisRegular");
                // True unless the CONFIG row exists and its Parametro1 is exactly "S". A missing
                // row also gives true, because null != "S". When true, LongPress offers "Regular",
                // and OpenEventosDetail copies the flag onto the event.
                NoVisRegular = par?.Parametro1 != "S";
                par = repositoryVis.GetParametro(App.DPreferencias.Planta, "CONFIG", "NoVisMalo");
                // Same rule for the Malo option: true unless the row holds "S".
                NoVisMalo = par?.Parametro1 != "S";
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// The cell is cast to EventoImgBin. A null cell reaches OpenId's null branch and opens the
        /// selected event's detail, while any other type throws InvalidCastException, which the
        /// catch handles.
        /// </summary>
        private void TapFoto(object celda)
        {
            try
            {
                OpenId((EventoImgBin)celda);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Runs on every appearance. The first tab is chosen only if none is selected yet, and the
        /// unread label is recounted each time. A pending Id switches to the "Todas" tab and opens
        /// the matching event, then Id is cleared, so this jump happens once.
        /// </summary>
        private void Eventos_Appearing(object sender, EventArgs e)
        {
            try
            {
                if (Tab == null)
                    Tab = Tabview.Items.FirstOrDefault();
                Nuevas();
                if (!string.IsNullOrEmpty(Id))
                {
                    // Going through the Tab setter renumbers and recolours the "Todas" events
                    // before one is opened.
                    Tab = Tabview.Items.FirstOrDefault(i => ((ItemTab)i.BindingContext).HeaderText == "Todas");
                    if (Tab != null)
                    {
                        IEnumerable<EventoClick> eventos = ((ItemTab)Tab?.BindingContext).Datos.Select(i => (EventoClick)i);
                        // Ids are compared as strings. When no event matches, Tap receives null
                        // and returns without opening anything.
                        Tap(eventos.FirstOrDefault(i => i.Id.ToString() == Id));
                    }
                    Id = null;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Full reload: palette, events for the user's organisational scope and today, one "Todas"
        /// tab plus the configured tabs, counters of the held selection, then the unread label.
        /// </summary>
        private void Actualizar()
        {
            try
            {
                ParametrosRepository repository = new ParametrosRepository();
                ColorN = repository.GetParametro(App.DPreferencias.Planta, "ColorN");
                ColorN = ColorN.Where(i => int.TryParse(i.Codigo, out int cod)).ToList();
                EventosClickRepository eventosRepository = new EventosClickRepository();
                // The user key is NumeroEmpleado as text, or Usuario when NumeroEmpleado is 0. The
                // same expression is used in every repository call in this class.
                List<EventoClick> eventos = eventosRepository.GetEventosClick(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), App.Now);
                int num = 1;
                int SigColor = 0;
                foreach (EventoClick e in eventos)
                {
                    e.No = num++;
                    try
                    {
                        Parametro color = ColorN[SigColor++];
                        e.TColor = color.Parametro1.ToColor();
                        e.TColor2 = color.Parametro2.ToColor();
                        if (SigColor >= ColorN.Count)
                            SigColor = 0;
                    }
                    catch { }
                    // Kept outside the try so the alternating backgrounds are set even when ColorN
                    // is empty and the colour lines throw.
                    e.BColor = e.No % 2 == 0 ? (Color)App.Diccionario["ColorTema19"] : (Color)App.Diccionario["ColorTema20"];
                }


                ParametrosRepository parametrosRepository = new ParametrosRepository();
                List<Parametro> tabsP = parametrosRepository.GetParametro(App.DPreferencias.Planta, "EventEtiqu");
                // "Todas" is always the first tab, holds every event, and is added even when the
                // list is empty. The filtered tabs hold the same EventoClick instances, so a
                // change to one event shows in every tab.
                List<ItemTab> tabs = new List<ItemTab>() { new ItemTab() { HeaderText = "Todas", Datos = new ObservableCollection<object>(eventos) } };
                // Week numbers use weeks that start on Monday, with week 1 being the week that
                // contains 1 January (CalendarWeekRule.FirstDay).
                eventos.ForEach(i => i.Semana2 = CultureInfo.CurrentUICulture.Calendar.GetWeekOfYear(i.FechaInicioPublicacion, CalendarWeekRule.FirstDay, DayOfWeek.Monday));
                DateTime hoy = App.Now.Date;
                int Semana = CultureInfo.CurrentUICulture.Calendar.GetWeekOfYear(hoy, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
                // In week 1 the previous week wraps to 52.
                int SemanaAnterior = Semana - 1;
                if (SemanaAnterior <= 0)
                    SemanaAnterior = 52;
                // January wraps to 12. MESPAS compares only the month number, so events from that
                // month of any year match.
                int MesAnterior = hoy.Month - 1;
                if (MesAnterior <= 0)
                    MesAnterior = 12;
                // Tabs are added in ascending Parametro3 order. Only Parametro1 "FUNC" rows have
                // filters. A "DIAS" row or an unknown Codigo leaves ev empty, so no tab is added
                // for it.
                foreach (Parametro par in tabsP.OrderBy(i => i.Parametro3))
                {
                    IEnumerable<EventoClick> ev = new List<EventoClick>();
                    if (par.Parametro1 == "DIAS")
                    {
                    }
                    if (par.Parametro1 == "FUNC")
                    {
                        if (par.Codigo == "HOY")
                        {
                            // Today's tab holds events published from today's midnight up to, but
                            // not including, the next midnight.
                            ev = eventos.Where(i => i.FechaInicioPublicacion >= hoy && i.FechaInicioPublicacion < hoy.AddDays(1));
                        }
                        if (par.Codigo == "SEMANA")
                        {
                            ev = eventos.Where(i => i.Semana2 == Semana);
                        }
                        if (par.Codigo == "SEMANAPAS")
                        {
                            ev = eventos.Where(i => i.Semana2 == SemanaAnterior);
                        }
                        if (par.Codigo == "MESPAS")
                        {
                            ev = eventos.Where(i => i.FechaInicioPublicacion.Month == MesAnterior);
                        }
                        if (par.Codigo == "ANTERIORES")
                        {
                            // The cutoff starts at today's date, so by default only events
                            // published before today count. "HOY" moves it back one day, leaving
                            // out both today and yesterday.
                            DateTime FRef = App.Now.Date;
                            if (par.Parametro2 == "HOY")
                            {
                                FRef = FRef.AddDays(-1);
                            }
                            if (par.Parametro2 == "SEMANA")
                            {
                                // Walks back one day at a time from today until a day falls
                                // outside the current week, then steps forward to the first day of
                                // the current week: from a Wednesday the cutoff is that week's
                                // Monday, and only events published before it qualify.
                                int FWeek = Semana;
                                while (FWeek == Semana)
                                {
                                    FRef = FRef.AddDays(-1);
                                    FWeek = CultureInfo.CurrentUICulture.Calendar.GetWeekOfYear(FRef, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
                                }
                                FRef = FRef.AddDays(1);
                            }
                            // Same backward walk as SEMANA, except that it keeps going while the
                            // week number equals either the current week or SemanaAnterior, so
                            // the cutoff is the first day of the previous week.
                            if (par.Parametro2 == "SEMANAPAS")
                            {
                                int FWeek = Semana;
                                while (FWeek == Semana || FWeek == SemanaAnterior)
                                {
                                    FRef = FRef.AddDays(-1);
                                    FWeek = CultureInfo.CurrentUICulture.Calendar.GetWeekOfYear(FRef, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
                                }
                                FRef = FRef.AddDays(1);
                            }
                            // The cutoff is the first day of the previous month: on 15 March it is
                            // 1 February, so only events published before February count.
                            if (par.Parametro2 == "MESPAS")
                            {
                                FRef = hoy.AddMonths(-1);
                                FRef = new DateTime(FRef.Year, FRef.Month, 1);
                            }
                            // ev is a deferred query over FRef and eventos. It runs when counted
                            // below and again when the tab's collection is built.
                            ev = eventos.Where(i => i.FechaInicioPublicacion < FRef);
                        }
                    }
                    // Tabs whose filter matches no event are left out.
                    if (ev.Count() > 0)
                    {
                        tabs.Add(new ItemTab() { HeaderText = par.Descripcion, Datos = new ObservableCollection<object>(ev) });
                    }
                }
                Tabs = new ObservableCollection<ItemTab>(tabs);
                // The held selection is a separate instance from the reloaded list, so its
                // counters and rating state are copied over from the event with the same Id.
                if (EventoSelected != null)
                {
                    EventoClick item = eventos.FirstOrDefault(i => i.Id == EventoSelected.Id);
                    EventoSelected.Bueno = item.Bueno;
                    EventoSelected.Malo = item.Malo;
                    EventoSelected.Regular = item.Regular;
                    EventoSelected.Click = item.Click;
                    EventoSelected.DiasPublicado = item.DiasPublicado;
                }
                Nuevas();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Sets the label to "N Nuevas" using the repository's count of unanswered events for this
        /// user and time, or to an empty string when the count is 0 or less.
        /// </summary>
        private void Nuevas()
        {
            EventosClickRepository eventosRepository = new EventosClickRepository();
            int num = eventosRepository.SinContestar(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), App.Now);
            if (num > 0)
                SNuevas = $"{num} Nuevas";
            else
                SNuevas = "";
        }

        /// <summary>
        /// Refreshes counters in place, without rebuilding Tabs, so the numbering, colours, current
        /// tab and selection stay as they are. It runs after each rating and is handed to
        /// EventosImagen as a callback.
        /// </summary>
        private void Actualizar2()
        {
            try
            {
                EventosClickRepository eventosRepository = new EventosClickRepository();
                List<EventoClick> eventos = eventosRepository.GetEventosClick(App.DPreferencias.Planta, App.DPreferencias.Categoria, App.DPreferencias.Area, App.DPreferencias.Depto, App.DPreferencias.Puesto, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), App.Now);
                foreach (ItemTab tab in Tabs)
                {
                    foreach (EventoClick item in eventos)
                    {
                        // Each reloaded event is looked up by Id in every tab. An event that has
                        // left the repository result keeps its old values, and a new event is not
                        // added.
                        EventoClick ev = (EventoClick)tab.Datos.FirstOrDefault(i => ((EventoClick)i).Id == item.Id);
                        if (ev != null)
                        {
                            ev.Bueno = item.Bueno;
                            ev.Malo = item.Malo;
                            ev.Regular = item.Regular;
                            ev.Click = item.Click;
                            ev.DiasPublicado = item.DiasPublicado;
                        }
                    }
                }
                if (EventoSelected != null)
                {
                    EventoClick item = eventos.FirstOrDefault(i => i.Id == EventoSelected.Id);
                    // Unlike Actualizar, a selection missing from the reload is left untouched.
                    if (item != null)
                    {
                        EventoSelected.Bueno = item.Bueno;
                        EventoSelected.Malo = item.Malo;
                        EventoSelected.Regular = item.Regular;
                        EventoSelected.Click = item.Click;
                        EventoSelected.DiasPublicado = item.DiasPublicado;
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// After a 600 ms busy pause, the likes page is pushed only when the modal stack holds
        /// exactly one page, so a repeated tap while another modal is open pushes nothing.
        /// </summary>
        private async void TapLikes()
        {
            try
            {
                if (EventoSelected == null)
                    return;
                IsBusy = true;
                await Task.Delay(600);
                if (Application.Current.MainPage.Navigation.ModalStack.Count == 1)
                    await OpenEventosLikes(EventoSelected);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Builds the likes summary from the event's view rows. Vista codes 1, 2 and 3 are counted
        /// as Bueno, Regular and Malo, the same codes SetImage stores. Total counts every row,
        /// including other codes such as 0.
        /// </summary>
        private async System.Threading.Tasks.Task OpenEventosLikes(EventoClick evento)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();

                EventosViewRepository viewRepository = new EventosViewRepository();
                List<EventoVistas> vistas = viewRepository.GetEventosVistas(App.DPreferencias.Planta, evento.Id);
                EventoVistas EventoVista = new EventoVistas()
                {
                    IsVisibleTitulo = true,
                    Bueno = vistas.Count(i => i.Vista == 1),
                    Regular = vistas.Count(i => i.Vista == 2),
                    Malo = vistas.Count(i => i.Vista == 3),
                    Total = vistas.Count()
                };
                EventosLike eventosLike = new EventosLike(vistas, EventoVista);
                await Application.Current.MainPage.Navigation.PushModalAsync(eventosLike);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Opens the in-page detail for a cell. A negative DiasPublicado stands for an event this
        /// user has not opened yet, so SetImage(0) first stores a view with code 0 and sets
        /// DiasPublicado to 0. Then the image range 2 to 13 is loaded for the preview.
        /// </summary>
        private async void Tap(object celda)
        {
            try
            {
                if (celda == null)
                    return;
                EventoSelected = (EventoClick)celda;
                if (EventoSelected == null)
                    return;
                IsBusy = true;
                await Task.Delay(600);
                if (EventoSelected.DiasPublicado < 0)
                    SetImage(0);

                EventosImgBinRepository binRepository = new EventosImgBinRepository();
                List<EventoImgBin> imagenes = binRepository.GetEventosImgBinRango(EventoSelected.Planta, EventoSelected.Id, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), true, 2, 13);
                EventosImg = new ObservableCollection<EventoImgBin>(imagenes);
                IsVisibleDetalle = true;
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// A null image opens the event's full detail. Otherwise EventosImagen opens at that image,
        /// with Actualizar2 as the refresh callback. Both paths wait 600 ms and need exactly one
        /// page on the modal stack.
        /// </summary>
        private async void OpenId(EventoImgBin imagen)
        {
            try
            {
                if (imagen == null)
                {
                    if (EventoSelected == null)
                        return;
                    IsBusy = true;
                    await Task.Delay(600);

                    if (Application.Current.MainPage.Navigation.ModalStack.Count == 1)
                        await OpenEventosDetail(EventoSelected);
                }
                else
                {
                    IsBusy = true;
                    await Task.Delay(600);
                    if (Application.Current.MainPage.Navigation.ModalStack.Count == 1)
                    {
                        EventosImagen eventosImagen = new EventosImagen(imagen.EventoId, imagen.Id, EventoSelected.Fotos, EventoSelected.Titulo, Actualizar2);
                        await Application.Current.MainPage.Navigation.PushModalAsync(eventosImagen);
                    }
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Records the opening and picks the gallery page size, then opens the platform's viewer.
        /// </summary>
        private async Task OpenEventosDetail(EventoClick evento)
        {
            try
            {
                Conexion.RevisarConexion();
                GC.Collect();
                // Only an event not yet opened (negative DiasPublicado) gets a view row with code
                // 0. DiasPublicado is not changed here.
                if (evento.DiasPublicado < 0)
                {
                    EventosViewRepository viewRepository = new EventosViewRepository();
                    viewRepository.Agregar(new EventoView() { Id = evento.Id, NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), Planta = App.DPreferencias.Planta, View = 0 });
                }
                EventosImgViewRepository repository = new EventosImgViewRepository();
                repository.Agregar(evento.Planta, evento.Id, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString());

                ParametrosRepository parametrosRepository = new ParametrosRepository();
                Parametro imagenes = parametrosRepository.GetParametro(App.DPreferencias.Planta, "EVENTOS", "IMAGENES");
                int paginaImagenes = 20;
                if (imagenes != null && imagenes.Codigo != null)
                {
                    // The page size is Parametro3 truncated to an integer. Values of 1 or less
                    // fall back to 20, so 1 gives 20, 30 gives 30 and 12.7 gives 12.
                    paginaImagenes = (int)imagenes.Parametro3;
                    if (paginaImagenes <= 1)
                        paginaImagenes = 20;
                }
                EventosImgBinRepository binRepository = new EventosImgBinRepository();
                List<EventoImgBin> imagenesPagina = binRepository.GetEventosImgBinRango(evento.Planta, evento.Id, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), false, 1, paginaImagenes);
                int totalImagenes = binRepository.GetEventosImgBinNumero(evento.Planta, evento.Id);
                // The gallery's rating popup shows Regular and Malo by the plant's CONFIG, as read above.
                evento.NoVisRegular = NoVisRegular;
                evento.NoVisMalo = NoVisMalo;
                // Android gets the paged gallery page. Other platforms go straight to
                // EventosImagen at the first image of the page, using EventoSelected's photos and
                // title.
                if (Device.RuntimePlatform == "Android")
                {
                    EventosDetail eventosDetail = new EventosDetail(evento, imagenesPagina, totalImagenes, paginaImagenes);
                    await Application.Current.MainPage.Navigation.PushModalAsync(eventosDetail);
                }
                else
                {
                    EventoImgBin imagen = imagenesPagina.FirstOrDefault();
                    EventosImagen eventosImagen = new EventosImagen(imagen.EventoId, imagen.Id, EventoSelected.Fotos, EventoSelected.Titulo, Actualizar2);
                    await Application.Current.MainPage.Navigation.PushModalAsync(eventosImagen);
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// The three Pop commands pass rating codes 1 (Bueno), 2 (Regular) and 3 (Malo) to
        /// SetImage.
        /// </summary>
        private void PopBueno()
        {
            try
            {
                SetImage(1);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        private void PopRegular()
        {
            try
            {
                SetImage(2);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        private void PopMalo()
        {
            try
            {
                SetImage(3);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Stores the user's rating for the selected event. The code is kept in DiasPublicado as
        /// the local rating state, chosen icon and text are set, a view row is written, the popup
        /// is closed and counters are refreshed. Code 0 or any unlisted code shows "Like.png" and
        /// "Opinion".
        /// </summary>
        private async void SetImage(int view)
        {
            try
            {
                if (EventoSelected == null)
                    return;
                EventoSelected.DiasPublicado = view;
                switch (view)
                {
                    case 1:
                        EventoSelected.ImgLike = "PopBueno.png";
                        EventoSelected.TextoLike = "Bueno";
                        break;
                    case 2:
                        EventoSelected.ImgLike = "PopRegular.png";
                        EventoSelected.TextoLike = "Regular";
                        break;
                    case 3:
                        EventoSelected.ImgLike = "PopMalo.png";
                        EventoSelected.TextoLike = "Malo";
                        break;
                    default:
                        EventoSelected.ImgLike = "Like.png";
                        EventoSelected.TextoLike = "Opinion";
                        break;
                }
                EventosViewRepository repository = new EventosViewRepository();
                repository.Agregar(new EventoView() { Id = EventoSelected.Id, NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), Planta = App.DPreferencias.Planta, View = view });
                EventoSelected.IsOpen = false;
                Actualizar2();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // A message that contains the event foreign key text anywhere after its first
                // character is taken to mean the event has been removed.
                if (ex.Message.IndexOf(@"INSERT statement conflicted with the FOREIGN KEY constraint ""fk_eventosview_eventos"".") > 0)
                {
                    // With a null accept button only "OK" is shown, and DisplayAlert then returns
                    // false, so Regresar runs after the user dismisses the alert.
                    bool Si = await Application.Current.MainPage.DisplayAlert("Alerta de Evento", "El evento seleccionado ya no esta disponible", null, "OK");
                    if (!Si)
                        Regresar();
                }
                else
                    ex.GetError();
            }
        }

        /// <summary>
        /// When UsaHoraServer is set, an action sheet lists "Bueno" always and "Regular" or "Malo"
        /// by their flags. "Me gusta", the sheet's destruction button, resets to code 0, and
        /// "Cancelar" matches no branch. Otherwise the rating popup is toggled open or closed.
        /// </summary>
        private async void LongPress()
        {
            try
            {
                if (EventoSelected == null)
                    return;
                if (App.DPreferencias.UsaHoraServer)
                {
                    List<string> lista = new string[] { "Bueno" }.ToList();
                    if (NoVisRegular)
                        lista.Add("Regular");
                    if (NoVisMalo)
                        lista.Add("Malo");
                    string codigo = await Application.Current.MainPage.DisplayActionSheet(EventoSelected.Titulo, "Cancelar", "Me gusta", lista.ToArray());
                    if (codigo == "Me gusta")
                        SetImage(0);
                    if (codigo == "Bueno")
                        PopBueno();
                    if (codigo == "Regular")
                        PopRegular();
                    if (codigo == "Malo")
                        PopMalo();

                }
                else
                {
                    EventoSelected.IsOpen = !EventoSelected.IsOpen;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Toggles the rating: a stored rating from 1 to 3 is reset to 0, and 0 or a negative value
        /// becomes Bueno (1).
        /// </summary>
        private void SimplePress()
        {
            try
            {
                if (EventoSelected == null)
                    return;
                if (EventoSelected.DiasPublicado > 0)
                    SetImage(0);
                else
                    SetImage(1);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }

        /// <summary>
        /// Two-level back: while the detail is shown it only clears the selection and hides the
        /// detail. Otherwise it asks MenuAnteriorVM, if that is the main page's binding context, to
        /// recount unread messages, and pops the top modal page without awaiting it.
        /// </summary>
        public void Regresar()
        {
            try
            {
                if (IsVisibleDetalle)
                {
                    EventoSelected = null;
                    IsVisibleDetalle = false;
                }
                else
                {
                    MenuAnteriorVM menuVM = Application.Current.MainPage.BindingContext as MenuAnteriorVM;
                    menuVM?.ActualizarMensajesSinLeer();
                    Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                ex.GetError();
            }
        }
    }
}
