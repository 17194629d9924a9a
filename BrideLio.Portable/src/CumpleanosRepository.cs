/*
 * Fetches three string values for a plant key from remote endpoints: GetImagen, GetImagenTipo,
 * which also sends a tipo, and GetUrl. Each posts App.Empresa and its arguments as JSON, blocks on
 * the reply, checks the Data envelope and returns DataObj as text. A false Response throws with
 * the server's Error text, and a non-success status throws with the response's text. A null
 * DataObj returns null, so callers must handle null as well as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BrideLio.Portable
{
    public class CumpleanosRepository
    {
        private readonly HttpClient client;

        public CumpleanosRepository()
        {
            // If this throws, no client is created and the repository cannot be built.
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        public string GetImagen(string plantaClave)
        {

            var uri = new Uri(Conexion.ObtenerImagenCumpleanosImg);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string result = response.Content.ReadAsStringAsync().Result;
                // The body must be a Data envelope; only Response true reaches DataObj.
                Data data = JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    // DataObj is a JSON token after deserialization; a string token's ToString
                    // gives the bare text, so JSON "abc" returns abc, while an object or array
                    // returns its JSON text.
                    if (data.DataObj != null)
                        return data.DataObj.ToString();
                    else
                        return null;
                }
                else
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {

                string msg = string.Format("Error de conexión: {0}", response);
                throw new Exception(msg);

            }


        }

        public string GetImagenTipo(string plantaClave, string tipo)
        {

            var uri = new Uri(Conexion.ObtenerImagenTipoCumpleanosImg);
            // Differs from GetImagen only in the extra "tipo" key and the endpoint; a null tipo is
            // sent as JSON null.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave }, { "tipo", tipo } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string result = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    if (data.DataObj != null)
                        return data.DataObj.ToString();
                    else
                        return null;
                }
                else
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {

                string msg = string.Format("Error de conexión: {0}", response);
                throw new Exception(msg);

            }


        }


        public string GetUrl(string plantaClave)
        {

            // Same envelope handling and null rule as GetImagen; only the endpoint differs.
            var uri = new Uri(Conexion.ObtenerUrlCumpleanosImg);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string result = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    if (data.DataObj != null)
                        return data.DataObj.ToString();
                    else
                        return null;
                }
                else
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {

                string msg = string.Format("Error de conexión: {0}", response);
                throw new Exception(msg);

            }


        }
    }
}
