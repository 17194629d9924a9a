using System;

namespace BrideLio.Portable
{
    /// <summary>
    /// An appointment of an employee with a staff user; it has no Id, Planta, Usuario, Inicio and NumeroEmpleado name it.
    /// </summary>
    public class Cita
    {
        public int Duracion { get; set; }
        public EstatusCita Estatus { get; set; }
        public DateTime Inicio { get; set; }
        public string Nombre { get; set; }
        public string Nota { get; set; }
        public string Planta { get; set; }
        public string Usuario { get; set; }
        public double NumeroEmpleado { get; set; }
        public string Tipo { get; set; }
        public string Titulo { get; set; }
        public string SubTitulo { get; set; }
    }
}
