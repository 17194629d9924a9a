// Stand-in for the HR web service's news, news views and suggestion endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    public static partial class Rutas
    {
        static void Noticias(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            r["Noticia/ObtenerImagenesForSize"] = b => ImagenDe(Archivo(a, "noticias", b["imagen"]?["URL"]), b["imagen"]);

            // News: the plant's items published for the audience, newest first.
            bool Visto(JsonObject n, JsonNode quien) => a.Filas("NoticiasView").Any(v => Mismo(v["Id"], n["Id"]) && Mismo(v["NumeroEmpleado"], quien));
            IEnumerable<JsonObject> Vigentes(JsonObject b, DateTime fecha) => Publicados(a, "Noticias", b, fecha).OrderByDescending(n => Fecha(n["FechaInicioPublicacion"]));
            IEnumerable<JsonObject> Categoria(JsonObject b, DateTime fecha) => Vigentes(b, fecha).Where(n => Igual(n["Etiqueta"], b["filtro"]));
            r["Noticia/Obtener"] = b => Lista(Vigentes(b, DateTime.Now));
            r["Noticia/ObtenerCategoria"] = b => Lista(Categoria(b, DateTime.Now));
            r["Noticia/SinContestarCategoria"] = b => Categoria(b, Fecha(b["fecha"])).Count(n => !Visto(n, b["numEmpleado"]));
            r["Noticia/ObtenerUltimaNoticias"] = b => Lista(Vigentes(b, Fecha(b["fecha"])).Where(n => !Visto(n, b["numero"])));

            r["NoticiaView/Count"] = b => a.Filas("NoticiasView").Count(v => Igual(v["Planta"], b["planta"]) && Mismo(v["Id"], b["id"]));
            r["NoticiaView/Obtener"] = b =>
            {
                var ids = Vigentes(b, DateTime.Now).Select(n => Numero(n["Id"])).ToHashSet();
                return Lista(a.Filas("NoticiasView").Where(v => Igual(v["Planta"], b["plantaClave"]) && ids.Contains(Numero(v["Id"]))));
            };
            // One view per person and item: the list and the detail page both record the item opened.
            r["NoticiaView/Agregar"] = b =>
            {
                var vista = b["noticiaView"] ?? throw new Rechazo("Vista vacia.");
                if (!a.Filas("Noticias").Any(n => Igual(n["Planta"], vista["Planta"]) && Mismo(n["Id"], vista["Id"])))
                    throw new Rechazo("Noticia no registrada.");
                if (!a.Filas("NoticiasView").Any(v => Igual(v["Planta"], vista["Planta"]) && Mismo(v["Id"], vista["Id"]) && Mismo(v["NumeroEmpleado"], vista["NumeroEmpleado"])))
                    a.Tabla("NoticiasView").Add(Copiar(vista, new JsonObject(), "Id", "Planta", "NumeroEmpleado"));
                return null;
            };

            // Suggestions and complaints of one employee; the reply (Respuesta) is written by HR.
            JsonObject Sugerencia(JsonNode planta, JsonNode id) => a.Filas("Sugerencias").FirstOrDefault(s => Igual(s["Planta"], planta) && Mismo(s["ID"], id)) ?? throw new Rechazo("Sugerencia no registrada.");
            r["Sugerencia/ObtenerPorEmpleado"] = b => Lista(a.Filas("Sugerencias").Where(s => Igual(s["Planta"], b["plantaClave"]) && Mismo(s["NumeroEmpleado"], b["numeroEmpleado"])).OrderByDescending(s => Fecha(s["FechaCaptura"])));
            r["Sugerencia/Agregar"] = b =>
            {
                var nueva = new JsonObject { ["ID"] = (int)a.Filas("Sugerencias").Select(s => Numero(s["ID"])).DefaultIfEmpty(0).Max() + 1, ["Respuesta"] = null };
                a.Tabla("Sugerencias").Add(Copiar(b["sugerencia"] ?? throw new Rechazo("Sugerencia vacia."), nueva, "Planta", "NumeroEmpleado", "Area", "Categoria", "Departamento", "Puesto", "Tipo", "Comentario", "FechaCaptura"));
                return null;
            };
            r["Sugerencia/ModificarSugerencia"] = b => Sin(Copiar(b["sugerencia"], Sugerencia(b["sugerencia"]?["Planta"], b["sugerencia"]?["ID"]), "Tipo", "Comentario", "FechaCaptura"));
            r["Sugerencia/Eliminar"] = b =>
            {
                a.Tabla("Sugerencias").Remove(Sugerencia(b["plantaClave"], b["idSugerencia"]));
                return null;
            };

            Encuestas(r, a);
        }

        /// <summary>
        /// Rows of the plant published at fecha (FechaInicioPublicacion, optional FechaFinPublicacion)
        /// for the request's categoria, area, depto and puesto (an empty ParaCategoria, ParaArea,
        /// ParaDepto or ParaPuesto is everyone).
        /// </summary>
        static IEnumerable<JsonObject> Publicados(Almacen a, string tabla, JsonObject b, DateTime fecha)
        {
            bool Para(JsonObject f, string campo, string llave) => string.IsNullOrEmpty(Texto(f[campo])) || Igual(f[campo], b[llave]);
            return a.Filas(tabla).Where(f => Igual(f["Planta"], b["plantaClave"])
                && Para(f, "ParaCategoria", "categoria") && Para(f, "ParaArea", "area") && Para(f, "ParaDepto", "depto") && Para(f, "ParaPuesto", "puesto")
                && Fecha(f["FechaInicioPublicacion"]) <= fecha && (f["FechaFinPublicacion"] == null || Fecha(f["FechaFinPublicacion"]) >= fecha));
        }

        /// <summary>
        /// The picture asked for (ID, URL) with the stored file's bytes (served at the size stored).
        /// </summary>
        static JsonNode ImagenDe(JsonObject archivo, JsonNode imagen)
        {
            if (archivo == null)
                throw new Rechazo("Imagen no encontrada.");
            return new JsonObject { ["ID"] = imagen["ID"]?.DeepClone(), ["URL"] = imagen["URL"]?.DeepClone(), ["Datos"] = archivo["Imagen"]?.DeepClone() };
        }
    }
}
