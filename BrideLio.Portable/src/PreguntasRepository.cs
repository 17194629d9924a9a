/*
 * Loads the questions of one survey for a plant by posting App.Empresa, plantaClave and idEncuesta
 * as JSON to Conexion.ObtenerPregunta. It blocks for the reply and returns the List<Pregunta> that
 * Conexion.GetDatosZona builds from a 2xx response, or throws on any other status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BrideLio.Portable
{
    public class PreguntasRepository
    {
        readonly HttpClient client;

        public PreguntasRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public List<Pregunta> GetPreguntas(string plantaClave, int idEncuesta)
        {
            Uri uri = new Uri(Conexion.ObtenerPregunta);

            // idEncuesta is an int, so it goes out as a JSON number, e.g. 7 rather than "7".
            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "idEncuesta", idEncuesta }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Pregunta> preguntas = Conexion.GetDatosZona<List<Pregunta>>(response);

                return preguntas;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
