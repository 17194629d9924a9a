/*
 * A plain audit record with settable fields and no logic. Niveles is an int and the other fields
 * are strings.
 */
namespace BrideLio.Portable
{
    /// <summary>
    /// An audit of the plant.
    /// </summary>
    public class AuditoriaD
    {
        public string empresa { get; set; }
        public string planta { get; set; }
        public string Tipo { get; set; }
        public string aud_codigo { get; set; }
        public string aud_descripcion { get; set; }
        public int Niveles { get; set; }
    }
}
