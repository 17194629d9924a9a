using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class MenuConfigRepository
    {
        readonly HttpClient client;
        public MenuConfigRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// Returns the menu settings for one planta. A 2xx body is unpacked by
        /// Conexion.GetDatosZona, and any other status throws with "Error de conexión: " followed
        /// by response.ToString() as the message.
        /// </summary>
        public List<MenuConfig> Obtener(string planta)
        {
            var geturi = new Uri(Conexion.ObtenerMenuConfig);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var gr = Conexion.GetDatosZona<List<MenuConfig>>(response);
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
