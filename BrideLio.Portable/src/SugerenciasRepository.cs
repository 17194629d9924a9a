/*
 * Manages suggestions for a plant. GetSugerencias reads them for an employee, Agregar and
 * Modificar send a whole Sugerencia, and Eliminar removes one by id. Each method posts a JSON
 * object starting with App.Empresa to its own Conexion endpoint and blocks on .Result. The read
 * returns what Conexion.GetDatosZona builds. The three writes return nothing; they require a 2xx
 * status and a Data body with Response true, and throw with Data.Error when the server refuses.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace BrideLio.Portable
{
    public class SugerenciasRepository
    {
        readonly HttpClient client;

        public SugerenciasRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        /// <summary>
        /// numeroEmpleado is a double, so Json.NET writes whole numbers with a decimal part: 1234
        /// goes out as 1234.0.
        /// </summary>
        public List<Sugerencia> GetSugerencias(string plantaClave, double numeroEmpleado)
        {
            Uri uri = new Uri(Conexion.ObtenerSugerencia);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "numeroEmpleado", numeroEmpleado }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Sugerencia> sugerencias = Conexion.GetDatosZona<List<Sugerencia>>(response);

                return sugerencias;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        /// <summary>
        /// The Sugerencia is nested under "sugerencia" as its public members. Modificar sends the
        /// same shape to a different endpoint.
        /// </summary>
        public void Agregar(Sugerencia sugerencia)
        {
            Uri uri = new Uri(Conexion.AgregarSugerencia);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "sugerencia", sugerencia }, 
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                // The body is read only after a 2xx status and must deserialize to Data. From here
                // on its Response flag, not the status, decides success.
                var contenido = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(contenido);

                if (!data.Response)
                    throw new Exception(data.Error);
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        /// <summary>
        /// Identifies the suggestion only by plantaClave and the int idSugerencia. A 2xx reply with
        /// Data.Response false still throws.
        /// </summary>
        public void Eliminar(string plantaClave, int idSugerencia)
        {
            Uri uri = new Uri(Conexion.EliminarSugerencia);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "idSugerencia", idSugerencia }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                var contenido = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(contenido);

                if (!data.Response)
                    throw new Exception(data.Error);
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        /// <summary>
        /// Posts the same body as Agregar to Conexion.ModificarSugerenciaSugerencia, so the fields
        /// inside the Sugerencia are all the server gets to identify the record.
        /// </summary>
        public void Modificar(Sugerencia sugerencia)
        {
            Uri uri = new Uri(Conexion.ModificarSugerenciaSugerencia);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "sugerencia", sugerencia },
               
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                var contenido = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(contenido);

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
