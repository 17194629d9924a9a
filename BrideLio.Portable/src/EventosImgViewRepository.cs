/*
 * Records image views of events on a remote service and reads back view lists. Two Agregar
 * overloads post to different endpoints. One sends a whole EventoImgView object and the other
 * sends a planta, id and employee number. Both report success only by returning without an
 * exception. GetEventosVistas reads views through Conexion.GetDatosZona. Every request is a
 * Json.NET dictionary headed by App.Empresa, sent on the shared HttpClient while the caller
 * blocks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class EventosImgViewRepository
    {
        /// <summary>
        /// Created in the constructor right after Conexion.RevisarConexion and reused by every
        /// call.
        /// </summary>
        readonly HttpClient client;

        public EventosImgViewRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// Sends the full EventoImgView nested under "eventoImgView" to AgregarEventoImgView.
        /// </summary>
        public void Agregar(EventoImgView eventoImgView)
        {
            var uri = new Uri(Conexion.AgregarEventoImgView);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "eventoImgView", eventoImgView }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var resultado = response.Content.ReadAsStringAsync().Result;
                var datos = JsonConvert.DeserializeObject<Data>(resultado);
                // On success the envelope's content is ignored; only a false Response matters, and
                // it raises the service's Error text.
                if (!datos.Response)
                    throw new Exception(datos.Error);
            }
            else
            {
                // The connection error is thrown inside the else branch, which gives the same
                // result as the trailing throw in the other methods.
                var mensaje = $"Error de conexión: {response}";
                throw new Exception(mensaje);
            }
        }

        /// <summary>
        /// This overload posts to AgregarViewsEventoImgView and names the planta key "plantaCve",
        /// not "plantaClave".
        /// </summary>
        public void Agregar(string plantaCve, int id, string numEmpleado)
        {
            var uri = new Uri(Conexion.AgregarViewsEventoImgView);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaCve", plantaCve },
                { "id", id },
                { "numEmpleado", numEmpleado }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var resultado = response.Content.ReadAsStringAsync().Result;
                var datos = JsonConvert.DeserializeObject<Data>(resultado);
                // As in the other overload, nothing is returned and a false Response is the only
                // service-level failure signal.
                if (!datos.Response)
                    throw new Exception(datos.Error);
            }
            else
            {
                var mensaje = $"Error de conexión: {response}";
                throw new Exception(mensaje);
            }
        }

        /// <summary>
        /// Here the planta value is sent under the key "planta", together with eventoid and id.
        /// </summary>
        public List<EventoVistas> GetEventosVistas(string planta, int eventoid, int id)
        {
            var uri = new Uri(Conexion.ObtenerEventosVistasEventoImgView);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "eventoid", eventoid },
                { "id", id },
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                // The view list is unpacked by Conexion.GetDatosZona, like the list reads in the
                // other repositories.
                var datos = Conexion.GetDatosZona<List<EventoVistas>>(response);
                return datos;
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }
    }
}
