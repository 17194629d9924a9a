/*
 * Client for Cita operations on a remote service. Every method posts a JSON object holding
 * App.Empresa plus its arguments to one Conexion endpoint and blocks on .Result until the reply
 * arrives. Agregar, Eliminar, Modificar and EnviarNotificacion read the reply as a Data envelope
 * and throw its Error text when Response is false. Obtener hands parsing to Conexion.GetDatosZona,
 * and CitasDelDia unpacks DataObj itself. A non-success HTTP status always throws an Exception
 * carrying the response's text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BrideLio.Portable
{
    public class CitasRepository
    {
        /// <summary>
        /// Created once per repository and reused by every call on this instance.
        /// </summary>
        private readonly HttpClient client;

        public CitasRepository()
        {
            // If this throws, construction fails before any client exists or any request is sent.
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        public void Agregar(Cita cita)
        {

            var uri = new Uri(Conexion.AgregarCitas);
            // Newtonsoft writes the Cita's public properties as a nested object under "cita", next
            // to "empresa".
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "cita", cita } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // .Result blocks the calling thread until the post and its reply complete.
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string result = response.Content.ReadAsStringAsync().Result;

                // A 2xx status alone does not mean success: the body is a Data envelope, and
                // Response false turns its Error text into an exception.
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

        public void Eliminar(Cita cita)
        {

            // Same body shape and envelope check as Agregar; only the Conexion endpoint differs.
            var uri = new Uri(Conexion.EliminarCitas);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "cita", cita } };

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

        public void Modificar(Cita cita)
        {

            // Same body shape and envelope check as Agregar; only the Conexion endpoint differs.
            var uri = new Uri(Conexion.ModificarCitas);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "cita", cita } };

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

        public List<Cita> Obtener(string planta, string usuario, DateTime hoy)
        {

            var uri = new Uri(Conexion.ObtenerCitas);
            // The DateTime goes out in Newtonsoft's default ISO 8601 form, with an offset or Z
            // only when its Kind is Local or Utc.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "planta", planta }, { "usuario", usuario }, { "hoy", hoy } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                // Unlike the other methods here, this reply is not checked for Response in this
                // class; Conexion.GetDatosZona does all the parsing.
                List<Cita> citas = Conexion.GetDatosZona<List<Cita>>(response);
                return citas;
            }
            else
            {

                string msg = string.Format("Error de conexión: {0}", response);
                throw new Exception(msg);

            }


        }

        public void EnviarNotificacion(Cita cita)
        {

            var uri = new Uri(Conexion.EnviarNotificacionCitas);
            // Sends the whole Cita as in Agregar; the outcome is only the envelope check, with
            // nothing returned.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "cita", cita } };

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

        public Dictionary<string, int> CitasDelDia(string planta, string usuario, DateTime fecha)
        {

            var uri = new Uri(Conexion.CitasDelDiaCitas);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "planta", planta }, { "usuario", usuario }, { "fecha", fecha } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string result = response.Content.ReadAsStringAsync().Result;
                // The envelope is read first; only a true Response reaches the payload.
                Data data = JsonConvert.DeserializeObject<Data>(result);
                if (data.Response)
                {
                    if (data.DataObj != null)
                        return JsonConvert.DeserializeObject<Dictionary<string, int>>(data.DataObj.ToString());
                    else
                        return new Dictionary<string, int>();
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
