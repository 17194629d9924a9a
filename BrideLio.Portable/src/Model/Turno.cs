namespace BrideLio.Portable
{
    /// <summary>
    /// A work shift of the plant.
    /// </summary>
    public class Turno
    {
        public string Tn_id { get; set; }
        public string Tn_desc { get; set; }
    }
}
