namespace BrideLio.Portable
{
    /// <summary>
    /// A picture asked of the service by URL; Datos holds its bytes (Base64 in JSON).
    /// </summary>
    public class Imagen
    {
        public int ID { get; set; }
        public string URL { get; set; }
        public byte[] Datos { get; set; }
    }
}
