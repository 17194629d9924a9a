using System;

namespace BrideLio.Portable
{
    /// <summary>
    /// An application of an employee to a vacancy.
    /// </summary>
    public class Postulante
    {
        public string Planta { get; set; }
        public int VacanteId { get; set; }
        public double NumeroEmpleado { get; set; }
        public DateTime FechaAplicacion { get; set; }
        public string Comentario { get; set; }
        public EstatusPostulante Estatus { get; set; }
    }
}
