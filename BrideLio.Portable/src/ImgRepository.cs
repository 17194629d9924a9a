/*
 * Asks a remote service about files held in a named contenedor: it fetches a file's data as a
 * string, fetches its URL, checks whether it exists, and deletes it. Every method posts only
 * contenedor and url, with no empresa value. Each reply is read as a Data envelope, whose Response
 * flag decides between returning DataObj and throwing Data.Error. A non-2xx status throws an
 * Exception carrying "Error de conexión: " and the response text. Every call blocks the caller
 * through .Result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class ImgRepository
    {
        readonly HttpClient client;

        /// <summary>
        /// Conexion.RevisarConexion runs on every construction, before the client exists.
        /// </summary>
        public ImgRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }
        /// <summary>
        /// Returns DataObj.ToString() when the service answers with a value. When DataObj is null
        /// it returns null, not an empty string. The string holds whatever the service placed in
        /// DataObj.
        /// </summary>
        public string GetImagen(string contenedor, string url)
        {
            var geturi = new Uri(Conexion.ObtenerImagenImg);
            var req = new Dictionary<string, object>()
            {
                { "contenedor", contenedor },
                { "url", url }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            // PostAsync(...).Result blocks until the reply arrives. A transport failure surfaces
            // as an AggregateException, not as the connection message built below.
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    if (data.DataObj != null) return data.DataObj.ToString();
                    return null;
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
        /// Handles the envelope the same way as GetImagen but posts to a different endpoint, so a
        /// successful call with no data also yields null.
        /// </summary>
        public string GetUrl(string contenedor, string url)
        {
            var geturi = new Uri(Conexion.ObtenerUrlImg);
            var req = new Dictionary<string, object>()
            {
                { "contenedor", contenedor },
                { "url", url }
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
                    if (data.DataObj != null) return data.DataObj.ToString();
                    return null;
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
        /// The result is DataObj cast to bool, so the envelope must hold a boolean there. A null
        /// DataObj is reported as false, which looks the same as a false sent by the service.
        /// </summary>
        public bool EliminarArchivo(string contenedor, string url)
        {
            var geturi = new Uri(Conexion.EliminarArchivoImg);
            var req = new Dictionary<string, object>()
            {
                { "contenedor", contenedor },
                { "url", url }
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
                    if (data.DataObj != null) return (bool)data.DataObj;
                    return false;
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
        /// Mirrors EliminarArchivo: false means either that the service said no or that it sent no
        /// value. A service error throws instead of returning false.
        /// </summary>
        public bool ExisteArchivo(string contenedor, string url)
        {
            var geturi = new Uri(Conexion.ExisteArchivoImg);
            var req = new Dictionary<string, object>()
            {
                { "contenedor", contenedor },
                { "url", url }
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
                    if (data.DataObj != null) return (bool)data.DataObj;
                    return false;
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
