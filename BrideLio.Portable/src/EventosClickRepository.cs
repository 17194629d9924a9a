/*
 * Queries a remote service for click events, their resized images and the number of events still
 * unanswered. It follows the same request cycle as the survey repository. A dictionary headed by
 * App.Empresa is serialized with Json.NET, posted synchronously through the shared HttpClient, and
 * then either unpacked or turned into an exception. The event list and the image pass through
 * Conexion.GetDatosZona, while the count is read from a Data envelope checked here.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class EventosClickRepository
    {
        /// <summary>
        /// Built once in the constructor after Conexion.RevisarConexion and shared by all three
        /// requests.
        /// </summary>
        readonly HttpClient client = null;

        public EventosClickRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// Unlike GetEncuestas, numEmpleado comes before fecha in the parameter order, so
        /// positional callers must follow this signature.
        /// </summary>
        public List<EventoClick> GetEventosClick(string plantaClave, string categoria, string area, string depto, string puesto, string numEmpleado, DateTime fecha)
        {
            var uri = new Uri(Conexion.ObtenerEventoClick);

            // These are the same filter keys as the survey list, with numEmpleado placed before
            // fecha.
            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "numEmpleado", numEmpleado },
                { "fecha", fecha }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            // The call blocks on .Result until the service answers, and task failures surface
            // wrapped in an AggregateException.
            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                // No per-item flags are derived here; the list comes back exactly as GetDatosZona
                // produces it.
                var datos = Conexion.GetDatosZona<List<EventoClick>>(response);
                return datos;
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }
        
        /// <summary>
        /// Same request shape as the survey image call but sent to the click-event endpoint
        /// ObtenerImagenesForSizeEventoClick.
        /// </summary>
        public Imagen GetImagensForSize(Imagen imagen)
        {
            var uri = new Uri(Conexion.ObtenerImagenesForSizeEventoClick);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "imagen", imagen },
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var datos = Conexion.GetDatosZona<Imagen>(response);
                return datos;
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }

        /// <summary>
        /// numEmpleado is a string here, so it is sent as a JSON string, unlike the double in the
        /// survey SinContestar.
        /// </summary>
        public int SinContestar(string plantaClave, string categoria, string area, string depto, string puesto, string numEmpleado, DateTime fecha)
        {
            var uri = new Uri(Conexion.SinContestarEventoClick);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "numEmpleado", numEmpleado },
                { "fecha", fecha }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var resultado = response.Content.ReadAsStringAsync().Result;
                var datos = JsonConvert.DeserializeObject<Data>(resultado);
                if (datos.Response)
                {
                    // A missing DataObj on a successful response is reported as zero; otherwise
                    // its text must parse as an int.
                    if (datos.DataObj != null)
                        return JsonConvert.DeserializeObject<int>(datos.DataObj.ToString());
                    else
                        return 0;
                }
                else
                {
                    // Response false means the service rejected the request even though HTTP
                    // succeeded, so its Error text is raised.
                    throw new Exception(datos.Error);
                }
            }

            // Reached only for a non-success HTTP status, and the message carries the status line
            // of the response.
            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }
    }
}
