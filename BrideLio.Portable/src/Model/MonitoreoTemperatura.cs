/*
 * One time-clock reading as the service sends it. ColorFondo is JsonIgnore and is set on the
 * client by TemperaturasVM from the temperature.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// A temperature reading of the time clock.
    /// </summary>
    public class MonitoreoTemperatura
    {
        public DateTime Fecha { get; set; }
        public string URLazure { get; set; }
        public double Temperatura { get; set; }
        public int ID { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// TemperaturasVM counts only "Si" (trimmed, any case) as with mask, and a blank value as
        /// unknown.
        /// </summary>
        public string Mascarilla { get; set; }
        [JsonIgnore]
        public Color ColorFondo { get; set; }
    }
}
