// Stand-in for the HR service's database: tables of JSON rows loaded from the seed file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace HrPortal
{
    /// <summary>
    /// The seed is one JSON object: "Empresa" (the only company served) and one array of rows per
    /// table (Plantas, Parametros, Empleados, Usuarios, Citas, Eventos, EventosView, Noticias,
    /// NoticiasView, Encuestas, Respuestas, Mensajes, MenuConfig, CumpleanosImg), plus the object
    /// "Versiones". Mail sent through the service is added to the table Correos.
    /// </summary>
    public class Almacen
    {
        readonly JsonObject datos;

        Almacen(JsonObject datos)
        {
            this.datos = datos;
        }

        public string Empresa => Texto(datos["Empresa"]);

        /// <summary>
        /// The service's own address once it listens, ending in "/" (for links to its files).
        /// </summary>
        public string Direccion { get; set; }

        public JsonNode this[string nombre] => datos[nombre];

        public static Almacen Cargar(string ruta) => new Almacen(JsonNode.Parse(File.ReadAllText(ruta)).AsObject());

        /// <summary>
        /// The rows of a table; a table the seed lacks starts empty.
        /// </summary>
        public JsonArray Tabla(string nombre)
        {
            if (datos[nombre] == null)
                datos[nombre] = new JsonArray();
            return datos[nombre].AsArray();
        }

        public IEnumerable<JsonObject> Filas(string tabla) => Tabla(tabla).Select(f => f.AsObject());

        public static string Texto(JsonNode valor) => valor == null ? null : valor.GetValueKind() == System.Text.Json.JsonValueKind.String ? valor.GetValue<string>() : valor.ToJsonString();

        /// <summary>
        /// A number sent as number or as text ("1001" and 1001.0 are the same employee).
        /// </summary>
        public static double Numero(JsonNode valor) => double.TryParse(Texto(valor), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : double.NaN;

        public static DateTime Fecha(JsonNode valor) => DateTime.Parse(Texto(valor), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

        public static bool Igual(JsonNode a, JsonNode b) => string.Equals(Texto(a), Texto(b), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Copies of rows for a reply (a row stays in its table).
        /// </summary>
        public static JsonArray Lista(IEnumerable<JsonObject> filas) => new JsonArray(filas.Select(f => f.DeepClone()).ToArray());
    }
}
