// Stand-in for the HR web service's event paths: events, their photo galleries, and each person's views and ratings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    /// <summary>
    /// An event (Eventos: Id, Planta, Titulo, FechaInicioPublicacion, optional FechaFinPublicacion and
    /// Descripcion, ParaCategoria/ParaArea/ParaDepto/ParaPuesto) has its photos in EventosImg (Id,
    /// EventoId, Nombre, URLText, Descripcion, Imagen in base64); a photo's Row is its place by Id
    /// within the event, from 1. One row per person (an employee number or a user name) keeps the
    /// person's view of an event (EventosView.View: 0 seen, 1 Bueno, 2 Regular, 3 Malo) and of a photo
    /// (EventosImgView.Vistas, and Descarga once downloaded). The photos are files of the container
    /// "eventos" of the file store (UrlArchivo).
    /// </summary>
    public static partial class Rutas
    {
        static readonly string[] Calificaciones = { "Opinion", "Bueno", "Regular", "Malo" };

        static void Eventos(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            JsonObject Evento(JsonNode planta, JsonNode id) => a.Filas("Eventos").FirstOrDefault(e => Igual(e["Planta"], planta) && Mismo(e["Id"], id)) ?? throw new Rechazo("Evento no registrado.");
            IEnumerable<JsonObject> Fotos(JsonNode evento) => a.Filas("EventosImg").Where(f => Mismo(f["EventoId"], evento)).OrderBy(f => Numero(f["Id"]));
            IEnumerable<JsonObject> VistasFoto(JsonNode foto) => a.Filas("EventosImgView").Where(v => Mismo(v["EventoImgId"], foto));
            string Url(string contenedor, string archivo) => string.IsNullOrWhiteSpace(archivo) ? throw new Rechazo("Archivo no indicado.") : UrlArchivo(a, contenedor, archivo);
            JsonObject Registro(string tabla, Func<JsonObject, bool> cual, Func<JsonObject> nueva)
            {
                var fila = a.Filas(tabla).FirstOrDefault(cual);
                if (fila == null)
                    a.Tabla(tabla).Add(fila = nueva());
                return fila;
            }

            // The person's rows and everyone's counts of a row of views; the person's own rating, -1 when unseen.
            int Contar(JsonObject fila, List<JsonObject> vistas, string valor, string quien, JsonNode persona)
            {
                for (int v = 1; v <= 3; v++)
                    fila[Calificaciones[v]] = vistas.Count(f => Numero(f[valor]) == v);
                fila["Click"] = vistas.Count;
                var propia = vistas.FirstOrDefault(f => Mismo(f[quien], persona));
                int mia = propia == null ? -1 : (int)Numero(propia[valor]);
                fila["ImgLike"] = mia > 0 ? "Pop" + Calificaciones[mia] + ".png" : "Like.png";
                fila["TextoLike"] = Calificaciones[Math.Max(mia, 0)];
                return mia;
            }

            // The event's title row (Row 0, Id the event's) when the range starts at the first photo, then
            // the photos whose Row is in [inicio, fin] (all of them when inicio is negative).
            JsonNode Galeria(JsonObject b, int inicio, int fin)
            {
                var evento = Evento(b["plantaClave"], b["eventoid"]);
                var filas = new JsonArray();
                if (inicio <= 1)
                {
                    var titulo = new JsonObject { ["Id"] = evento["Id"].DeepClone(), ["EventoId"] = evento["Id"].DeepClone(), ["Row"] = 0, ["IsVisibleImage"] = false, ["IsVisibleTitulo"] = true, ["Titulo"] = evento["Titulo"]?.DeepClone(), ["Descripcion"] = evento["Descripcion"]?.DeepClone() };
                    titulo["Seleccion"] = Math.Max(0, Contar(titulo, a.Filas("EventosView").Where(v => Mismo(v["Id"], evento["Id"])).ToList(), "View", "NumeroEmpleado", b["numEmpleado"]));
                    filas.Add(titulo);
                }
                int row = 0;
                foreach (var foto in Fotos(evento["Id"]))
                {
                    if (++row < inicio || inicio >= 0 && row > fin)
                        continue;
                    var fila = new JsonObject { ["Id"] = foto["Id"].DeepClone(), ["EventoId"] = evento["Id"].DeepClone(), ["Row"] = row, ["IsVisibleImage"] = true, ["IsVisibleTitulo"] = false, ["Titulo"] = evento["Titulo"]?.DeepClone(), ["Nombre"] = foto["Nombre"]?.DeepClone(), ["URLText"] = foto["URLText"]?.DeepClone(), ["Descripcion"] = foto["Descripcion"]?.DeepClone() };
                    if (Texto(b["images"]) == "true")
                        fila["URLBytee"] = Url("eventos", Texto(foto["URLText"]));
                    var vistas = VistasFoto(foto["Id"]).ToList();
                    fila["Seleccion"] = Math.Max(0, Contar(fila, vistas, "Vistas", "NumEmpleado", b["numEmpleado"]));
                    fila["Descarga"] = vistas.Count(v => Texto(v["Descarga"]) == "true");
                    filas.Add(fila);
                }
                return filas;
            }

            JsonNode Imagen(JsonObject b)
            {
                var foto = a.Filas("EventosImg").FirstOrDefault(f => Mismo(f["Id"], b["imagen"]?["ID"]) && Igual(f["URLText"], b["imagen"]?["URL"])) ?? throw new Rechazo("Imagen no registrada.");
                return new JsonObject { ["ID"] = foto["Id"].DeepClone(), ["URL"] = foto["URLText"].DeepClone(), ["Datos"] = foto["Imagen"]?.DeepClone() };
            }

            // The plant's events published at fecha for the person's category, area, department and
            // position (an empty Para* is everyone), newest first, with the person's view of each.
            r["EventoClick/Obtener"] = b =>
            {
                var fecha = Fecha(b["fecha"]);
                bool Para(JsonObject f, string campo, string llave) => string.IsNullOrEmpty(Texto(f[campo])) || Igual(f[campo], b[llave]);
                var eventos = new JsonArray();
                foreach (var e in a.Filas("Eventos").Where(f => Igual(f["Planta"], b["plantaClave"])
                    && Para(f, "ParaCategoria", "categoria") && Para(f, "ParaArea", "area") && Para(f, "ParaDepto", "depto") && Para(f, "ParaPuesto", "puesto")
                    && Fecha(f["FechaInicioPublicacion"]) <= fecha && (f["FechaFinPublicacion"] == null || Fecha(f["FechaFinPublicacion"]) >= fecha)).OrderByDescending(f => Fecha(f["FechaInicioPublicacion"])))
                {
                    var fotos = Fotos(e["Id"]).ToList();
                    var evento = new JsonObject { ["Id"] = e["Id"].DeepClone(), ["Planta"] = e["Planta"].DeepClone(), ["Titulo"] = e["Titulo"]?.DeepClone(), ["FechaInicioPublicacion"] = e["FechaInicioPublicacion"].DeepClone(), ["Fotos"] = fotos.Count, ["Url"] = fotos.Count > 0 ? Url("eventos", Texto(fotos[0]["URLText"])) : null };
                    evento["DiasPublicado"] = Contar(evento, a.Filas("EventosView").Where(v => Mismo(v["Id"], e["Id"])).ToList(), "View", "NumeroEmpleado", b["numEmpleado"]);
                    eventos.Add(evento);
                }
                return eventos;
            };
            r["EventoClick/ObtenerImagenesForSize"] = Imagen;
            r["EventosImgBin/Obtener"] = b => Galeria(b, -1, -1);
            r["EventosImgBin/ObtenerRango"] = b => Galeria(b, (int)Numero(b["inicio"]), (int)Numero(b["fin"]));
            r["EventosImgBin/ObtenerNumero"] = b => Fotos(Evento(b["plantaClave"], b["eventoid"])["Id"]).Count();
            r["EventosImgBin/ObtenerImagenesForSize"] = Imagen;
            r["EventosImgBin/ObtenerUrl"] = b => Url("eventos", Texto(b["url"]));

            // The event must still exist (the database's foreign key, with its message).
            r["EventoView/Agregar"] = b =>
            {
                var v = b["eventoView"];
                if (!a.Filas("Eventos").Any(e => Mismo(e["Id"], v?["Id"])))
                    throw new Rechazo("The INSERT statement conflicted with the FOREIGN KEY constraint \"fk_eventosview_eventos\". The conflict occurred in database \"BrideLio\", table \"dbo.Eventos\", column 'Id'.");
                Registro("EventosView", f => Mismo(f["Id"], v["Id"]) && Mismo(f["NumeroEmpleado"], v["NumeroEmpleado"]),
                    () => new JsonObject { ["Id"] = v["Id"].DeepClone(), ["NumeroEmpleado"] = v["NumeroEmpleado"]?.DeepClone(), ["Planta"] = v["Planta"]?.DeepClone() })["View"] = v["View"]?.DeepClone();
                return null;
            };
            r["EventoView/ObtenerEventosVistas"] = b => new JsonArray(a.Filas("EventosView").Where(v => Mismo(v["Id"], b["id"]) && Igual(v["Planta"], b["planta"])).Select(v => (JsonNode)new JsonObject { ["Vista"] = v["View"]?.DeepClone() }).ToArray());

            // A rating replaces the person's rating of the photo; a download (Descarga) only marks it.
            r["EventoImgView/Agregar"] = b =>
            {
                var v = b["eventoImgView"];
                if (!a.Filas("EventosImg").Any(f => Mismo(f["Id"], v?["EventoImgId"]) && Mismo(f["EventoId"], v["EventoId"])))
                    throw new Rechazo("Imagen no registrada.");
                var fila = Registro("EventosImgView", f => Mismo(f["EventoImgId"], v["EventoImgId"]) && Mismo(f["NumEmpleado"], v["NumEmpleado"]),
                    () => new JsonObject { ["EventoId"] = v["EventoId"].DeepClone(), ["EventoImgId"] = v["EventoImgId"].DeepClone(), ["NumEmpleado"] = v["NumEmpleado"]?.DeepClone(), ["Planta"] = v["Planta"]?.DeepClone(), ["Vistas"] = 0, ["Descarga"] = false });
                if (Texto(v["Descarga"]) == "true")
                    fila["Descarga"] = true;
                else
                    fila["Vistas"] = v["Vistas"]?.DeepClone();
                return null;
            };
            // The gallery opened: every photo of the event counts as seen by the person.
            r["EventoImgView/AgregarViews"] = b =>
            {
                var evento = Evento(b["plantaCve"], b["id"]);
                foreach (var foto in Fotos(evento["Id"]).Where(f => !VistasFoto(f["Id"]).Any(v => Mismo(v["NumEmpleado"], b["numEmpleado"]))).ToList())
                    a.Tabla("EventosImgView").Add(new JsonObject { ["EventoId"] = evento["Id"].DeepClone(), ["EventoImgId"] = foto["Id"].DeepClone(), ["NumEmpleado"] = b["numEmpleado"]?.DeepClone(), ["Planta"] = b["plantaCve"].DeepClone(), ["Vistas"] = 0, ["Descarga"] = false });
                return null;
            };
            r["EventoImgView/ObtenerEventosVistas"] = b => new JsonArray(VistasFoto(b["id"]).Where(v => Mismo(v["EventoId"], b["eventoid"]) && Igual(v["Planta"], b["planta"])).Select(v => (JsonNode)new JsonObject { ["Vista"] = v["Vistas"]?.DeepClone() }).ToArray());
        }
    }
}
