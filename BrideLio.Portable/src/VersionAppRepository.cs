/*
 * Asks the service for the accepted range of app versions and for the server's time offset. Both
 * calls post a JSON body keyed by App.Empresa over the instance's HttpClient and block on the
 * result. Both throw an Exception with the response text on a non-success status. Now also records
 * the received offset in App.DPreferencias and saves the preferences before returning the adjusted
 * time.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class VersionAppRepository
    {
        private readonly HttpClient client;

        public VersionAppRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        public RangoVersiones GetVersion()
        {
            var url = new Uri(Conexion.VersionApp);

            var body = new System.Collections.Generic.Dictionary<string, object> { { "empresa", App.Empresa } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                var datos = Conexion.GetDatosZona<RangoVersiones>(response);
                return datos;
            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }

        public DateTime Now()
        { 
            var url = new Uri(Conexion.Now);

            // The plant is read from App.DPreferencias rather than passed in as a parameter.
            var body = new System.Collections.Generic.Dictionary<string, object> { { "empresa", App.Empresa }, { "planta", App.DPreferencias.Planta } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                var content = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(content);
                if (data.Response)
                {
                    if (data.DataObj != null)
                    {
                        // DataObj holds a number of minutes, parsed as a double from its JSON
                        // text. For example, -360 with UtcNow at 18:00 yields 12:00 of the same
                        // day.
                        var offSet = JsonConvert.DeserializeObject<double>(data.DataObj.ToString());

                        DateTime now = DateTime.UtcNow;

                        var dataTime = now.AddMinutes(offSet);

                        // The offset, a flag marking it as set, and a fresh UtcNow reading are
                        // stored, then persisted through Constants.GuardarPreferencias before the
                        // time is returned.
                        App.DPreferencias.OffSet = offSet;
                        App.DPreferencias.SetOffset = true;
                        App.DPreferencias.UCtOffset = DateTime.UtcNow;
                        Constants.GuardarPreferencias();

                        return dataTime;
                    }
                }
                else
                {
                    throw new Exception(data.Error);
                }

            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }

            // Reached only when Response is true but DataObj is null; the result is then
            // DateTime.MinValue and the preferences stay unchanged.
            return default(DateTime);
        }
    }
}
