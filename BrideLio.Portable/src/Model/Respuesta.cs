/*
 * One answer row as sent to the service. It copies the person's plant, area, category, department
 * and job alongside the answer, and it carries a Pregunta's four choice flags and open text under
 * the same names.
 */
using System;

namespace BrideLio.Portable
{
    /// <summary>
    /// One answer of one person to one question; ID is the survey.
    /// </summary>
    public class Respuesta
    {
        public int ID { get; set; }
        public int IDPregunta { get; set; }
        public string Planta { get; set; }
        public string Area { get; set; }
        public string Categoria { get; set; }
        public string Depto { get; set; }
        public string Puesto { get; set; }
        /// <summary>
        /// NumeroEmpleado is a string here, while Preferencias holds it as a double.
        /// </summary>
        public string NumeroEmpleado { get; set; }
        public DateTime FechaCaptura { get; set; }
        public bool RespuestaMultiple1 { get; set; }
        public bool RespuestaMultiple2 { get; set; }
        public bool RespuestaMultiple3 { get; set; }
        public bool RespuestaMultiple4 { get; set; }
        public string RespuestaAbierta { get; set; }
    }
}
