/*
 * Drives a transport-tracking screen: it loads the employee's assigned shift and route, fills
 * pickers when no route is assigned, sizes text from the screen dimensions, and optionally centres
 * a map and plots the trucks. GPS use is limited to schedule windows: RevSalir(true) loads today's
 * windows and the enabled flag, then starts a one-second timer that calls RevSalir(false) until
 * the current time leaves every window. When that happens, or GPS is disabled, the flag salir is
 * set, the timer stops, an alert shows and Regresar closes the screen. Regresar also sets salir,
 * and every path checks it so the screen closes only once.
 */
using BrideLio.Portable.ServiciosGoogle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BrideLio.Portable.ViewModel
{
    public class GpsVM : NotifyPropertyChangedBase
    {
        #region Variables

        public GoogleMatrix ParametrosMatrix { get; set; }
        public Model.GoogleMatrixM ParamMatrixCliente { get; set; }
        public Model.GoogleMatrixM ParamMatrixConductor { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance; IniciarRevisionHorario disposes any previous
        /// timer before creating a new one.
        /// </summary>
        static System.Timers.Timer timer;
        private readonly IGoogleMapsApiService _googleMapsApi;
        /// <summary>
        /// Builds a fresh stream from the stored image bytes each time the property is read.
        /// </summary>
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.Regresar));
        public Command RegresarCommand { get; set; }
        public Command CancelarModCommand { get; set; }
        public Command SeleccionarModCommand { get; set; }

        private readonly MapWithIconControl mapa;

        /// <summary>
        /// These three are passed as callbacks to the map service, which reports distance and truck
        /// text and switches to follow mode through them.
        /// </summary>
        public void Actualizar(string texto) => Distancia = texto;
        public void ActualizarCamionID(string texto) => CamionID = texto;
        public void Iniciar() => Seguir = true;

        private double latitudPosActual = 0;
        private double longitudPosActual = 0;
        private Thickness margenTitulo;
        private double fSize33, sizeTitle, size19, size18;
        /// <summary>
        /// Falls back to the bundled avatar image when no avatar name is stored.
        /// </summary>
        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged(); } }
        public Thickness MargenTitulo { get { return margenTitulo; } set { margenTitulo = value; OnPropertyChanged(); } }
        public double FSize33 { get { return fSize33; } set { fSize33 = value; OnPropertyChanged(); } }
        public double SizeTitle { get => sizeTitle; set { sizeTitle = value; OnPropertyChanged(); } }
        public double Size19 { get => size19; set { size19 = value; OnPropertyChanged(); } }
        public double Size18 { get => size18; set { size18 = value; OnPropertyChanged(); } }
        
        private string titulo = "Transporte";
        public string Titulo { get { return titulo; } set { titulo = value; OnPropertyChanged(); } }

        private string distancia;
        public string Distancia { get { return distancia; } set { distancia = value; OnPropertyChanged(); } }

        private string camionID;
        public string CamionID { get { return camionID; } set { camionID = value; OnPropertyChanged(); } }

        private bool seguir;
        /// <summary>
        /// Only a true value sends the mode to the map service; setting false just notifies the
        /// binding.
        /// </summary>
        public bool Seguir { get { return seguir; } set { seguir = value;  if (value) _googleMapsApi?.SetTipo("Seguir"); OnPropertyChanged(); } }
        private bool ruta = true;
        public bool Ruta { get { return ruta; } set { ruta = value; if (value) _googleMapsApi?.SetTipo("Ruta"); OnPropertyChanged(); }}

        private bool otro;
        public bool Otro { get { return otro; } set { otro = value;  if (value) _googleMapsApi?.SetTipo("Otro"); OnPropertyChanged(); } }

        private bool isVisibleGoogleMaps;
        public bool IsVisibleGoogleMaps { get { return isVisibleGoogleMaps; } set { isVisibleGoogleMaps = value; OnPropertyChanged(); } }
        private int rowMaps;
        public int RowMaps { get { return rowMaps; } set { rowMaps = value; OnPropertyChanged(); } }
        private int rowSpanMaps;
        public int RowSpanMaps { get { return rowSpanMaps; } set { rowSpanMaps = value; OnPropertyChanged(); } }

        private bool isVisibleModificar;
        public bool IsVisibleModificar { get => isVisibleModificar ; set { isVisibleModificar = value; OnPropertyChanged(); } }

        private ObservableCollection<Turno> turnos;
        public ObservableCollection<Turno> Turnos { get => turnos; set { turnos = value; OnPropertyChanged(); } }

        private Turno selectedTurno;
        /// <summary>
        /// Changing the shift reloads the route list only while the modify panel is shown;
        /// otherwise the current route selection is left as is.
        /// </summary>
        public Turno SelectedTurno
        {
            get => selectedTurno;
            set
            {
                selectedTurno = value;
                if (selectedTurno != null)
                {
                    if (IsVisibleModificar)
                    {
                        RutasRepository rutasRepository = new RutasRepository();
                        List<Ruta> rtas = rutasRepository.Obtener(App.DPreferencias.Planta, selectedTurno.Tn_id);
                        foreach (Ruta r in rtas) r.Rt_desc2 = "R" + r?.Rt_id + " - " + r?.Rt_desc;
                        // Ids are sorted as numbers so "2" comes before "10"; ToList forces the
                        // sort inside the try, so any id that is not numeric makes
                        // Convert.ToDecimal throw and the list is sorted as text instead, giving
                        // "10" before "2".
                        try
                        {
                            rtas = rtas.OrderBy(i => Convert.ToDecimal(i.Rt_id)).ToList();
                        }
                        catch
                        {
                            rtas = rtas.OrderBy(i => i.Rt_id).ToList();
                        }
                        Rutas = new ObservableCollection<Ruta>(rtas);
                    }
                }
                OnPropertyChanged();
            }
        }

        private ObservableCollection<Ruta> rutas;
        public ObservableCollection<Ruta> Rutas { get => rutas; set { rutas = value; OnPropertyChanged(); } }

        private Ruta selectedRuta;
        public Ruta SelectedRuta { get => selectedRuta; set { selectedRuta = value; OnPropertyChanged(); } }

        private bool isEnableTurno;
        public bool IsEnableTurno { get => isEnableTurno; set { isEnableTurno = value; OnPropertyChanged(); } }

        private string sourceLink;
        public string SourceLink { get => sourceLink; set { sourceLink = value; OnPropertyChanged(); } }

        private bool IsRestricciones;

        /// <summary>
        /// Today's schedule windows, filled by GetHorariosDisponibles and read by RevSalir and
        /// SetIdCamion.
        /// </summary>
        List<HorariosGPS> HorariosGPSDisp = new List<HorariosGPS>();
        /// <summary>
        /// Set once the screen is leaving; the timer handler and RevSalir check it so they do
        /// nothing afterwards.
        /// </summary>
        bool salir = false;

        #endregion Variables

        /// <summary>
        /// The order matters: the shift list is set before SelectedTurno so its setter can load
        /// routes, and the schedule check runs last, after the assigned route is known.
        /// </summary>
        public GpsVM(MapWithIconControl mapareferencia, WebView webView, bool restricciones)
        {
            this.IsRestricciones = restricciones;
            App.DPreferencias.UOpcion = "GpsVM";
            Constants.GuardarPreferencias();

            webView.Navigating += WebView_Navigating;

            EmpleadosRepository empleadosRepository = new EmpleadosRepository();
            Empleado emp = empleadosRepository.GetEmpleado(App.DPreferencias.NumeroEmpleado);

            // The employee's stored shift and route replace the cached ones, so IsVisibleModificar
            // and the shift list below follow the database.
            App.DPreferencias.Ruta = emp.Ruta;
            App.DPreferencias.Turno = emp.Turno;

            // The row values place the map beside or over the web content; the map service is only
            // created in the first branch, so every map call depends on it.
            if (IsVisibleGoogleMaps)
            {
                _googleMapsApi = new GoogleMapsApiService(Actualizar, ActualizarCamionID, Iniciar);
                RowSpanMaps = 1;
                RowMaps = 2;
            }
            else
            {
                RowSpanMaps = 2;
                RowMaps = 1;
            }

            // With no assigned route the user must pick one, so the modify panel opens and the
            // schedule check waits for SeleccionarMod.
            IsVisibleModificar = string.IsNullOrEmpty(App.DPreferencias.Ruta);
            TurnosRepository turnosRepository = new TurnosRepository();
            List<Turno> tur = new List<Turno>();
            // An assigned shift is the only choice and its picker is locked; otherwise every shift
            // of the plant is offered.
            if (!string.IsNullOrWhiteSpace(App.DPreferencias.Turno)) 
            {
                Turno t = turnosRepository.Obtener(App.DPreferencias.Planta, App.DPreferencias.Turno);
                tur.Add(t);
                IsEnableTurno = false;
            }
            else
            {
                tur = turnosRepository.Obtener(App.DPreferencias.Planta);
                IsEnableTurno = true;
            }
            
            Turnos = new ObservableCollection<Turno>(tur);
            SelectedTurno = Turnos.FirstOrDefault();
            if (!IsVisibleModificar)
            {
                RutasRepository rutasRepository = new RutasRepository();
                SelectedRuta = rutasRepository.Obtener(App.DPreferencias.Planta, App.DPreferencias.Ruta, App.DPreferencias.Turno);
                // HorariosGPSDisp is still empty here, so the text has no schedule lines until
                // RevSalir(true) calls this again after loading schedules.
                SetIdCamion();
            }

            ParametrosRepository parametrosRepository = new ParametrosRepository();
            Parametro param = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Menu", "Transporte");
            if (param != null && param.Codigo != null) Titulo = param.Descripcion;

            RegresarCommand = new Command(Regresar);
            CancelarModCommand = new Command(CancelarMod);
            SeleccionarModCommand = new Command(SeleccionarMod);

            // Scale is screen area relative to 360 x 800 = 288000, clamped to 0.75-1.6; a 720 x
            // 1280 screen gives 921600 / 288000 = 3.2, clamped to 1.6.
            double escala = (App.ScreenHeight * App.ScreenWidth) / 288000;
            double escalaAncho = (App.ScreenWidth / 360);
            if (escala < 0.75) escala = 0.75;
            if (escala > 1.6) escala = 1.6;
            if (escalaAncho < 0.75) escalaAncho = 0.75;
            if (escalaAncho > 1.6) escalaAncho = 1.6;
            // Example: width 411 gives 411 / 360 = 1.1417, times 42 = 47.95, rounded to 48, so the
            // title is shifted 48 left with 48 of right margin.
            int mar = Convert.ToInt32(escalaAncho * 42);

            // The default title gets the larger size; a configured title is assumed longer and
            // uses the smaller one.
            FSize33 = Titulo == "Transporte" ? escala * 29 : escala * 20;
            MargenTitulo = new Thickness(mar * -1, 0, mar, 0);
            SizeTitle = escala * 24;
            Size19 = escala * 19;
            Size18 = escala * 18;

            if (IsVisibleGoogleMaps)
            {
                mapa = mapareferencia;
                LocalizacionActual();
                CargarRutasDisponibles();
            }
            if (!IsVisibleModificar) RevSalir(true);
        }

        /// <summary>
        /// Cancels navigation to one fixed address so the web view stays on its content.
        /// </summary>
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url == "http://leafletjs.com/")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Chooses which day's schedule applies now, so a window that started yesterday and runs
        /// past midnight still counts.
        /// </summary>
        void GetHorariosDisponibles()
        {
            DiasSemana diaSem = (DiasSemana)App.Now.DayOfWeek;
            HorariosGPSRepository horariosRepository = new HorariosGPSRepository();
            List<HorariosGPS> hrs = horariosRepository.ObtenerHorariosGPSDisponble(App.DPreferencias.Planta, App.DPreferencias.Turno);

            // Candidates are today's windows plus any whose end is before its start, for example
            // 22:00-06:00, whatever their day.
            List<HorariosGPS> candidatos = hrs.Where(i => i.Hr_dia == diaSem || i.Hr_fin < i.Hr_ini).ToList();
            try
            {
                foreach (HorariosGPS hor in candidatos)
                {
                    // The first eight characters of Hr_planta are read as year, month and day, and
                    // each window's times are moved onto that date.
                    string anio = hor.Hr_planta.Substring(0, 4);
                    string mes = hor.Hr_planta.Substring(4, 2);
                    string dia = hor.Hr_planta.Substring(6, 2);
                    hor.Hr_ini = new DateTime(int.Parse(anio), int.Parse(mes), int.Parse(dia), hor.Hr_ini.Hour, hor.Hr_ini.Minute, 0);
                    hor.Hr_fin = new DateTime(int.Parse(anio), int.Parse(mes), int.Parse(dia), hor.Hr_fin.Hour, hor.Hr_fin.Minute, 0);
                    // An overnight window ends the next day: 22:00-06:00 becomes 22:00 on the date
                    // to 06:00 on the following day.
                    if (hor.Hr_ini > hor.Hr_fin) hor.Hr_fin = hor.Hr_fin.AddDays(1);
                }
                // If no window contains the current time, hora is null and reading its day throws;
                // the empty catch then keeps today's day, as it does for parse errors.
                HorariosGPS hora = candidatos.FirstOrDefault(i => App.Now >= i.Hr_ini && App.Now <= i.Hr_fin);
                diaSem = hora.Hr_dia;
            }
            catch
            {
            }
            // The result is every window of the chosen day, taken from the full list, not just the
            // candidates.
            HorariosGPSDisp = hrs.Where(i => i.Hr_dia == diaSem).ToList();
        }

        void IniciarRevisionHorario()
        {
            timer?.Dispose();
            // Fires every second on a worker thread until disabled or disposed.
            timer = new Timer(1000) { Enabled = true };
            timer.Elapsed += Timer_Elapsed;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (salir) return;
                // RevSalir may show an alert and navigate, so it is marshalled to the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    RevSalir(false);
                });
            }
            catch (Exception)
            {
            }
        }

        #region Métodos

        /// <summary>
        /// Uses the last known position when available; only when there is none does it wait up to
        /// 30 s for a fresh high-accuracy fix. On failure the map keeps its region.
        /// </summary>
        public async void LocalizacionActual()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.High,
                        Timeout = TimeSpan.FromSeconds(30)
                    });
                }

                if (location != null)
                {
                    // Kept in fields because CargarRutasDisponibles uses them as the destination
                    // for distance queries.
                    latitudPosActual = location.Latitude;
                    longitudPosActual = location.Longitude;
                    Position posicion = new Position(latitudPosActual, longitudPosActual);

                    mapa.MoveToRegion(MapSpan.FromCenterAndRadius(posicion, Distance.FromMeters(1500)));
                }
            }
            catch (Exception fex)
            {
                Console.WriteLine(fex.ToString());
            }
        }

        public async void CargarRutasDisponibles()
        {
            // Este metodo solo sirve cuando se quiere cargar, las rutas, para elegir uno a darle seguimiento en las coordenadas.

            string destino = string.Format("{0}, {1}", latitudPosActual, longitudPosActual);

            CoordenadasRepository coordenadasRepository = new CoordenadasRepository();
            List<Coordenadas> listDeCoordenadas = coordenadasRepository.Obtener(App.DPreferencias.Planta);
            if (listDeCoordenadas.Any())
            {
                // With several trucks each is queried and plotted in turn; distanciaMax is a
                // running maximum, so each call receives the largest distance seen so far, not the
                // overall one.
                if (listDeCoordenadas.Count > 1)
                {
                    CamionID = "Seleccionar una ruta para darle seguimiento.";
                    int distanciaMax = 0;
                    foreach (var coordenada in listDeCoordenadas)
                    {
                        string origen = coordenada.LatitudOrigen + ", " + coordenada.LongitudOrigen;
                        var elemento = await ObtenerDistanciaTiempoRutasDisponibles(origen, destino);
                        string tiempo = "a " + elemento.Duration.Text + "...";
                        if (distanciaMax < elemento.Distance.Value) distanciaMax = elemento.Distance.Value;

                        // ParamMatrixCliente is overwritten on each pass and ends with the last
                        // truck's result.
                        ParamMatrixCliente = await _googleMapsApi.CargaRutasDisponibles($"Camion-{coordenada.IdCamion}", coordenada.LatitudOrigen + ", " + coordenada.LongitudOrigen, destino, "Seguir este camion.", tiempo + " aprox...", mapa, true, distanciaMax, true);
                    }
                }
                else
                {
                    int distanciaMax = 0;
                    string origen = listDeCoordenadas[0].LatitudOrigen + ", " + listDeCoordenadas[0].LongitudOrigen;
                    var elemento = await ObtenerDistanciaTiempoRutasDisponibles(origen, destino);
                    string tiempo = "a " + elemento.Duration.Text + "...";
                    if (distanciaMax < elemento.Distance.Value) distanciaMax = elemento.Distance.Value;
                    // Same call as above for one truck, with the sixth flag false instead of true.
                    ParamMatrixCliente = await _googleMapsApi.CargaRutasDisponibles($"Camion-{listDeCoordenadas[0].IdCamion}", listDeCoordenadas[0].LatitudOrigen + ", " + listDeCoordenadas[0].LongitudOrigen, destino, "Seguir este camion.", tiempo + " aprox...", mapa, false, distanciaMax, true);
                }
            }
        }

        async Task<GoogleMatrix.Element> ObtenerDistanciaTiempoRutasDisponibles(string origen, string destino)
        {
            ParametrosMatrix = await _googleMapsApi.Calculardistanciatiempo(origen, destino);
            // A single origin and destination are sent, so the answer is read from the first row's
            // first element.
            return ParametrosMatrix.Rows[0].Elements[0];
        }

        #endregion Métodos

        #region Eventos

        public void Regresar()
        {
            try
            {
                // The schedule check stops with the screen, so it cannot close another one later.
                salir = true;
                if (timer != null) timer.Enabled = false;
                timer?.Dispose();
                timer = null;
                // The pops are not awaited; with restrictions a second modal page is also removed,
                // returning past the screen that opened this one.
                Application.Current.MainPage.Navigation.PopModalAsync();
                if (IsRestricciones) Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }
        public void CancelarMod()
        {
            try
            {
                IsVisibleModificar = false;
                // With no assigned route there is nothing to show, so cancelling the picker leaves
                // the screen.
                if (string.IsNullOrWhiteSpace(App.DPreferencias.Ruta)) Regresar();
            }
            catch(Exception ex)
            {
                Constants.GetError(ex);
            }
        }
        public void SeleccionarMod()
        {
            try
            {
                EmpleadosRepository empleadosRepository = new EmpleadosRepository();
                // The chosen shift and route are saved for the employee and cached locally; a
                // missing selection is stored as null.
                empleadosRepository.ModificarRuta(new Empleado { Numero = Convert.ToDecimal(App.DPreferencias.NumeroEmpleado), Turno = SelectedTurno?.Tn_id, Ruta = SelectedRuta?.Rt_id });
                App.DPreferencias.Turno = SelectedTurno?.Tn_id;
                App.DPreferencias.Ruta = SelectedRuta?.Rt_id;
                Constants.GuardarPreferencias();
                IsVisibleModificar = false;
                // Runs the full schedule check for the new shift, which also fills the truck text
                // and starts the timer.
                RevSalir(true);
            }
            catch (Exception ex)
            {
                Constants.GetError(ex);
            }
        }
        /// <summary>
        /// With inicializar true it reloads windows and reads the enabled parameter; the timer
        /// calls it with false, so only the time window is rechecked against cached windows.
        /// </summary>
        public async void RevSalir(bool inicializar)
        {
            try
            {
                if (!salir)
                {
                    if (inicializar) GetHorariosDisponibles();
                    bool IsEnableOpcion = true;
                    string Mensaje = "GPS fuera de horario";
                    if (inicializar)
                    {
                        ParametrosRepository paramrepository = new ParametrosRepository();
                        Parametro paramEnabled = paramrepository.GetParametro(App.DPreferencias.Planta, "GPS", "Enabled");
                        if (paramEnabled != null && paramEnabled.Codigo != null)
                        {
                            // GPS is enabled only when the parameter value is "S"; its description
                            // becomes the message if the window check passes.
                            IsEnableOpcion = paramEnabled.Parametro1 == "S";
                            Mensaje = paramEnabled.Descripcion;
                        }
                    }
                    bool InHorario = false;
                    // Bounds are inclusive: with a window 06:00-08:00, 08:00:00 still counts as
                    // inside.
                    foreach (HorariosGPS horariosGPS in HorariosGPSDisp)
                    {
                        if (App.Now >= horariosGPS.Hr_ini && App.Now <= horariosGPS.Hr_fin)
                        {
                            InHorario = true;
                            break;
                        }
                    }
                    // Being outside the window overrides the parameter's message.
                    if (!InHorario)
                    {
                        Mensaje = "GPS fuera de horario.";
                    }
                    // salir and the stopped timer prevent further ticks from showing a second
                    // alert while this one is awaited.
                    if (!IsEnableOpcion || !InHorario)
                    {
                        salir = true;
                        SourceLink = "";
                        if (timer != null) timer.Enabled = false;
                        await Application.Current.MainPage.DisplayAlert("Alto", Mensaje, "ok");
                        Regresar();
                    }
                    else
                    {
                        // Setup runs only on the initial pass; timer ticks that find the time
                        // still in range do nothing.
                        if (inicializar)
                        {
                            SetIdCamion();
                            IniciarRevisionHorario();
                        }
                    }
                }
            }
            catch (Exception fex)
            {
                Constants.GetError(fex);
            }
        }
        /// <summary>
        /// Sets the web link from the selected route and builds the header text: shift description,
        /// one line per window in 12-hour time such as 06:00 AM-08:00 AM, then "R" plus route id
        /// and description.
        /// </summary>
        private void SetIdCamion()
        {
            this.SourceLink = SelectedRuta?.Rt_link;
            string textoHorario = "";
            foreach (HorariosGPS horariosGPS in HorariosGPSDisp)
            {
                if (!string.IsNullOrWhiteSpace(textoHorario)) textoHorario += System.Environment.NewLine;
                textoHorario += $"{horariosGPS.Hr_ini:hh:mm tt}-{horariosGPS.Hr_fin:hh:mm tt}";
            }
            CamionID = SelectedTurno?.Tn_desc + System.Environment.NewLine + textoHorario + System.Environment.NewLine + "R" + SelectedRuta?.Rt_id + " - " + SelectedRuta?.Rt_desc + " ";
        }

        #endregion Eventos
    }
}
