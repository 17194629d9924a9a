namespace BrideLio.Portable
{
    /// <summary>
    /// A row of a plant's parameter table (tabla, Codigo). Parametro3 is numeric: attempts, days, sizes.
    /// </summary>
    public class Parametro
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Parametro1 { get; set; }
        public string Parametro2 { get; set; }
        public double Parametro3 { get; set; }
    }
}
