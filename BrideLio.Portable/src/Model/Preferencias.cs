using System;
using SQLite;

namespace BrideLio.Portable
{
    /// <summary>
    /// The one local row of preferences (DDatabase): the session's plant and person, screen state
    /// and the server clock offset. NumeroEmpleado 0 means a plain user.
    /// </summary>
    public class Preferencias
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Planta { get; set; }
        public string PlantaOrg { get; set; }
        public string Usuario { get; set; }
        /// <summary>
        /// Encrypted with Encrypt.Encripta.
        /// </summary>
        public string Password { get; set; }
        public string Nombre { get; set; }
        public string Categoria { get; set; }
        public string Area { get; set; }
        public string Depto { get; set; }
        public string Puesto { get; set; }
        public string Turno { get; set; }
        public string Ruta { get; set; }
        public string UOpcion { get; set; }
        public string NombreAvatar { get; set; }
        public double NumeroEmpleado { get; set; }
        public bool Login { get; set; }
        public bool UsaHoraServer { get; set; }
        public bool SetOffset { get; set; }
        public DateTime FechaRevPassword { get; set; }
        public DateTime UCtOffset { get; set; }
        public double OffSet { get; set; }
        public byte[] LogoBlanco { get; set; }
        public byte[] Regresar { get; set; }
        public byte[] Avatar { get; set; }
    }
}
