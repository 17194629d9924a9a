namespace BrideLio.Portable
{
    /// <summary>
    /// A view (0) or rating (1-3) of an event by one person.
    /// </summary>
    public class EventoView
    {
        public int Id { get; set; }
        public string NumeroEmpleado { get; set; }
        public string Planta { get; set; }
        public int View { get; set; }
    }
}
