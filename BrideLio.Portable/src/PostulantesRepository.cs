/*
 * Writes applicant records to the backend: Agregar creates one and CambiarEstatus updates one,
 * each posting a JSON object built from the Postulante plus App.Empresa. Both block on .Result and
 * check for success in two stages. The HTTP status must be 2xx, and the body, read as Data, must
 * have Response set. Otherwise an Exception is thrown, carrying Data.Error in the second case, and
 * nothing is returned on success.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace BrideLio.Portable
{
    public class PostulantesRepository
    {
        readonly HttpClient client;

        public PostulantesRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public void Agregar(Postulante postulante)
        {
            Uri uri = new Uri(Conexion.AgregarPostulente);

            // Estatus is flattened to one letter: EstatusPostulante.Activo becomes "A" and every
            // other value becomes "C". fecha_apl goes out in Json.NET's default date format.
            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "pta", postulante.Planta },
                { "vac_id", postulante.VacanteId },
                { "ep_num", postulante.NumeroEmpleado },
                { "fecha_apl", postulante.FechaAplicacion },
                { "comentario", postulante.Comentario },
                { "estatus", postulante.Estatus == EstatusPostulante.Activo ? "A":"C" }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                var contenido = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(contenido);

                // A 2xx reply can still report failure, and the server's data.Error text becomes
                // the exception message.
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
        /// Sends the same keys as Agregar except fecha_apl, so the application date is not part of
        /// a status change.
        /// </summary>
        public void CambiarEstatus(Postulante postulante)
        {
            Uri uri = new Uri(Conexion.CambiarEstatusPostulente);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "pta", postulante.Planta },
                { "vac_id", postulante.VacanteId },
                { "ep_num", postulante.NumeroEmpleado },
                { "estatus", postulante.Estatus == EstatusPostulante.Activo ? "A":"C" },
                { "comentario", postulante.Comentario },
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
