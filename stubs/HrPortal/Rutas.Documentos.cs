// Stand-in for the HR web service's employee document endpoints (TipoDoc/*, Documentos/*) and the file service (Img/*).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using static HrPortal.Almacen;

namespace HrPortal
{
    public static partial class Rutas
    {
        const int DocumentoEnviado = 1;

        /// <summary>
        /// TiposDoc rows: Planta, Clave, Descripcion, Estatus (0 active). Documentos rows: Planta,
        /// Numero, Clave, Comentario, Nombre, Estatus (EstatusDocumento), Fecha, Url (a file of the
        /// container "documentos"); a document is known by Planta, Numero, Clave and Fecha, and is
        /// answered with its type's Descripcion.
        /// </summary>
        static void Documentos(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            JsonObject Tipo(JsonNode planta, JsonNode clave) => a.Filas("TiposDoc").FirstOrDefault(t => Igual(t["Planta"], planta) && Igual(t["Clave"], clave));
            JsonObject Documento(JsonNode d) => a.Filas("Documentos").FirstOrDefault(f => Igual(f["Planta"], d?["Planta"]) && Mismo(f["Numero"], d?["Numero"])
                && Igual(f["Clave"], d?["Clave"]) && Fecha(f["Fecha"]) == Fecha(d?["Fecha"])) ?? throw new Rechazo("Documento no registrado.");

            r["TipoDoc/Obtener"] = b => Lista(a.Filas("TiposDoc").Where(t => Igual(t["Planta"], b["planta"])));
            r["Documentos/Obtener"] = b =>
            {
                var lista = new JsonArray();
                foreach (var d in a.Filas("Documentos").Where(d => Igual(d["Planta"], b["planta"]) && Mismo(d["Numero"], b["numero"])).OrderByDescending(d => Fecha(d["Fecha"])))
                {
                    var fila = d.DeepClone().AsObject();
                    fila["Descripcion"] = Tipo(d["Planta"], d["Clave"])?["Descripcion"]?.DeepClone();
                    lista.Add(fila);
                }
                return lista;
            };
            r["Documentos/Agregar"] = b =>
            {
                var d = b["documento"];
                if (Tipo(d?["Planta"], d?["Clave"]) == null)
                    throw new Rechazo("Tipo de documento no registrado.");
                var fila = new JsonObject();
                foreach (var campo in new[] { "Planta", "Numero", "Clave", "Comentario", "Nombre", "Estatus", "Fecha", "Url" })
                    fila[campo] = d[campo]?.DeepClone();
                a.Tabla("Documentos").Add(fila);
                return null;
            };
            r["Documentos/ModificarEstatus"] = b => Sin(Copiar(b["documento"], Documento(b["documento"]), "Estatus"));
            r["Documentos/Eliminar"] = b =>
            {
                a.Tabla("Documentos").Remove(Documento(b["documento"]));
                return null;
            };
            r["Documentos/SinRevisar"] = b => a.Filas("Documentos").Count(d => Igual(d["Planta"], b["planta"]) && Mismo(d["Numero"], b["numEmpleado"]) && Numero(d["Estatus"]) == DocumentoEnviado);
        }

        /// <summary>
        /// A stored file's content, as a browser or a download asks for it.
        /// </summary>
        static void Archivos(Dictionary<string, Func<HttpRequest, IResult>> g, Almacen a)
        {
            g["archivos/{contenedor}/{url}"] = q =>
            {
                var archivo = Archivo(a, (string)q.RouteValues["contenedor"], (string)q.RouteValues["url"]);
                if (archivo == null)
                    return Results.NotFound();
                string nombre = (string)q.RouteValues["url"];
                return Results.Bytes(Convert.FromBase64String(Texto(archivo["Imagen"])), nombre.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? "application/pdf" : "application/octet-stream", nombre);
            };
        }
    }
}
