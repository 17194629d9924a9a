// Stand-in for the time clock's temperature endpoint (Reloj/Obtener) of the HR web service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    public static partial class Rutas
    {
        /// <summary>
        /// The clock is asked by its own company and clock (empresa, empresaReloj) and a filtro
        /// "yyyyMMdd|yyyyMMdd" (first and last day). Reloj rows: Empresa, EmpresaReloj, Fecha,
        /// URLazure, Temperatura, ID, Nombre, Mascarilla.
        /// </summary>
        static void Temperaturas(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            r["Reloj/Obtener"] = b =>
            {
                var dias = (Texto(b["filtro"]) ?? "").Split('|');
                if (dias.Length != 2 || !DateTime.TryParseExact(dias[0], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var de)
                    || !DateTime.TryParseExact(dias[1], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var hasta))
                    throw new Rechazo("Filtro no válido.");
                return Lista(a.Filas("Reloj").Where(t => Igual(t["Empresa"], b["empresa"]) && Igual(t["EmpresaReloj"], b["empresaReloj"])
                    && Fecha(t["Fecha"]).Date >= de && Fecha(t["Fecha"]).Date <= hasta));
            };
        }
    }
}
