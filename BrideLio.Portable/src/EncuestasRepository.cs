/*
 * Queries a remote service for surveys, approval dates, counts of unanswered surveys and resized
 * survey images by posting JSON bodies. Each method builds a parameter dictionary headed by
 * App.Empresa, serializes it with Json.NET and posts it. It blocks on .Result, then either unpacks
 * the payload or throws. List and image results are unpacked by Conexion.GetDatosZona, while the
 * approval and count results are read from a Data envelope whose Response, Error and DataObj
 * fields are checked here. The constructor runs Conexion.RevisarConexion before creating the
 * HttpClient that every method shares.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class EncuestasRepository
    {
        /// <summary>
        /// Created once per repository in the constructor and reused by every request this instance
        /// makes.
        /// </summary>
        readonly HttpClient client = null;

        public EncuestasRepository()
        {
            // Runs before the client exists, so the connection check happens before any request
            // can be sent.
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// Posts the filters to ObtenerEncuesta and returns the surveys with two display flags
        /// computed on the client.
        /// </summary>
        public List<Encuesta> GetEncuestas(string plantaClave, string categoria, string area, string depto, string puesto, DateTime fecha, string numEmpleado)
        {
            var uri = new Uri(Conexion.ObtenerEncuesta);

            // The keys are the JSON property names the endpoint receives; Json.NET writes fecha in
            // its default ISO 8601 date format.
            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "fecha", fecha },
                { "numEmpleado", numEmpleado }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            // .Result blocks the calling thread until the response arrives, and any failure of the
            // task surfaces as an AggregateException.
            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var datos = Conexion.GetDatosZona<List<Encuesta>>(response);

                datos.ForEach(i => {
                    // The comparison is ordinal and case-sensitive, so only an exact "S" marks the
                    // survey answered; "s" or null give false.
                    i.EsContestada = i.Categoria == "S";

                    // Both conditions are needed: with Aprobacion "S" and Categoria "S" the
                    // receipt shows, but with Aprobacion "S" and Categoria "N" it stays hidden.
                    i.IsVisibleComprobante = i.Aprobacion == "S" && i.EsContestada;
                });

                return datos;
            }

            // The message embeds HttpResponseMessage.ToString(), which carries the status code and
            // reason phrase.
            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }

        /// <summary>
        /// Returns the approval map for one survey and employee, read from the Data envelope
        /// instead of GetDatosZona.
        /// </summary>
        public Dictionary<DateTime, bool> ObtenerAprobacion(string plantaClave, int idEncuesta, string numEmpleado)
        {
            var uri = new Uri(Conexion.ObtenerAprobacion);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "idEncuesta", idEncuesta },
                { "numEmpleado", numEmpleado }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var resultado = response.Content.ReadAsStringAsync().Result;
                var datos = JsonConvert.DeserializeObject<Data>(resultado);
                if (datos.Response)
                {
                    if (datos.DataObj != null)
                    {
                        // The text form of DataObj is parsed a second time, so it must be a JSON
                        // object whose property names parse as DateTime and whose values are
                        // booleans.
                        var dataResp = JsonConvert.DeserializeObject<Dictionary<DateTime, bool>>(datos.DataObj.ToString());
                        return dataResp;
                    }
                    else
                    {
                        // A success with no data gives an empty dictionary rather than null, so
                        // callers can enumerate it directly.
                        return new Dictionary<DateTime, bool>();
                    }
                }
                else
                {
                    // A service-level failure arrives with HTTP success but Response false, and
                    // its Error text becomes the exception message.
                    throw new Exception(datos.Error);
                }
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }

        /// <summary>
        /// numEmpleado is a double here, so it is sent as a JSON number; Json.NET writes a whole
        /// value such as 1234 as 1234.0.
        /// </summary>
        public int SinContestar(string plantaClave, string categoria, string area, string depto, string puesto, DateTime fecha, double numEmpleado)
        {
            var uri = new Uri(Conexion.SinContestarEncuesta);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "fecha", fecha },
                { "numEmpleado", numEmpleado }
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var resultado = response.Content.ReadAsStringAsync().Result;
                var datos = JsonConvert.DeserializeObject<Data>(resultado);
                if (datos.Response)
                {
                    // A success without DataObj counts as zero unanswered surveys.
                    if (datos.DataObj != null)
                        return JsonConvert.DeserializeObject<int>(datos.DataObj.ToString());
                    else
                        return 0;
                }
                else
                {
                    throw new Exception(datos.Error);
                }
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }

        /// <summary>
        /// The whole Imagen object is nested under "imagen", and the Imagen the service returns is
        /// handed back as is.
        /// </summary>
        public Imagen GetImagensForSize(Imagen imagen)
        {
            var uri = new Uri(Conexion.ObtenerImagenesForSizeEncuesta);

            var lista = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "imagen", imagen },
            };
            var json = JsonConvert.SerializeObject(lista);
            var contenido = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, contenido).Result;
            if (response.IsSuccessStatusCode)
            {
                var datos = Conexion.GetDatosZona<Imagen>(response);
                return datos;
            }

            var mensaje = $"Error de conexión: {response}";
            throw new Exception(mensaje);
        }
    }
}
