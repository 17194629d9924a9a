/*
 * Fetches a plant's Coordenadas list from a remote endpoint by posting JSON with App.Empresa and
 * the plant, then blocking on the reply. The constructor runs Conexion.RevisarConexion before
 * creating the HttpClient. A successful reply is parsed by Conexion.GetDatosZona, and any other
 * status throws with the response's text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BrideLio.Portable
{
    public class CoordenadasRepository
    {
        private readonly HttpClient client;

        public CoordenadasRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }


        public List<Coordenadas> Obtener(string planta)
        {

            var uri = new Uri(Conexion.ObtenerCoordenadas);
            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "planta", planta } };

            var json = JsonConvert.SerializeObject(body);

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, content).Result;

            if (response.IsSuccessStatusCode)
            {
                List<Coordenadas> coordenadas = Conexion.GetDatosZona<List<Coordenadas>>(response);

                return coordenadas;
            }
            else
            {

                string msg = string.Format("Error de conexión: {0}", response);
                throw new Exception(msg);

            }


        }

    }
}
