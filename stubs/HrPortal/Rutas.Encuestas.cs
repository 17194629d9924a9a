// Stand-in for the HR web service's survey endpoints: surveys, their questions, answers and approvals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    public static partial class Rutas
    {
        static void Encuestas(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            bool Contestada(JsonObject e, JsonNode quien) => a.Filas("Respuestas").Any(x => Mismo(x["ID"], e["ID"]) && Mismo(x["NumeroEmpleado"], quien));

            // The surveys published for the audience at fecha; Categoria "S" when this person answered it.
            r["Encuesta/Obtener"] = b => new JsonArray(Publicados(a, "Encuestas", b, Fecha(b["fecha"])).Select(e =>
            {
                var copia = e.DeepClone().AsObject();
                copia["Categoria"] = Contestada(e, b["numEmpleado"]) ? "S" : "N";
                return (JsonNode)copia;
            }).ToArray());
            // HR's decisions on this person's answers, the latest first: date -> accepted.
            r["Encuesta/ObtenerAprobacion"] = b =>
            {
                var decisiones = new JsonObject();
                foreach (var d in a.Filas("Aprobaciones").Where(d => Igual(d["Planta"], b["plantaClave"]) && Mismo(d["IDEncuesta"], b["idEncuesta"]) && Mismo(d["NumeroEmpleado"], b["numEmpleado"])).OrderByDescending(d => Fecha(d["Fecha"])))
                    decisiones[Texto(d["Fecha"])] = d["Aceptado"]?.DeepClone();
                return decisiones;
            };
            r["Encuesta/ObtenerImagenesForSize"] = b => ImagenDe(a.Filas("Imagenes").FirstOrDefault(i => Igual(i["Contenedor"], "encuestas") && Igual(i["Url"], b["imagen"]?["URL"])), b["imagen"]);

            r["Pregunta/Obtener"] = b => Lista(a.Filas("Preguntas").Where(p => Igual(p["Planta"], b["plantaClave"]) && Mismo(p["IDEncuesta"], b["idEncuesta"])).OrderBy(p => Numero(p["NumeroPregunta"])));
            // This person's answers to the survey captured up to fecha.
            r["Respuestas/Obtener"] = b => Lista(a.Filas("Respuestas").Where(x => Igual(x["Planta"], b["plantaClave"]) && Mismo(x["ID"], b["idEncuesta"])
                && Mismo(x["NumeroEmpleado"], b["numeroEmpleado"]) && Fecha(x["FechaCaptura"]) <= Fecha(b["fecha"])));
            // One row per question (ID is the survey); a question answered again replaces its row.
            // Every answer must be to a question of the survey, else nothing is saved.
            r["Respuestas/Agregar"] = b =>
            {
                var respuestas = (b["respuestas"] as JsonArray ?? throw new Rechazo("Sin respuestas.")).Select(x => x.AsObject()).ToList();
                if (respuestas.Any(x => !a.Filas("Preguntas").Any(p => Igual(p["Planta"], x["Planta"]) && Mismo(p["IDEncuesta"], x["ID"]) && Mismo(p["ID"], x["IDPregunta"]))))
                    throw new Rechazo("Pregunta no registrada.");
                foreach (var x in respuestas)
                {
                    foreach (var vieja in a.Filas("Respuestas").Where(v => Igual(v["Planta"], x["Planta"]) && Mismo(v["ID"], x["ID"]) && Mismo(v["IDPregunta"], x["IDPregunta"]) && Mismo(v["NumeroEmpleado"], x["NumeroEmpleado"])).ToList())
                        a.Tabla("Respuestas").Remove(vieja);
                    a.Tabla("Respuestas").Add(x.DeepClone());
                }
                return null;
            };
        }
    }
}
