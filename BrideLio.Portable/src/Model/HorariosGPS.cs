using System;

namespace BrideLio.Portable
{
    /// <summary>
    /// A weekday time window in which the transport GPS may be opened.
    /// </summary>
    public class HorariosGPS
    {
        public DiasSemana Hr_dia { get; set; }
        public DateTime Hr_ini { get; set; }
        public DateTime Hr_fin { get; set; }
        public string Hr_planta { get; set; }
    }
}
