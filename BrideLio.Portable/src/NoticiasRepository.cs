/*
 * Retrieves noticias filtered by the reader's planta, categoria, area, depto and puesto, and
 * counts unanswered ones for an employee. The list and image calls hand a 2xx body to
 * Conexion.GetDatosZona, while the two count calls parse the Data envelope themselves. Every
 * request includes App.Empresa and is posted synchronously through the client created after
 * Conexion.RevisarConexion. A non-2xx status always throws with "Error de conexión: " and the
 * response text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class NoticiasRepository
    {
        readonly HttpClient client;
        public NoticiasRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }
        /// <summary>
        /// All five filters are sent as given, nulls included, because the dictionary serializes
        /// null values as JSON null. The narrowing happens on the service.
        /// </summary>
        public List<Noticia> GetNoticias(string plantaClave, string categoria, string area, string depto, string puesto)
        {
            var geturi = new Uri(Conexion.ObtenerNoticia);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            // Blocking on .Result means a timeout or network failure escapes as an
            // AggregateException, not as the connection message built below.
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var gr = Conexion.GetDatosZona<List<Noticia>>(response);
                return gr;
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
        /// <summary>
        /// Differs from GetNoticias only by the extra filtro key and the category endpoint it posts
        /// to.
        /// </summary>
        public List<Noticia> GetNoticiasCategoria(string plantaClave, string categoria, string area, string depto, string puesto, string filtro)
        {
            var geturi = new Uri(Conexion.ObtenerCategoriaNoticia);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "filtro", filtro }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var gr = Conexion.GetDatosZona<List<Noticia>>(response);
                return gr;
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
        /// <summary>
        /// Sends the whole Imagen object in serialized form and returns the Imagen that
        /// GetDatosZona extracts from the reply.
        /// </summary>
        public Imagen GetImagensForSize(Imagen imagen)
        {
            var geturi = new Uri(Conexion.ObtenerImagenesForSizeNoticia);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "imagen", imagen }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                // GetDatosZona receives the whole response and decides how the body becomes an
                // Imagen.
                var gr = Conexion.GetDatosZona<Imagen>(response);
                return gr;
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }

        /// <summary>
        /// The count is read by rendering DataObj as text and parsing it as an int, so a DataObj of
        /// 7 becomes "7" and then 7. A null DataObj counts as 0, while Response false throws
        /// Data.Error.
        /// </summary>
        public int SinContestar(string plantaClave, string categoria, string area, string depto, string puesto, string numEmpleado, DateTime fecha)
        {
            var geturi = new Uri(Conexion.SinContestarNoticia);
            // Newtonsoft writes the DateTime fecha in ISO 8601 form by default, so its Kind
            // decides whether an offset, a Z, or nothing is appended.
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "numEmpleado", numEmpleado },
                { "fecha", fecha }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                // Data is the envelope: Response says whether the service succeeded, Error holds
                // its message, and DataObj holds the payload.
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    if (data.DataObj != null) return Newtonsoft.Json.JsonConvert.DeserializeObject<int>(data.DataObj.ToString());
                    return 0;
                }
                else throw new Exception(data.Error);
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
        /// <summary>
        /// Follows the same flow as SinContestar, with filtro added to the body, so both counts
        /// share the rule that a null DataObj means zero.
        /// </summary>
        public int SinContestarCategoria(string plantaClave, string categoria, string area, string depto, string puesto, string numEmpleado, DateTime fecha, string filtro)
        {
            var geturi = new Uri(Conexion.SinContestarCategoriaNoticia);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "numEmpleado", numEmpleado },
                { "fecha", fecha },
                { "filtro", filtro }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    if (data.DataObj != null) return Newtonsoft.Json.JsonConvert.DeserializeObject<int>(data.DataObj.ToString());
                    return 0;
                }
                else throw new Exception(data.Error);
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
    }
}
