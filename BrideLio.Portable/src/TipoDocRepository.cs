/*
 * Lists the document types of a plant by posting App.Empresa and planta as JSON to
 * Conexion.ObtenerTipoDoc on the repository's own HttpClient. It waits on .Result, then returns or
 * throws according to the status check below.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BrideLio.Portable
{
    public class TipoDocRepository
    {
        readonly HttpClient client;

        public TipoDocRepository()
        {
            // Called on every construction, before the HttpClient that Obtener reuses is created.
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public List<TipoDoc> Obtener(string planta)
        {
            Uri uri = new Uri(Conexion.ObtenerTipoDoc);

            // Only empresa and planta are sent, so the list varies with the plant and with
            // App.Empresa at call time.
            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "planta", planta }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            // A non-2xx status throws with the response's status and headers
            // (HttpResponseMessage.ToString()), not its body. A success returns the list from
            // Conexion.GetDatosZona.
            if (response.IsSuccessStatusCode)
            {
                List<TipoDoc> tipos = Conexion.GetDatosZona<List<TipoDoc>>(response);

                return tipos;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
