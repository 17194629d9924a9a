using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace BrideLio.Portable
{
    /// <summary>
    /// Reads a Google encoded polyline: each coordinate is a zig-zag signed delta from the last
    /// one, in degrees times 1e5, written in 5-bit chunks (low first) plus 63, 0x20 meaning more.
    /// </summary>
    public static class PolylineHelper
    {
        public static IEnumerable<Position> Decode(string encoded)
        {
            int indice = 0, latitud = 0, longitud = 0;
            while (indice < encoded.Length)
            {
                latitud += Siguiente(encoded, ref indice);
                longitud += Siguiente(encoded, ref indice);
                yield return new Position(latitud / 1e5, longitud / 1e5);
            }
        }

        static int Siguiente(string encoded, ref int indice)
        {
            int resultado = 0, desplazamiento = 0, trozo;
            do
            {
                trozo = encoded[indice++] - 63;
                resultado |= (trozo & 0x1f) << desplazamiento;
                desplazamiento += 5;
            }
            while (trozo >= 0x20);
            return (resultado & 1) != 0 ? ~(resultado >> 1) : resultado >> 1;
        }
    }
}
