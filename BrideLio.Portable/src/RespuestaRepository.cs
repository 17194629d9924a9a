/*
 * Reads and saves survey answers. GetRespuestas posts the plant, survey id, employee number and
 * date to Conexion.ObtenerRespuesta and returns the deserialized list. Agregar posts a whole list
 * of Respuesta in one request and only checks the Data acknowledgement. Both include App.Empresa,
 * block on .Result and throw a plain Exception on a non-2xx status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BrideLio.Portable
{
    public class RespuestaRepository
    {
        readonly HttpClient client;

        public RespuestaRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public List<Respuesta> GetRespuestas(string plantaClave, int idEncuesta, string numeroEmpleado, DateTime fecha)
        {
            Uri uri = new Uri(Conexion.ObtenerRespuesta);

            // fecha is a DateTime, so Json.NET writes it as an ISO 8601 string that includes the
            // time part. Any time of day held in the value is sent as well.
            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "idEncuesta", idEncuesta },
                { "numeroEmpleado", numeroEmpleado },
                { "fecha", fecha }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Respuesta> respuestas = Conexion.GetDatosZona<List<Respuesta>>(response);

                return respuestas;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        /// <summary>
        /// The list goes as one JSON array under "respuestas", so all answers travel in a single
        /// post. An empty list is still posted.
        /// </summary>
        public void Agregar(List<Respuesta> respuestas)
        {
            Uri uri = new Uri(Conexion.AgregarRespuesta);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "respuestas", respuestas }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                var contenido = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(contenido);

                // A 2xx reply whose Data.Response is false throws with the server's Data.Error
                // text, so a partial acceptance is not reported back.
                if (!data.Response)
                    throw new Exception(data.Error);
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
