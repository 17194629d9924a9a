// Stand-in for the HR web service's audits endpoint (Auditorias/GetAuditoriasD).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    public static partial class Rutas
    {
        /// <summary>
        /// Auditorias rows: empresa, planta, Tipo, aud_codigo, aud_descripcion, Niveles (the names
        /// the app reads).
        /// </summary>
        static void Auditorias(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            r["Auditorias/GetAuditoriasD"] = b => Lista(a.Filas("Auditorias").Where(d => Igual(d["empresa"], b["empresa"]) && Igual(d["planta"], b["planta"])));
        }
    }
}
