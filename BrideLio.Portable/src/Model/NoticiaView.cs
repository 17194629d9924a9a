namespace BrideLio.Portable
{
    /// <summary>
    /// A record that an employee (or user) viewed a news item.
    /// </summary>
    public class NoticiaView
    {
        public int Id { get; set; }
        public string Planta { get; set; }
        public string NumeroEmpleado { get; set; }
    }
}
