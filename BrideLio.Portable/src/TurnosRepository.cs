/*
 * Fetches shifts through two Obtener overloads. One asks Conexion.ObtenerTurnosTurno for the
 * shifts of a plant as a list; the other adds a clave and asks Conexion.ObtenerTurnoTurno for a
 * single Turno. Both post a JSON body that includes App.Empresa and block on .Result. They return
 * what Conexion.GetDatosZona builds from a 2xx reply, or throw a plain Exception describing the
 * response.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BrideLio.Portable
{
    public class TurnosRepository
    {
        readonly HttpClient client;

        public TurnosRepository()
        {
            Conexion.RevisarConexion();

            // The HttpClient lives as long as the repository and is shared by both overloads.
            client = new HttpClient();
        }

        public List<Turno> Obtener(string planta)
        {
            Uri uri = new Uri(Conexion.ObtenerTurnosTurno);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "planta", planta }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Turno> turnos = Conexion.GetDatosZona<List<Turno>>(response);

                return turnos;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }

        /// <summary>
        /// Differs from the list overload only by clave and the endpoint. The reply must
        /// deserialize as one Turno object, not an array.
        /// </summary>
        public Turno Obtener(string planta, string clave)
        {
            Uri uri = new Uri(Conexion.ObtenerTurnoTurno);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "planta", planta },
                { "clave", clave }
            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                Turno turno = Conexion.GetDatosZona<Turno>(response);

                return turno;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
