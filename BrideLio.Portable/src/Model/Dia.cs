using System;
using System.Collections.Generic;

namespace BrideLio.Portable
{
    /// <summary>
    /// A weekday of a staff calendar: working or not, its hours and its breaks (start to end).
    /// </summary>
    public class Dia
    {
        public DayOfWeek DiaSemana { get; set; }
        public bool Habil { get; set; }
        public TimeSpan Inicio { get; set; }
        public TimeSpan Fin { get; set; }
        public Dictionary<TimeSpan, TimeSpan> Descansos { get; set; }
    }
}
