namespace BrideLio.Portable
{
    /// <summary>
    /// A transport route; Rt_link is the page that tracks it.
    /// </summary>
    public class Ruta
    {
        public string Rt_id { get; set; }
        public string Rt_desc { get; set; }
        public string Rt_desc2 { get; set; }
        public string Rt_link { get; set; }
    }
}
