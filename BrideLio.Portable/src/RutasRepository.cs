/*
 * Fetches routes through two Obtener overloads. The two-argument form asks
 * Conexion.ObtenerActivasRuta for the list for a plant and shift. The three-argument form adds a
 * route id and asks Conexion.ObtenerRuta for one Ruta. Both send App.Empresa in a JSON body, block
 * on .Result, and convert a 2xx reply through Conexion.GetDatosZona or throw.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class RutasRepository
    {
        readonly HttpClient client;

        public RutasRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        /// <summary>
        /// idTurno is a string here, so it is sent quoted, e.g. "2" rather than 2.
        /// </summary>
        public List<Ruta> Obtener(string planta, string idTurno)
        {
            Uri uri = new Uri(Conexion.ObtenerActivasRuta);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "idTurno", idTurno }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Ruta> rutas = Conexion.GetDatosZona<List<Ruta>>(response);

                return rutas;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        public Ruta Obtener(string planta, string id, string idTurno)
        {
            Uri uri = new Uri(Conexion.ObtenerRuta);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "id", id },
                { "idTurno", idTurno }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            // The reply is read as one Ruta object, not a list. A non-2xx status throws with the
            // response's description instead.
            if (response.IsSuccessStatusCode)
            {
                Ruta ruta = Conexion.GetDatosZona<Ruta>(response);

                return ruta;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
