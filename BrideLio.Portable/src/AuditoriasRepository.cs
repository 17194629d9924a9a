/*
 * Fetches a plant's AuditoriaD list from a remote endpoint by posting JSON and blocking until the
 * reply arrives. The constructor runs Conexion.RevisarConexion before creating its HttpClient.
 * GetAuditoriasD sends App.Empresa with the given plant and hands a successful response to
 * Conexion.GetDatosZona for parsing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BrideLio.Portable
{
    public class AuditoriasRepository
    {
        private readonly HttpClient client;

        public AuditoriasRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        public List<AuditoriaD> GetAuditoriasD(string planta)
        {

            var uri = new Uri(Conexion.AuditoriasGetAuditoriasD);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "planta", planta } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<AuditoriaD> auditorias = Conexion.GetDatosZona<List<AuditoriaD>>(response);

                return auditorias;
            }
            else
            {

                string msg = string.Format("Error de conexión: {0}", response);
                // Any non-success status becomes a plain Exception whose message embeds the
                // response's ToString text.
                throw new Exception(msg);

            }


        }

    }
}
