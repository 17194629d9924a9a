/*
 * Runs the employee-document calls against the Conexion endpoints. Each method builds a JSON body
 * from a dictionary that starts with App.Empresa, posts it through one shared HttpClient, and
 * blocks on the result. Obtener hands a successful response to Conexion.GetDatosZona. Agregar,
 * ModificarEstatus, Eliminar and SinRevisar read a Data envelope instead, and SinRevisar also
 * reads its DataObj. Any failure, whether an HTTP status or a false Response, reaches the caller
 * as an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BrideLio.Portable
{
    /// <summary>
    /// Employee document calls. Each posts App.Empresa plus its arguments and blocks until the server
    /// answers.
    /// </summary>
    public class DocumentosRepository
    {
        /// <summary>
        /// Created once per repository and reused by every call of that instance.
        /// </summary>
        private readonly HttpClient client;

        public DocumentosRepository()
        {
            // Runs before the client is created, so if it throws, no repository is constructed.
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        /// <summary>
        /// A non-success status throws. Otherwise Conexion.GetDatosZona unwraps the document list.
        /// </summary>
        public List<Documento> Obtener(decimal numero, string planta)
        {

            var uri = new Uri(Conexion.ObtenerDocumentos);
            // The dictionary keys become the JSON property names the endpoint reads.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "numero", numero }, { "planta", planta } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // Result blocks the calling thread, and a transport failure arrives wrapped in an
            // AggregateException.
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Documento> documentos = Conexion.GetDatosZona<List<Documento>>(response);

                return documentos;
            }
            else
            {

                // Formatting the HttpResponseMessage gives its status line and headers, not the
                // response body.
                string msg = string.Format("Error de conexión: {0}", response);
                throw new Exception(msg);

            }


        }

        /// <summary>
        /// Two failure layers, as in the other writes: an HTTP status error throws the response
        /// text, and Response false throws the service's Error.
        /// </summary>
        public void Agregar(Documento documento)
        {

            var uri = new Uri(Conexion.AgregarDocumentos);
            // The Documento is serialized as a nested object under "documento", with its public
            // properties as fields.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "documento", documento } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string result = response.Content.ReadAsStringAsync().Result;
                // An empty body deserializes to null, so the Response check on the next line would
                // then throw NullReferenceException instead of the service's Error.
                Data data = JsonConvert.DeserializeObject<Data>(result);

                // A 2xx status alone is not success; the service can still reject the write
                // through this flag.
                if (!data.Response)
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

        /// <summary>
        /// Sends the whole Documento with the same envelope checks as Agregar.
        /// </summary>
        public void ModificarEstatus(Documento documento)
        {

            // Same request shape as Agregar; only the endpoint differs.
            var uri = new Uri(Conexion.ModificarEstatusDocumentos);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "documento", documento } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string result = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(result);

                if (!data.Response)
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


        /// <summary>
        /// Sends the whole Documento, not just a key; same envelope checks as Agregar.
        /// </summary>
        public void Eliminar(Documento documento)
        {

            // Same request shape as Agregar; only the endpoint differs.
            var uri = new Uri(Conexion.EliminarDocumentos);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "documento", documento } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {

                string result = response.Content.ReadAsStringAsync().Result;


                Data data = JsonConvert.DeserializeObject<Data>(result);

                if (!data.Response)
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

        /// <summary>
        /// Count of unreviewed documents for one employee. A null DataObj means 0.
        /// </summary>
        public int SinRevisar(string planta, decimal numEmpleado)
        {

            var uri = new Uri(Conexion.SinRevisarDocumentos);
            // The employee key here is sent as numEmpleado, while Obtener sends it as numero.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "planta", planta }, { "numEmpleado", numEmpleado } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {

                string result = response.Content.ReadAsStringAsync().Result;

                Data data = JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    // DataObj is turned back into text and parsed again as an int, so a DataObj of
                    // 3 gives "3" and then 3.
                    if (data.DataObj != null)
                        return JsonConvert.DeserializeObject<int>(data.DataObj.ToString());
                    else
                        return 0;
                }
                else
                {
                    // Unlike a missing DataObj, a false Response is an error, not a count of zero.
                    throw new Exception(data.Error);
                }
            }
            else
            {

                string msg = string.Format("Error de conexión: {0}", response);
                // A non-success status throws here before the body is read, so the caller never
                // gets a count.
                throw new Exception(msg);

            }


        }

        
    }
}
