/*
 * Contract for the map service: a Distance Matrix lookup (null on failure in
 * GoogleMapsApiService), drawing a route and pins on a MapWithIconControl, and choosing the zoom
 * mode through SetTipo.
 */
using BrideLio.Portable.Model;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace BrideLio.Portable.ServiciosGoogle
{
    public interface IGoogleMapsApiService
    {

        Task<GoogleMatrix> Calculardistanciatiempo(string origen, string destino);
        Task<GoogleMatrixM> CargaRutasDisponibles(string idCamion, string porigen, string pdestino, string seguir, string tiempo, MapWithIconControl map, bool seleccionarRuta, int distanciavalor, bool poner);
        void SetTipo(string tipo);
    }
}
