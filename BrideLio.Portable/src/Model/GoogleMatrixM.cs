/*
 * Distance and time holder; CargaRutasDisponibles returns one without setting any property.
 */
namespace BrideLio.Portable.Model
{
    public class GoogleMatrixM
    {
        public double DistanciaValue { get; set; }
        public string Tiempo { get; set; }
        public string DistanciaString { get; set; }

    }
}
