using System;

namespace BrideLio.Portable
{
    /// <summary>
    /// A plain (non-employee) user of a plant; Password is stored encrypted.
    /// </summary>
    public class Usuario
    {
        public string Clave { get; set; }
        public string Nombre { get; set; }
        public string Password { get; set; }
        public string Planta { get; set; }
        public EstatusPassword EstatusPassword { get; set; }
        public DateTime UltimaActualizacionPwd { get; set; }
        public byte[] Avatar { get; set; }
    }
}
