/*
 * Reads settings from the backend and, separately, fetches the latest vehicle positions from an
 * outside tracking web service. GetCordenadas makes two form-encoded calls in order: the reply
 * from the authentication call supplies the user id and session id that the location call needs,
 * and the location XML is then flattened into Coordenadas. The three settings methods each post a
 * JSON object with App.Empresa plus their filters. They return what Conexion.GetDatosZona builds
 * from a 2xx reply, or throw on any other status. Every call blocks on .Result and uses the one
 * HttpClient created in the constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Xml;

namespace BrideLio.Portable
{
    public class ParametrosRepository
    {
        /// <summary>
        /// Created once per repository and reused by every request the instance makes, including
        /// both posts of GetCordenadas.
        /// </summary>
        readonly HttpClient client;

        public ParametrosRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        /// <summary>
        /// Returns one Coordenadas per row of the location reply, with latitude and longitude kept
        /// as the strings the service sent. No HTTP status is checked before either reply is
        /// parsed.
        /// </summary>
        public List<Coordenadas> GetCordenadas(string userName, string password)
        {
            string url = "https://webservices.3dtracking.net/Management/authenticationmanager.asmx/UserAuthenticate";

            string urlCoordenadas = "https://webservices.3dtracking.net//Management/locationmanager.asmx/GetLatestLocationListForUser2";

            var parametros = new Dictionary<string, string>
            {
                { "UserName", userName },
                { "Password", password }
            };

            // The credentials go as a form-urlencoded body, unlike the JSON bodies the settings
            // methods send.
            var response = client.PostAsync(url, new FormUrlEncodedContent(parametros)).Result;
            var xml = response.Content.ReadAsStringAsync().Result;

            XmlReader xmlReader = XmlReader.Create(new StringReader(xml));

            DataSet dtsResultado = new DataSet();
            // ReadXml infers its tables from the reply's element structure. The first inferred
            // table must have at least one row with UserIdGuid and SessionId columns, or the two
            // lookups below throw.
            dtsResultado.ReadXml(xmlReader);


            string user = dtsResultado.Tables[0].Rows[0]["UserIdGuid"].ToString();
            string session = dtsResultado.Tables[0].Rows[0]["SessionId"].ToString();

            // The ids from the first reply are passed on here, so the two posts must run in this
            // order. LastDateReceivedUtc is sent with no value.
            var parametrosCoordenadas = new Dictionary<string, string>
            {
                { "UserIdGuid", user },
                { "SessionId", session },
                {"LastDateReceivedUtc", string.Empty }
            };

            var responsePosiciones = client.PostAsync(urlCoordenadas, new FormUrlEncodedContent(parametrosCoordenadas)).Result;
            var xmlPosiciones = responsePosiciones.Content.ReadAsStringAsync().Result;

            XmlReader xmlReaderPosiciones = XmlReader.Create(new StringReader(xmlPosiciones));

            DataSet dtsCampos = new DataSet();
            dtsCampos.ReadXml(xmlReaderPosiciones);

            List<Coordenadas> coordenadas = new List<Coordenadas>();

            // Location2 is the table ReadXml infers from repeated Location2 elements. If the reply
            // has none, Tables returns null and this line throws NullReferenceException.
            foreach (DataRow row in dtsCampos.Tables["Location2"].Rows)
            {
                Coordenadas coordenada = new Coordenadas()
                {
                    IdCamion = row["Name"].ToString(),
                    LatitudOrigen =  row["Latitude"].ToString(),
                    LongitudOrigen = row["Longitude"].ToString()
                };

                coordenadas.Add(coordenada);
            }

            return coordenadas;
        }

        /// <summary>
        /// Returns a single setting: the row of tabla whose code is parametroClave.
        /// </summary>
        public Parametro GetParametro(string plantaClave, string tabla, string parametroClave)
        {
            Uri uri = new Uri(Conexion.ObtenerParametro);

            // App.Empresa is read at call time, so changing it affects the next request without
            // rebuilding the repository.
            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "tabla", tabla },
                { "parametroClave", parametroClave }
                

            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            // A 2xx reply becomes one Parametro through Conexion.GetDatosZona. Any other status
            // throws a plain Exception, so callers cannot tell a server refusal from other
            // failures by exception type.
            if (response.IsSuccessStatusCode)
            {
                Parametro parametro = Conexion.GetDatosZona<Parametro>(response);

                return parametro;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        /// <summary>
        /// Sends the same request as the single-setting overload, minus parametroClave, to
        /// Conexion.ObtenerParametros, and reads the reply back as a Parametro list.
        /// </summary>
        public List<Parametro> GetParametro(string plantaClave, string tabla)
        {
            Uri uri = new Uri(Conexion.ObtenerParametros);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "tabla", tabla }
                             

            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Parametro> parametro = Conexion.GetDatosZona<List<Parametro>>(response);

                return parametro;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        /// <summary>
        /// Adds usuario to the plantaClave and tabla filters and posts to
        /// Conexion.ObtenerDiasHabilesParametros. The reply is read as a Parametro list, the same
        /// shape the two-argument GetParametro returns.
        /// </summary>
        public List<Parametro> GetDiasHabiles(string plantaClave, string tabla, string usuario)
        {
            Uri uri = new Uri(Conexion.ObtenerDiasHabilesParametros);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "plantaClave", plantaClave },
                { "tabla", tabla },
                { "usuario", usuario },

              

            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Parametro> parametro = Conexion.GetDatosZona<List<Parametro>>(response);

                return parametro;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
