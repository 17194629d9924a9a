/*
 * Records that a noticia was viewed and reads view-related data back from a remote service: a view
 * count for one id, the latest noticias for an employee, and the list of view records. Requests
 * are JSON dictionaries that start with App.Empresa, posted with a blocking wait on the one client
 * built after Conexion.RevisarConexion. Replies are either unpacked by Conexion.GetDatosZona or
 * read as a Data envelope. Any non-2xx status throws "Error de conexión: " plus the response text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class NoticiasViewRepository
    {
        /// <summary>
        /// One HttpClient per repository instance, reused by every method.
        /// </summary>
        readonly HttpClient client;
        public NoticiasViewRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// Parses DataObj's text as an int, so a DataObj of 12 returns 12. A null DataObj returns
        /// 0, which a caller cannot tell apart from a real count of zero.
        /// </summary>
        public int Count(string planta, int id)
        {
            var geturi = new Uri(Conexion.CountNoticiaView);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "id", id }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            // The .Result wait blocks the calling thread until the service answers.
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

        /// <summary>
        /// Posts to an endpoint from the Noticia group of Conexion rather than a view endpoint, and
        /// returns List&lt;Noticia&gt;. The numero and fecha values are sent alongside the five
        /// reader filters.
        /// </summary>
        public List<Noticia> ObtenerUltimaNoticias(string plantaClave, string categoria, string area, string depto, string puesto, string numero, DateTime fecha)
        {
            var geturi = new Uri(Conexion.ObtenerUltimaNoticiasNoticia);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "categoria", categoria },
                { "area", area },
                { "depto", depto },
                { "puesto", puesto },
                { "numero", numero },
                { "fecha", fecha }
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
        /// Uses the same five filters as NoticiasRepository.GetNoticias but asks GetDatosZona for
        /// NoticiaView items.
        /// </summary>
        public List<NoticiaView> GetNoticiasView(string plantaClave, string categoria, string area, string depto, string puesto)
        {
            var geturi = new Uri(Conexion.ObtenerNoticiaView);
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
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var gr = Conexion.GetDatosZona<List<NoticiaView>>(response);
                return gr;
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }

        /// <summary>
        /// A successful call returns nothing. A false Response throws with Data.Error as the
        /// message, so a caller learns of a refused record only through the exception.
        /// </summary>
        public void Agregar(NoticiaView noticiaView)
        {
            var geturi = new Uri(Conexion.AgregarNoticiaView);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "noticiaView", noticiaView }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(result);
                if (!data.Response) throw new Exception(data.Error);
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
    }
}
