namespace BrideLio.Portable
{
    /// <summary>
    /// A kind of document employees can request.
    /// </summary>
    public class TipoDoc
    {
        public string Clave { get; set; }
        public string Descripcion { get; set; }
        public Estatus Estatus { get; set; }
    }
}
