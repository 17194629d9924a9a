// Stand-in for the HR web service's vacancy and application endpoints (Vacante/*, Postulante/*).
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
        /// What the app shows on a vacancy's button, by the person's application: none "Aplicar",
        /// A (active) "Cancelar", C (withdrawn) "Cancelado", N (turned down by HR) "No Aprobado".
        /// </summary>
        static readonly Dictionary<string, string> EstadoPostulacion = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["A"] = "Cancelar",
            ["C"] = "Cancelado",
            ["N"] = "No Aprobado"
        };

        /// <summary>
        /// Vacantes rows: Id, Planta, Puesto, Descripcion, Requerimientos, FechaInicioPublicacion,
        /// optional FechaFinPublicacion, Estatus (EstatusVacante, 0 open). Postulantes rows: Planta,
        /// VacanteId, NumeroEmpleado, FechaAplicacion, Comentario, Estatus (A/C/N), ComentarioEstatus
        /// (HR's remark).
        /// </summary>
        static void Vacantes(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            JsonObject Postulacion(JsonNode planta, JsonNode vacante, JsonNode numero) => a.Filas("Postulantes")
                .FirstOrDefault(p => Igual(p["Planta"], planta) && Mismo(p["VacanteId"], vacante) && Mismo(p["NumeroEmpleado"], numero));
            JsonObject PostulacionExistente(JsonObject b) => Postulacion(b["pta"], b["vac_id"], b["ep_num"]) ?? throw new Rechazo("No existe la postulación.");

            // The open vacancies of the plant published on hoy; Planta carries this person's state.
            r["Vacante/Obtener"] = b =>
            {
                var hoy = Fecha(b["hoy"]);
                var lista = new JsonArray();
                foreach (var v in a.Filas("Vacantes").Where(v => Igual(v["Planta"], b["plantaClave"]) && Numero(v["Estatus"]) == 0
                    && Fecha(v["FechaInicioPublicacion"]) <= hoy && (v["FechaFinPublicacion"] == null || Fecha(v["FechaFinPublicacion"]) >= hoy)))
                {
                    var fila = v.DeepClone().AsObject();
                    var p = Postulacion(v["Planta"], v["Id"], b["numEmpleado"]);
                    fila["Planta"] = p == null ? "Aplicar" : EstadoPostulacion[Texto(p["Estatus"])];
                    fila["ComentarioEstatus"] = p?["ComentarioEstatus"]?.DeepClone();
                    lista.Add(fila);
                }
                return lista;
            };
            r["Postulante/Agregar"] = b =>
            {
                if (!a.Filas("Vacantes").Any(v => Igual(v["Planta"], b["pta"]) && Mismo(v["Id"], b["vac_id"]) && Numero(v["Estatus"]) == 0))
                    throw new Rechazo("La vacante no está disponible.");
                if (Postulacion(b["pta"], b["vac_id"], b["ep_num"]) != null)
                    throw new Rechazo("Ya existe una postulación a esta vacante.");
                a.Tabla("Postulantes").Add(new JsonObject
                {
                    ["Planta"] = b["pta"]?.DeepClone(),
                    ["VacanteId"] = b["vac_id"]?.DeepClone(),
                    ["NumeroEmpleado"] = b["ep_num"]?.DeepClone(),
                    ["FechaAplicacion"] = b["fecha_apl"]?.DeepClone(),
                    ["Comentario"] = b["comentario"]?.DeepClone(),
                    ["Estatus"] = b["estatus"]?.DeepClone(),
                    ["ComentarioEstatus"] = null
                });
                return null;
            };
            r["Postulante/CambiarEstatus"] = b =>
            {
                var p = PostulacionExistente(b);
                if (Texto(p["Estatus"]) == "N")
                    throw new Rechazo("La postulación no fue aprobada.");
                p["Estatus"] = b["estatus"]?.DeepClone();
                p["Comentario"] = b["comentario"]?.DeepClone();
                return null;
            };
        }
    }
}
