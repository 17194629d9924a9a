namespace BrideLio.Portable
{
    /// <summary>
    /// The last known position of a transport truck.
    /// </summary>
    public class Coordenadas
    {
        public string IdCamion { get; set; }
        public string LatitudOrigen { get; set; }
        public string LongitudOrigen { get; set; }
    }
}
