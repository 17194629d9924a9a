/*
 * Fetches the vacancies for a plant and employee on a given date and prepares each one for
 * display. The request carries the company, plant, employee number and date. After a success
 * status and a true Response flag in the Data envelope, the list comes from Conexion.GetDatosZona.
 * Each vacancy then gets button text, a color and visibility flags derived from its own fields and
 * from App state.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public class VacantesRepository
    {
        private readonly HttpClient client;

        public VacantesRepository()
        {
            Conexion.RevisarConexion();
            client = new HttpClient();
        }

        public List<Vacante> GetVacantes(string plantaClave, double numEmpleado, DateTime hoy)
        {
            var url = new Uri(Conexion.ObtenerVacantes);

            var body = new Dictionary<string, object> { { "empresa", App.Empresa }, { "plantaClave", plantaClave }, { "numEmpleado", numEmpleado }, { "hoy", hoy } };

            var jsonString = JsonConvert.SerializeObject(body);
            var body2 = new StringContent(jsonString, Encoding.UTF8, "application/json");

            var response = client.PostAsync(url, body2).Result;
            if (response.IsSuccessStatusCode)
            {
                var content = response.Content.ReadAsStringAsync().Result;
                Data data = JsonConvert.DeserializeObject<Data>(content);
                if (data.Response)
                {
                    var datos = Conexion.GetDatosZona<List<Vacante>>(response);

                    foreach (var vacante in datos)
                    {
                        // The theme color is read from the application resource dictionary and
                        // cast to Color, once per vacancy.
                        Color colorThemePrincipal = (Color)App.Diccionario["ColorTema10"];
                        // The button text is copied from Planta, and "Cancelado" is rewritten as
                        // "Aplicar".
                        vacante.Boton = vacante.Planta;
                        if (vacante.Boton == "Cancelado")
                            vacante.Boton = "Aplicar";

                        // A button reading "Aplicar", including a former "Cancelado", gets
                        // ColorTema10. "No Aprobado" ends up Red because the check below overrides
                        // OrangeRed, and any other text stays OrangeRed.
                        if (vacante.Boton == "Aplicar")
                            vacante.Color = colorThemePrincipal;
                        else
                            vacante.Color = Color.OrangeRed;

                        if (vacante.Boton == "No Aprobado")
                            vacante.Color = Color.Red;

                        // The button shows only when the stored employee number is nonzero, and
                        // the comment shows only when ComentarioEstatus has non-blank text.
                        vacante.IsVisibleBoton = App.DPreferencias.NumeroEmpleado != 0;
                        vacante.VibleComentario = !string.IsNullOrWhiteSpace(vacante.ComentarioEstatus);
                    }
                    return datos;
                }
                else
                {
                    throw new Exception(data.Error);
                }


            }
            else
            {
                var error = $"Error de conexión: {response}";
                throw new Exception(error);
            }
        }
    }
}
