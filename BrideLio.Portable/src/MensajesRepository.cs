/*
 * Sends and reads chat-style mensajes for a planta through a remote service, counts unread ones,
 * and uploads a user avatar. Each method serializes a dictionary headed by App.Empresa to JSON and
 * posts it on the shared client while blocking. A Data envelope with Response false is treated as
 * an error carrying Data.Error. The avatar path also writes the image bytes into App.DPreferencias
 * and persists them through Constants.GuardarPreferencias before the upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class MensajesRepository
    {
        readonly HttpClient client;
        public MensajesRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// Returns nothing on success. The only signals are the exceptions thrown for a false
        /// Response flag or a non-2xx status.
        /// </summary>
        public void Agregar(Mensaje mensaje)
        {
            var geturi = new Uri(Conexion.AgregarMensajes);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "mensaje", mensaje }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(result);
                if (!data.Response)
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }

        /// <summary>
        /// The from and to strings are passed unchanged to the service, which does any filtering.
        /// The 2xx body is unpacked by Conexion.GetDatosZona.
        /// </summary>
        public List<Mensaje> Obtener(string planta, string from, string to)
        {
            var geturi = new Uri(Conexion.ObtenerMensajes);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "from", from },
                { "to", to }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var gr = Conexion.GetDatosZona<List<Mensaje>>(response);
                return gr;
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }

        /// <summary>
        /// DataObj is turned back into text and parsed again as a string-to-int map, so a payload
        /// such as {"abc":3} yields one entry with a count of 3. A null DataObj gives an empty map
        /// rather than null.
        /// </summary>
        public Dictionary<string, int> SinLeer(string planta, string to)
        {
            var geturi = new Uri(Conexion.SinLeerMensajes);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "to", to }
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
                    if (data.DataObj != null) return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(data.DataObj.ToString());
                    return new Dictionary<string, int>();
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
        /// The avatar stream is read from its current position to the end, so a stream that has
        /// already been consumed yields an empty array. The bytes are stored in preferences and
        /// saved before the request is sent, so the local copy changes even when the upload later
        /// throws.
        /// </summary>
        public void ActualizarAvatarUsuario(string planta, string clave, string tipo, Stream avatar)
        {
            var geturi = new Uri(Conexion.ActualizarAvatarUsuarioMensajes);
            var req = new Dictionary<string, object>()
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "clave", clave },
                { "tipo", tipo },
            };
            // The MemoryStream only gathers the bytes and is disposed once the array has been
            // copied out.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                avatar.CopyTo(memoryStream);
                App.DPreferencias.Avatar = memoryStream.ToArray();
                Constants.GuardarPreferencias();
                // Newtonsoft writes a byte array as a base64 string, so the body carries the image
                // inline.
                req.Add("avatar", App.DPreferencias.Avatar);
            }
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(req);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = client.PostAsync(geturi, content).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(result);
                if (!data.Response)
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {
                var r = string.Format("Error de conexión: {0}", response);
                throw new Exception(r);
            }
        }
    }
}
