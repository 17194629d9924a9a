/*
 * Calls the Google Maps Directions and Distance Matrix web APIs and draws the result on a
 * MapWithIconControl. CargaRutasDisponibles decodes the first route's overview polyline into a
 * line, adds an origin pin and a destination pin, and zooms according to the distance. To follow a
 * truck, a System.Timers.Timer calls Actualizar every 3 or 5 seconds. Actualizar reads truck
 * coordinates from CoordenadasRepository and reruns CargaRutasDisponibles on the main thread,
 * using the stored destination and map. Calls share state through instance fields (PdestinoGlobal,
 * MapaGlobal, CamionID, pinSelected, timer, IsSeguirRuta, Tipo), so CargaRutasDisponibles must run
 * once before a timer tick or an info-window tap can act.
 */
using Newtonsoft.Json;
using BrideLio.Portable.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BrideLio.Portable.ServiciosGoogle
{
    public class GoogleMapsApiService : IGoogleMapsApiService
    {
        /// <summary>
        /// Selects the zoom in CargaRutasDisponibles. "Seguir" uses a 100 m radius around the
        /// truck, "Ruta" uses the route distance, and any other value leaves the visible region
        /// unchanged.
        /// </summary>
        private string Tipo { get; set; } = "Ruta";
        private const string ApiBaseAddress = "https://maps.googleapis.com/maps/";
        /// <summary>
        /// Created on first read with all three callbacks null, so the ?.Invoke calls do nothing
        /// when work goes through this instance.
        /// </summary>
        private static GoogleMapsApiService _serviceClientInstance;
        /// <summary>
        /// Shared client used by Direcciones; Calculardistanciatiempo instead builds and disposes
        /// its own client on each call.
        /// </summary>
        private readonly HttpClient client;
        private string PdestinoGlobal { get; set; }
        private MapWithIconControl MapaGlobal { get; set; }
        private System.Timers.Timer timer;
        /// <summary>
        /// Set to true by Actualizar once tracking has run. After that, CargaRutasDisponibles with
        /// seleccionarRuta false no longer starts a 3-second timer.
        /// </summary>
        private bool IsSeguirRuta { get; set; }
        /// <summary>
        /// Pin picked from an info window; when it is set, Actualizar takes the truck id from its
        /// label instead of from CamionID.
        /// </summary>
        private Pin pinSelected;
        private string CamionID { get; set; }
        public Action<string> ActualizarDistancia { get; set; }
        public Action<string> ActualizarCamion { get; set; }
        public Action IniciarSeguimiento { get; set; }

        /// <summary>
        /// Any callback may be null, because every use goes through ?.Invoke. The client asks for
        /// JSON responses.
        /// </summary>
        public GoogleMapsApiService(Action<string> actualizar, Action<string> camionId, Action iniciar)
        {
            client = new HttpClient { BaseAddress = new Uri(ApiBaseAddress) };
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            ActualizarDistancia = actualizar;
            ActualizarCamion = camionId;
            IniciarSeguimiento = iniciar;
        }

        public static GoogleMapsApiService ServiceClientInstance
        {
            get
            {
                if (_serviceClientInstance == null)
                {
                    _serviceClientInstance = new GoogleMapsApiService(null, null, null);
                }
                return _serviceClientInstance;
            }
        }


        /// <summary>
        /// Returns a new client with the same base address and Accept header; the caller owns it
        /// and must dispose it.
        /// </summary>
        private HttpClient CreateClient()
        {
            var httpClient = new HttpClient { BaseAddress = new Uri(ApiBaseAddress) };
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }

        /// <summary>
        /// Lat and lon must not contain space(s). It must contain comma(,) separated values.
        /// </summary>
        /// <example>
        /// 21.1702,72.8311
        /// </example>
        public async Task<GoogleMatrix> Calculardistanciatiempo(string origen, string destino)
        {
            // Stays null when the request fails, when the body is blank, or when the body is the
            // literal "ERROR", so callers must check for null.
            GoogleMatrix matriz = null;


            using (var httpClient = CreateClient())
            {
                var response = await httpClient.GetAsync($"api/distancematrix/json?origins={origen}&destinations={destino}&key=YOUR_GOOGLE_MAPS_API_KEY").ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                    if (!string.IsNullOrWhiteSpace(json) && json != "ERROR")
                    {
                        // JSON parsing runs on a pool thread, and ConfigureAwait(false) means the
                        // continuation is not tied to the UI thread.
                        matriz = await Task.Run(() => JsonConvert.DeserializeObject<GoogleMatrix>(json)).ConfigureAwait(false);
                    }
                }

            }
            return matriz;
        }

        public async Task<List<Position>> Cargarrutas(string porigen, string pdestino)
        {
            // Goes through the static ServiceClientInstance, not this object. Direcciones falls
            // back to a new GoogleDirection, so only Routes is tested here.
            GoogleDirection googleDirection = await ServiceClientInstance.Direcciones(porigen, pdestino);
            if (googleDirection.Routes != null && googleDirection.Routes.Count > 0)
            {
                // Only the first route is used; its encoded overview polyline is decoded into map
                // positions.
                return PolylineHelper.Decode(googleDirection.Routes.First().OverviewPolyline.Points).ToList();
            }
            else
            {
                // After the alert the method returns null, which CargaRutasDisponibles handles by
                // drawing no line.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alerta", $"Sin rutas", "Ok");
            }
            return null;
        }


        public async Task<GoogleDirection> Direcciones(string porigen, string pdestino)
        {
            // Fallback result when the response is unsuccessful or blank, so callers get an object
            // rather than null.
            GoogleDirection direccion = new GoogleDirection();

            HttpResponseMessage response = await client.GetAsync($"api/directions/json?mode=driving&transit_routing_preference=less_driving&origin={porigen}&destination={pdestino}&key=YOUR_GOOGLE_MAPS_API_KEY").ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);


                if (!string.IsNullOrWhiteSpace(json))
                {
                    direccion = await Task.Run(() => JsonConvert.DeserializeObject<GoogleDirection>(json)).ConfigureAwait(false);
                }
            }

            return direccion;
        }

        public void SetTipo(string tipo)
        {
            Tipo = tipo;
        }
        public async Task<GoogleMatrixM> CargaRutasDisponibles(string idCamion, string porigen, string pdestino, string seguir, string tiempo, MapWithIconControl map, bool seleccionarRuta, int distanciavalor, bool poner)
        {
            // Both coordinates must look like "lat,lng". Without a comma, indexing [1] throws. A
            // value that fails TryParse becomes 0. A space after the comma, as Actualizar sends
            // ("19.4, -99.1"), still parses because leading white space is allowed.
            string[] origen = porigen.Split(',');
            double.TryParse(origen[0], out double LatitudeOrigen);
            double.TryParse(origen[1], out double LongitudeOrigen);
            string[] destino = pdestino.Split(',');
            double.TryParse(destino[0], out double LatitudeDestino);
            double.TryParse(destino[1], out double LongitudeDestino);

            GoogleMatrixM parametrosmatrix = new GoogleMatrixM();
            List<Position> pathcontent = null;

            // poner controls three steps: fetching the route, drawing the polyline, and computing
            // the distance.
            if (poner)
                pathcontent = await Cargarrutas(porigen, pdestino);


            // In follow mode the map is cleared so each refresh shows only the current line and
            // pins. In selection mode, pins from repeated calls accumulate.
            if (!seleccionarRuta)
            {
                map.MapElements.Clear();
                map.Pins.Clear();
            }
            PdestinoGlobal = pdestino;
            MapaGlobal = map;
            CamionID = idCamion;

            MapaGlobal.MapClicked += MapaGlobal_MapClicked;
            MapaGlobal.SizeChanged += MapaGlobal_SizeChanged;
            MapaGlobal.PropertyChanged += MapaGlobal_PropertyChanged;

            var polyline = new Polyline()
            {
                StrokeColor = Color.FromHex("#00b0ff"),
                StrokeWidth = 15
            };
            if (poner && pathcontent != null)
                foreach (var item in pathcontent)
                    polyline.Geopath.Add(item);

            // The truck pin's label is "id tiempo". Actualizar reads the id back as the text
            // before the first space, so "Camion-7 5 min" gives "Camion-7" and ids must not
            // contain spaces.
            var pinOrigen = new Pin
            {
                Label = idCamion + " " + tiempo,
                Type = PinType.Place,
                Position = new Position(LatitudeOrigen, LongitudeOrigen),
                Address = seguir
            };
            // In selection mode, tapping the info window offers to follow this truck. Otherwise a
            // 3-second refresh timer starts, but only until tracking has run once.
            if (seleccionarRuta)
                pinOrigen.InfoWindowClicked += PinOrigen_InfoWindowClicked;
            else
            {
                if (!IsSeguirRuta)
                {
                    // The new timer replaces whatever the timer field held before.
                    timer = new System.Timers.Timer(3000) { Enabled = true };
                    timer.Elapsed += Timer_Elapsed;
                }
            }
            var pinDestino = new Pin
            {
                Label = "Tu Ubicacion",
                Type = PinType.Generic,
                Position = new Position(LatitudeDestino, LongitudeDestino)
            };
            if (poner)
                map.MapElements.Add(polyline);
            map.Pins.Add(pinDestino);
            map.Pins.Add(pinOrigen);
            // A distanciavalor of -1 asks for the distance to be computed. The first row and
            // element of the Distance Matrix give the value in meters and the texts passed to the
            // callbacks. A null matrix returns before any zoom.
            if (distanciavalor == -1 && poner)
            {
                GoogleMatrix distancia = await Calculardistanciatiempo(porigen, pdestino);
                if (distancia == null)
                    return parametrosmatrix;
                distanciavalor = distancia.Rows[0].Elements[0].Distance.Value;
                ActualizarCamion?.Invoke($"Siguiendo {idCamion}");
                ActualizarDistancia?.Invoke($"a {distancia.Rows[0].Elements[0].Duration.Text} a {distancia.Rows[0].Elements[0].Distance.Text} de distancia");
            }
            // Zoom happens only for a positive distance. For example, with 2500 and Tipo "Ruta",
            // the map centres on the truck with a 2500 m radius; 0 or a negative value leaves the
            // view as it is.
            if (distanciavalor > 0)
            {
                if (Tipo == "Seguir")
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(pinOrigen.Position, Distance.FromMeters(100)));
                if (Tipo == "Ruta")
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(pinOrigen.Position, Distance.FromMeters(distanciavalor)));
            }

            // Every return path hands back the same empty GoogleMatrixM.
            return parametrosmatrix;
        }

        private void MapaGlobal_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void MapaGlobal_MapClicked(object sender, MapClickedEventArgs e)
        {
        }

        private void MapaGlobal_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only a "Si" answer starts following. That answer stores the pin, starts a 5-second timer
        /// and signals IniciarSeguimiento, then refreshes immediately instead of waiting for the
        /// first tick.
        /// </summary>
        private async void PinOrigen_InfoWindowClicked(object sender, PinClickedEventArgs e)
        {
            var pin = (Pin)sender;
            var rslt = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("¿Quieres seguir este camion.?", pin.Label, "Si", "No");
            if (rslt)
            {
                pinSelected = pin;

                timer = new System.Timers.Timer(5000) { Enabled = true };
                timer.Elapsed += Timer_Elapsed;
                IniciarSeguimiento?.Invoke();
                Actualizar();
            }
        }

        /// <summary>
        /// The timer is paused while Actualizar runs and resumed on both success and failure.
        /// Actualizar only queues the redraw to the main thread, so the pause covers the queueing,
        /// not the redraw itself.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                timer.Enabled = false;
                Actualizar();
                timer.Enabled = true;
            }
            catch (Exception)
            {
                timer.Enabled = true;

            }
        }

        private void Actualizar()
        {
            try
            {
                // The id comes from the selected pin's label, or from CamionID with the "Camion-"
                // prefix removed. A label without a space makes Substring throw, and the outer
                // catch handles that.
                string idCamion = string.Empty;
                if (pinSelected == null)
                    idCamion = CamionID.Replace("Camion-", string.Empty);
                else
                    idCamion = pinSelected.Label.Substring(0, pinSelected.Label.IndexOf(" "));
                // Map pins and elements must be changed on the UI thread; exceptions inside this
                // lambda are handled by its own try.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                    // Marks tracking as running, so later CargaRutasDisponibles calls in follow
                    // mode don't create further timers.
                    IsSeguirRuta = true;
                    CoordenadasRepository coordenadasRepository = new CoordenadasRepository();
                    // Loads every coordinate for the plant in App.DPreferencias.Planta and takes
                    // the first entry whose IdCamion matches. If nothing matches, nothing is
                    // redrawn.
                    List<Coordenadas> listDeCoordenadas = coordenadasRepository.Obtener(App.DPreferencias.Planta);
                    // Strips the prefix that a selected pin's label still carries, so both paths
                    // compare bare ids.
                    string camion = idCamion.Replace("Camion-", "");
                    Coordenadas camionCoor = listDeCoordenadas.FirstOrDefault(i => i.IdCamion == camion);
                    if (camionCoor != null)
                        await CargaRutasDisponibles($"Camion-{camion}", $"{camionCoor?.LatitudOrigen}, {camionCoor?.LongitudOrigen}", PdestinoGlobal, "Siguiendo", string.Empty, MapaGlobal, false, -1, true);
                    }
                    catch (Exception exInterna)
                    {
                        // Failures during the redraw are shown to the user as the full exception
                        // text.
                        await Application.Current.MainPage.DisplayAlert("Advertencia", exInterna.ToString(), "Cancelar");
                    }
                });
            }
            catch (Exception ex)
            {
                // This alert is not awaited, so Actualizar returns before it closes.
                Application.Current.MainPage.DisplayAlert("Advertencia", ex.ToString(), "Cancelar");
            }
        }
    }
}
