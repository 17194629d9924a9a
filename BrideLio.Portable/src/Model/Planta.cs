namespace BrideLio.Portable
{
    /// <summary>
    /// A plant of the company; Clave is the key every other call sends.
    /// </summary>
    public class Planta
    {
        public string Clave { get; set; }
        public string Nombre { get; set; }
    }
}
