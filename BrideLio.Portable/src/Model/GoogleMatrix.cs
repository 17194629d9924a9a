using System.Collections.Generic;

namespace BrideLio.Portable
{
    /// <summary>
    /// Reply of the Google distance matrix: one row per origin, one element per destination.
    /// </summary>
    public class GoogleMatrix
    {
        public List<Row> Rows { get; set; }

        public class Row
        {
            public List<Element> Elements { get; set; }
        }

        public class Element
        {
            public Valor Distance { get; set; }
            public Valor Duration { get; set; }
        }

        /// <summary>
        /// Value in metres or seconds, and the same as text ("2.5 km", "6 mins").
        /// </summary>
        public class Valor
        {
            public string Text { get; set; }
            public int Value { get; set; }
        }
    }
}
