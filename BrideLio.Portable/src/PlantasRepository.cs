/*
 * Fetches the plant list for the current company with one JSON post to Conexion.ObtenerPlantas
 * that carries only App.Empresa. The call blocks on .Result and turns a 2xx reply into a
 * List<Planta> through Conexion.GetDatosZona.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BrideLio.Portable
{
    public class PlantasRepository
    {
        readonly HttpClient client;

        public PlantasRepository()
        {
            // Each construction calls Conexion.RevisarConexion before creating the HttpClient that
            // GetPlantas reuses.
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public List<Planta> GetPlantas()
        {
            Uri uri = new Uri(Conexion.ObtenerPlantas);

            // empresa is the only filter, so the result depends solely on App.Empresa at call
            // time.
            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            // A non-2xx status throws with the response's status and headers
            // (HttpResponseMessage.ToString()), not its body. A success goes through
            // Conexion.GetDatosZona.
            if (response.IsSuccessStatusCode)
            {
                List<Planta> plantas = Conexion.GetDatosZona<List<Planta>>(response);

                return plantas;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
