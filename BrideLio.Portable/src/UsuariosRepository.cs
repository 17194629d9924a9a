/*
 * Wraps the user endpoints of the remote service: reading one user or all users of a plant,
 * blocking and unblocking a user, unblocking an employee, and saving a user's changes. Every
 * method builds a JSON object keyed by the company in App.Empresa plus its own fields. It posts
 * that object with the HttpClient created in the constructor and waits synchronously for the
 * reply. A non-success HTTP status becomes an Exception carrying the response text. Read methods
 * hand a successful response to Conexion.GetDatosZona, while command methods parse a Data envelope
 * and throw its Error when Response is false.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class UsuariosRepository
    {
        private readonly HttpClient client;

        public UsuariosRepository()
        {
            // Conexion.RevisarConexion is called once per repository instance, before the client
            // exists and ahead of any request.
            Conexion.RevisarConexion();
            client = new HttpClient();
        }
        public Usuario GetUsuario(string plantaClave, string usuarioClave)
        {
            var url = new Uri(Conexion.ObtenerUsuario);

            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave }, { "usuarioClave", usuarioClave } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            // .Result blocks the calling thread until the reply arrives; a failing status code
            // does not throw here but is handled by the branch below.
            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                // Unpacking the payload is left to Conexion.GetDatosZona; this method only chooses
                // between the success path and the error path.
                var datos = Conexion.GetDatosZona<Usuario>(response);
                return datos;
            }
            else
            {
                // The message embeds HttpResponseMessage.ToString, which includes the status code
                // and reason phrase, so the exception shows why the request failed.
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }
        public List<Usuario> GetUsuarios(string plantaClave)
        {
            var url = new Uri(Conexion.ObtenerUsuarios);

            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                // Same path as GetUsuario, but no usuarioClave is sent and the payload is read as
                // a list of users for the whole plant.
                var datos = Conexion.GetDatosZona<List<Usuario>>(response);
                return datos;
            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }

        public void BloquearUsuario(string plantaClave, string usuarioClave)
        {
            var url = new Uri(Conexion.BloquearUsuario);

            // ultimaActPwd is App.Now converted to DateTimeOffset and back. This keeps the clock
            // time but sets Kind to Unspecified, so Json.NET writes the value without a Z or
            // offset suffix.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave }, { "usuarioClave", usuarioClave }, { "ultimaActPwd", new DateTimeOffset(App.Now).DateTime } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                var content = response.Content.ReadAsStringAsync().Result;
                Data datos = JsonConvert.DeserializeObject<Data>(content);
                // A 2xx status alone is not enough: the service's own Response flag must also be
                // true, otherwise its Error text becomes the exception message.
                if (!datos.Response)
                    throw new Exception(datos.Error);
            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }

        public void DesbloquearUsuario(string plantaClave, string usuarioClave)
        {
            var url = new Uri(Conexion.DesbloquearUsuario);

            // The body is identical to the one in BloquearUsuario; only the endpoint differs.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave }, { "usuarioClave", usuarioClave }, { "ultimaActPwd", new DateTimeOffset(App.Now).DateTime } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                var content = response.Content.ReadAsStringAsync().Result;
                Data datos = JsonConvert.DeserializeObject<Data>(content);
                if (!datos.Response)
                    throw new Exception(datos.Error);
            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }


        public void DesbloquearEmpleado(string plantaClave, string usuarioClave)
        {
            var url = new Uri(Conexion.DesbloquearEmpleado);

            // Unlike the user unlock, this body carries no ultimaActPwd timestamp.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave }, { "usuarioClave", usuarioClave } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                var content = response.Content.ReadAsStringAsync().Result;
                Data datos = JsonConvert.DeserializeObject<Data>(content);
                if (!datos.Response)
                    throw new Exception(datos.Error);
            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }


        public void ActualizarUsuario(Usuario usuario)
        {
            var url = new Uri(Conexion.ActualizarUsuario);

            // The whole Usuario object is nested under "usuario", so its serialized properties
            // form the update sent alongside the timestamp.
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "usuario", usuario }, { "ultimaActPwd", new DateTimeOffset(App.Now).DateTime } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;

            if (response.IsSuccessStatusCode)
            {
                var content = response.Content.ReadAsStringAsync().Result;
                Data datos = JsonConvert.DeserializeObject<Data>(content);
                if (!datos.Response)
                    throw new Exception(datos.Error);
            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }
    }
}
