/*
 * Sends viewing records for eventos to a remote service and reads them back. Each public method
 * builds a JSON body from a dictionary that always includes App.Empresa, posts it on the shared
 * client with a blocking wait, and then either unpacks the reply or throws. A non-2xx status
 * becomes an Exception whose message is "Error de conexión: " followed by the response's text
 * form.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class EventosViewRepository
    {
        readonly HttpClient client;
        public EventosViewRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }
        /// <summary>
        /// Success needs both a 2xx status and Data.Response set to true. A false flag throws with
        /// Data.Error as the message. Nothing is returned in any case.
        /// </summary>
        public void Agregar(EventoView eventoView)
        {
            var geturi = new Uri(Conexion.AgregarEventoView);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "eventoView", eventoView }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(result);
                if (!data.Response) throw new Exception(data.Error);
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
        /// <summary>
        /// Only a 2xx body goes through Conexion.GetDatosZona, and the caller receives whatever
        /// list that helper yields.
        /// </summary>
        public List<EventoVistas> GetEventosVistas(string planta, int id)
        {
            var geturi = new Uri(Conexion.ObtenerEventosVistasEventoView);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "id", id }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var gr = Conexion.GetDatosZona<List<EventoVistas>>(response);
                return gr;
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
    }
}
