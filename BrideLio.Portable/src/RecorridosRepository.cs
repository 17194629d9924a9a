/*
 * Saves one Recorridos object by nesting it whole under the "recorrido" key beside App.Empresa and
 * posting the result as JSON to Conexion.AgregarRecorridos. The call blocks until the server
 * answers.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BrideLio.Portable
{
    public class RecorridosRepository
    {
        readonly HttpClient client;

        public RecorridosRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public void Agregar(Recorridos recorrido)
        {
            Uri uri = new Uri(Conexion.AgregarRecorridos);

            // Json.NET serializes recorrido as a nested object of its public members, so renaming
            // a property changes the field name the server receives.
            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa   },
                { "recorrido", recorrido },
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                var contenido = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(contenido);

                // Success needs both a 2xx status and Data.Response true; a refusal throws with
                // the server's Data.Error text.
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
