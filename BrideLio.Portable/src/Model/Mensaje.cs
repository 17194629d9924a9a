using System;

namespace BrideLio.Portable
{
    /// <summary>
    /// A chat message between two people of a plant.
    /// </summary>
    public class Mensaje
    {
        public int Id { get; set; }
        public string Planta { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Texto { get; set; }
        public DateTime Fecha { get; set; }
        public string Estatus { get; set; }
        public string Tipo { get; set; }
        public string Nombre { get; set; }
    }
}
