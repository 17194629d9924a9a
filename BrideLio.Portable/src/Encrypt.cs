/*
 * Static helpers that pass a string through a new SecurityController per call, always with the
 * same fixed MASTER_KEY.
 */
namespace BrideLio.Portable
{
    public static class Encrypt
    {
        private static readonly string MASTER_KEY = "YOUR_MASTER_KEY";

        public static string Encripta(string cadenaOriginal)
        {
            SecurityController encriptador = new SecurityController();

            string cadenaEncriptada = encriptador.Encrypt(MASTER_KEY, cadenaOriginal);
            // A null result becomes an empty string here, while Desencripta keeps null, so the two
            // methods report failure with different values.
            if (cadenaEncriptada == null) return "";

            return cadenaEncriptada;
        }

        public static string Desencripta(string cadenaEncriptada)
        {
            SecurityController encriptador = new SecurityController();

            string cadenaDesencriptada = encriptador.Decrypt(MASTER_KEY, cadenaEncriptada);
            if (cadenaDesencriptada == null) return null;

            return cadenaDesencriptada;
        }
    }


}
