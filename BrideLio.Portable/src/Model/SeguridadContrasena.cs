namespace BrideLio.Portable
{
    /// <summary>
    /// The verdict of one password rule of the plant.
    /// </summary>
    public class SeguridadContrasena
    {
        public bool EsValido { get; set; }
        public string Causa { get; set; }
    }
}
