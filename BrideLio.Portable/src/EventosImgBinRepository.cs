/*
 * Queries a remote service for an event's image records, as a full list or as a range. It also
 * gets how many records the event has, a resized image and a string for a given url. Every method
 * posts a Json.NET-serialized dictionary headed by App.Empresa through the HttpClient created
 * after Conexion.RevisarConexion, and it blocks on .Result for the reply. Lists and images are
 * unpacked by Conexion.GetDatosZona. The count and the url are read from a Data envelope, where a
 * false Response becomes an exception carrying its Error text. The count call and the ranged call
 * take the same plantaClave and eventoid.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class EventosImgBinRepository
    {
        /// <summary>
        /// Assigned only in the constructor and used by every request of this instance.
        /// </summary>
        readonly HttpClient client;

        public EventosImgBinRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// The images flag is passed to the service unchanged as a JSON boolean alongside the event
        /// and employee keys.
        /// </summary>
        public List<EventoImgBin> GetEventosImgBin(string plantaClave, int eventoid, string numEmpleado, bool images)
        {
            var uri = new Uri(Conexion.ObtenerEventosImgBin);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "eventoid", eventoid },
                { "numEmpleado", numEmpleado },
                { "images", images }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var datos = Conexion.GetDatosZona<List<EventoImgBin>>(response);
                return datos;
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }

        /// <summary>
        /// inicio and fin are sent as given, with no check here that they are ordered or
        /// non-negative, and the service decides how the bounds apply.
        /// </summary>
        public List<EventoImgBin> GetEventosImgBinRango(string plantaClave, int eventoid,
            string numEmpleado, bool images, int inicio, int fin)
        {
            var uri = new Uri(Conexion.ObtenerRangoEventosImgBin);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "eventoid", eventoid },
                { "numEmpleado", numEmpleado },
                { "images", images },
                { "inicio", inicio },
                { "fin", fin },
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                // Same unpacking as the full list, so a range yields the same EventoImgBin shape.
                var datos = Conexion.GetDatosZona<List<EventoImgBin>>(response);
                return datos;
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }

        /// <summary>
        /// Unlike the list calls, the count request sends no numEmpleado, only company, planta and
        /// event.
        /// </summary>
        public int GetEventosImgBinNumero(string plantaClave, int eventoid)
        {
            var uri = new Uri(Conexion.ObtenerNumeroEventosImgBin);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "eventoid", eventoid },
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
                    // No DataObj on success gives 0; otherwise its text must parse as an int or
                    // deserialization throws.
                    if (datos.DataObj != null)
                        return JsonConvert.DeserializeObject<int>(datos.DataObj.ToString());
                    else
                        return 0;
                }
                else
                {
                    throw new Exception(datos.Error);
                }
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }

        /// <summary>
        /// Besides the nested Imagen, size and maxFoto are sent; maxFoto is a long, so it is
        /// serialized as a JSON integer.
        /// </summary>
        public Imagen GetImagensForSize(Imagen imagen, int size, long maxFoto)
        {
            var uri = new Uri(Conexion.ObtenerImagenesForSizeEventosImgBin);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "imagen", imagen },
                { "size", size },
                { "maxFoto", maxFoto }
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
        /// Sends the url under the key "url" and returns the string the service places in DataObj.
        /// </summary>
        public string GetUrl(string url)
        {
            var uri = new Uri(Conexion.ObtenerUrlEventosImgBin);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "url", url }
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
                    // A success without DataObj returns null, so callers must handle a null string
                    // as well as exceptions.
                    if(datos.DataObj != null)
                        return datos.DataObj.ToString();
                    else
                        return null;
                }
                else
                {
                    // Raised when the envelope reports failure, using the service's Error text as
                    // the message.
                    throw new Exception(datos.Error);
                }
            }

            // Only non-success HTTP statuses reach here, and the response's status line is
            // embedded in the message.
            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }
    }
}
