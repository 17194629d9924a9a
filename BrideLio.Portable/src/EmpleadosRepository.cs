/*
 * Wraps a set of JSON-over-HTTP POST endpoints for employee records, each request scoped to the
 * company in App.Empresa. Every method builds a Dictionary of request fields, serializes it with
 * Json.NET, posts it as UTF-8 application/json to a URL taken from Conexion, and blocks on Result
 * until the reply arrives. Lookup methods hand a successful response to Conexion.GetDatosZona to
 * get an Empleado or a list. Update methods instead read a Data envelope and throw its Error text
 * when its Response flag is false. A non-success status throws an Exception in every method, and
 * all calls share the one HttpClient made by the constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;


namespace BrideLio.Portable
{
    public class EmpleadosRepository
    {
        /// <summary>
        /// Created once per repository and reused by every request method, so calls on the same
        /// instance share its settings and connections.
        /// </summary>
        readonly HttpClient client;
        public EmpleadosRepository()
        {
            // Runs before the client exists, so any exception it raises stops construction and no
            // repository is returned.
            Conexion.RevisarConexion();
            this.client = new HttpClient();
        }

        /// <summary>
        /// Looks up an employee by the given clave; a 2xx reply is turned into an Empleado by
        /// Conexion.GetDatosZona, anything else throws.
        /// </summary>
        public Empleado GetUsuario(string clave)
        {
            var uri = new Uri(Conexion.ObtenerEmpleadoUsuarios);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "clave", clave }
            };
            // The dictionary becomes a flat JSON object, e.g. {"empresa":…,"clave":"abc"}, which
            // is the body shape every endpoint here receives.
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            // Result blocks the calling thread until the POST finishes; a transport failure
            // surfaces from Result as an AggregateException, not as the Exception built below.
            var response = this.client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                Empleado usuario = Conexion.GetDatosZona<Empleado>(response);
                return usuario;
            }
            // Reached only for a non-2xx status; formatting the response uses
            // HttpResponseMessage.ToString, so the message carries the status code and reason
            // phrase.
            string mensaje = string.Format("Error de conexión: {0}", response);
            throw new Exception(mensaje);
        }

        /// <summary>
        /// numeroEmpleado is a double, so Json.NET writes a whole number such as 1234 as 1234.0 in
        /// the request body.
        /// </summary>
        public Empleado GetEmpleado(double numeroEmpleado)
        {
            var uri = new Uri(Conexion.ObtenerEmpleado);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "numeroEmpleado", numeroEmpleado }
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                Empleado empleado = Conexion.GetDatosZona<Empleado>(response);
                return empleado;
            }
            string mensaje = string.Format("Error de conexión: {0}", response);
            throw new Exception(mensaje);
        }

        /// <summary>
        /// Same request pattern as the single lookups, filtered by planta; GetDatosZona is asked
        /// for a List&lt;Empleado&gt; instead of one object.
        /// </summary>
        public List<Empleado> GetEmpleados(string planta)
        {
            var uri = new Uri(Conexion.ObtenerEmpleados);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                 { "planta", planta }

            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                List<Empleado> empleados = Conexion.GetDatosZona<List<Empleado>>(response);
                return empleados;
            }
            string mensaje = string.Format("Error de conexión: {0}", response);
            throw new Exception(mensaje);
        }

        /// <summary>
        /// Sends the employee number plus a timestamp; success is decided by the Data envelope, not
        /// only by the HTTP status.
        /// </summary>
        public void BloquearEmpleado(double numeroEmpleado)
        {
            var uri = new Uri(Conexion.BloquearEmpleado);
            // new DateTimeOffset(App.Now).DateTime keeps the same clock time but with Kind
            // Unspecified, so Json.NET writes it with no zone suffix, e.g. 14:30 local becomes
            // "…T14:30:00".
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "numeroEmpleado", numeroEmpleado },
                { "ultimaActPwd", new DateTimeOffset(App.Now).DateTime }
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                // A 2xx status is not enough here: the body is read as a Data object and its
                // Response flag decides whether the operation counts as done.
                string strResponse = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(strResponse);
                // When the server reports failure, its own Error text becomes the exception
                // message, so callers see the server's wording rather than a connection error.
                if (!data.Response)
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {
                string mensaje = string.Format("Error de conexión: {0}", response);
                throw new Exception(mensaje);
            }
        }

        /// <summary>
        /// Mirrors BloquearEmpleado step for step, differing only in the Conexion URL it posts to.
        /// </summary>
        public void DesbloquearEmpleado(double numeroEmpleado)
        {
            var uri = new Uri(Conexion.DesbloquearEmpleado);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "numeroEmpleado", numeroEmpleado },
                { "ultimaActPwd", new DateTimeOffset(App.Now).DateTime }
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                string strResponse = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(strResponse);
                if (!data.Response)
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {
                string mensaje = string.Format("Error de conexión: {0}", response);
                throw new Exception(mensaje);
            }
        }

        /// <summary>
        /// Nests the whole Empleado under "empleado", serialized with all its Json.NET-visible
        /// members, and adds the same zone-less timestamp used by the block and unblock calls.
        /// </summary>
        public void ActualizarEmpleado(Empleado empleado)
        {
            var uri = new Uri(Conexion.ModificarPasswordEmpleado);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                 { "empleado", empleado },
                  { "ultimaActPwd", new DateTimeOffset(App.Now).DateTime }
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                string strResponse = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(strResponse);
                if (!data.Response)
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {
                string mensaje = string.Format("Error de conexión: {0}", response);
                throw new Exception(mensaje);
            }
        }

        /// <summary>
        /// Posts the full Empleado to the route endpoint without any timestamp; the reply goes
        /// through the same Data envelope check.
        /// </summary>
        public void ModificarRuta(Empleado empleado)
        {
            var uri = new Uri(Conexion.ModificarRutaEmpleado);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                 { "empleado", empleado }
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string response_string = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(response_string);
                if (!data.Response)
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {
                string mensaje = string.Format("Error de conexión: {0}", response);
                throw new Exception(mensaje);
            }
        }


        /// <summary>
        /// Same shape as ModificarRuta, sent to the ModificarDatosCellEmpleado URL.
        /// </summary>
        public void ModificarDatosCell(Empleado empleado)
        {
            var uri = new Uri(Conexion.ModificarDatosCellEmpleado);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                 { "empleado", empleado }
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string response_string = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(response_string);
                if (!data.Response)
                {
                    throw new Exception(data.Error);
                }
            }
            else
            {
                string mensaje = string.Format("Error de conexión: {0}", response);
                throw new Exception(mensaje);
            }
        }

        /// <summary>
        /// Passes planta, address, subject and body through unchanged; a null argument is written
        /// as JSON null rather than being rejected here.
        /// </summary>
        public void EnviarCorreo(string planta, string correo, string subject, string body)
        {
            var uri = new Uri(Conexion.EnviarCorreoEmpleado);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                 { "correo", correo },
                  { "subject", subject },
                   { "body", body }
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                string response_string = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(response_string);
                // Without braces only the throw is conditional; a true Response simply lets the
                // method return.
                if (!data.Response)
                    throw new Exception(data.Error);

            }
            else
            {
                string mensaje = string.Format("Error de conexión: {0}", response);
                throw new Exception(mensaje);
            }
        }

        /// <summary>
        /// Builds the same request body as GetEmpleado but posts it to the ObtenerDatosEmpleado
        /// URL, so the two may return different data for the same number.
        /// </summary>
        public Empleado ObtenerDatos(double numeroEmpleado)
        {
            var uri = new Uri(Conexion.ObtenerDatosEmpleado);
            var dict = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "numeroEmpleado", numeroEmpleado }                
            };
            var json = JsonConvert.SerializeObject(dict);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = this.client.PostAsync(uri, content).Result;
            if (response.IsSuccessStatusCode)
            {
                Empleado empleado = Conexion.GetDatosZona<Empleado>(response);
                return empleado;
            }
            string mensaje = string.Format("Error de conexión: {0}", response);
            throw new Exception(mensaje);
        }
    }
}
