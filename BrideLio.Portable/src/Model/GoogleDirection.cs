using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrideLio.Portable
{
    /// <summary>
    /// Reply of the Google directions service; each route carries its encoded polyline.
    /// </summary>
    public class GoogleDirection
    {
        public List<Route> Routes { get; set; }

        public class Route
        {
            [JsonProperty("overview_polyline")]
            public Polyline OverviewPolyline { get; set; }
        }

        public class Polyline
        {
            public string Points { get; set; }
        }
    }
}
