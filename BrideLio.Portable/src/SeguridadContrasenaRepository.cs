/*
 * Checks a password for the plant in session by posting App.Empresa, clavePlantaSesion and the
 * password as JSON to Conexion.ValidarContrasenaAgregarOModificar. It returns the
 * List<SeguridadContrasena> built from a 2xx reply, or throws otherwise.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BrideLio.Portable
{
    public class SeguridadContrasenaRepository
    {
        readonly HttpClient client;

        public SeguridadContrasenaRepository()
        {
            Conexion.RevisarConexion();

            client = new HttpClient();
        }

        public List<SeguridadContrasena> ValidarContrasenaAgregarOModificar(string clavePlantaSesion, string contrasena)
        {
            Uri uri = new Uri(Conexion.ValidarContrasenaAgregarOModificar);

            var parametros = new Dictionary<string, object>
            {
                { "empresa", App.Empresa },
                { "clavePlantaSesion", clavePlantaSesion },
                { "contrasena", contrasena }

            };

            var parametrosJson = JsonConvert.SerializeObject(parametros);

            StringContent content = new StringContent(parametrosJson, System.Text.Encoding.UTF8, "application/json");
            var response = client.PostAsync(uri, content).Result;

            // A 2xx reply yields a list, held in a local named plantas that contains
            // SeguridadContrasena items.
            if (response.IsSuccessStatusCode)
            {
                List<SeguridadContrasena> plantas = Conexion.GetDatosZona<List<SeguridadContrasena>>(response);

                return plantas;
            }
            else
            {
                var error = string.Format("Error de conexión: {0}", response);

                throw new Exception(error);
            }
        }
    }
}
