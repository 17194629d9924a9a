/*
 * Plain employee data with settable properties and no logic. Numero is a decimal and Avatar holds
 * raw image bytes.
 */
using System;

namespace BrideLio.Portable
{
    /// <summary>
    /// An employee record as the HR service sends it; Password is stored encrypted (Encrypt.Encripta).
    /// </summary>
    public class Empleado
    {
        public decimal Numero { get; set; }
        /// <summary>
        /// Holds whatever value is assigned; this class neither encrypts nor checks it.
        /// </summary>
        public string Password { get; set; }
        public string Correo { get; set; }
        public string Planta { get; set; }
        public string Categoria { get; set; }
        public string Area { get; set; }
        public string Departamento { get; set; }
        public string Puesto { get; set; }
        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Turno { get; set; }
        public string Ruta { get; set; }
        public EstatusPassword EstatusPassword { get; set; }
        public Estatus EstatusEmpleado { get; set; }
        /// <summary>
        /// UltimaActualizacionPwd and FechaNacimiento are DateTime.MinValue when they are not set.
        /// </summary>
        public DateTime UltimaActualizacionPwd { get; set; }
        public DateTime FechaNacimiento { get; set; }
        public byte[] Avatar { get; set; }
    }
}
