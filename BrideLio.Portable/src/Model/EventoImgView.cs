namespace BrideLio.Portable
{
    /// <summary>
    /// A rating (Vistas 0-3) or download of one picture of an event by one person.
    /// </summary>
    public class EventoImgView
    {
        public int EventoId { get; set; }
        public string NumEmpleado { get; set; }
        public string Planta { get; set; }
        public int Vistas { get; set; }
        public bool Descarga { get; set; }
        public int EventoImgId { get; set; }
    }
}
