/*
 * Reads MonitoreoTemperatura rows through Conexion.ObtenerReloj, filtered by the caller's text. It
 * returns the list Conexion.GetDatosZona builds from a 2xx reply, or throws otherwise.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BrideLio.Portable
{
    public class RelojRepositor
    {
        readonly HttpClient client;

        public RelojRepositor()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public List<MonitoreoTemperatura> Obtener(string filtro)
        {
            Uri uri = new Uri(Conexion.ObtenerReloj);

            // Both company fields are fixed literals rather than App.Empresa, so this query
            // ignores the company the app is set to. Only filtro comes from the caller.
            var parametros = new Dictionary<string, object>
            {
                { "empresa", "Jaldavan" },
                { "empresaReloj", "Reloj" },
                { "filtro", filtro },
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<MonitoreoTemperatura> relojes = Conexion.GetDatosZona<List<MonitoreoTemperatura>>(response);

                return relojes;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

    }
}
