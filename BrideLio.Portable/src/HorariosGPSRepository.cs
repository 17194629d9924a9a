/*
 * Fetches the available GPS schedule list for a planta and turno from a remote service. The
 * constructor runs Conexion.RevisarConexion before it creates the HttpClient.
 * ObtenerHorariosGPSDisponble posts empresa, planta and turno as JSON and blocks on .Result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class HorariosGPSRepository
    {
        readonly HttpClient client;
        public HorariosGPSRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }
        public List<HorariosGPS> ObtenerHorariosGPSDisponble(string planta, string turno)
        {
            var geturi = new Uri(Conexion.HorariosGPSObtenerHorariosGPSDisponble);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "turno", turno }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var gr = Conexion.GetDatosZona<List<HorariosGPS>>(response);
                return gr;
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                // Any non-2xx status ends up here. The message embeds the HttpResponseMessage's
                // ToString output, which includes the status code.
                throw new Exception(r);
            }
        }
    }
}
