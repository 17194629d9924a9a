// Stand-in for the HR web service's chat paths: messages between an employee and a staff user, and their avatars.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    /// <summary>
    /// A message (Mensajes: Id, Planta, From, To, Texto, Fecha, Estatus P pending or L read, Tipo,
    /// Nombre) goes from one person to another, each an employee number or a staff user name; Tipo is the
    /// receiver's (U or E), whom a notification tells.
    /// </summary>
    public static partial class Rutas
    {
        static void Chat(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            // Both directions of the conversation in date order; what "from" sent to "to" is then read.
            r["Mensajes/Obtener"] = b =>
            {
                var conversacion = a.Filas("Mensajes").Where(m => Igual(m["Planta"], b["planta"])
                    && (Igual(m["From"], b["from"]) && Igual(m["To"], b["to"]) || Igual(m["From"], b["to"]) && Igual(m["To"], b["from"]))).OrderBy(m => Fecha(m["Fecha"])).ToList();
                var respuesta = Lista(conversacion);
                foreach (var m in conversacion.Where(m => Igual(m["To"], b["to"])))
                    m["Estatus"] = "L";
                return respuesta;
            };
            r["Mensajes/Agregar"] = b =>
            {
                var m = b["mensaje"];
                if (string.IsNullOrWhiteSpace(Texto(m?["Texto"])) || string.IsNullOrEmpty(Texto(m["From"])) || string.IsNullOrEmpty(Texto(m["To"])))
                    throw new Rechazo("Mensaje incompleto.");
                var nuevo = m.DeepClone().AsObject();
                nuevo["Id"] = (int)a.Filas("Mensajes").Select(f => Numero(f["Id"])).DefaultIfEmpty(0).Max() + 1;
                nuevo["Estatus"] = "P";
                Avisar(a, Texto(m["Tipo"]), m["Planta"], m["To"], m["Nombre"], m["Texto"]);
                a.Tabla("Mensajes").Add(nuevo);
                return null;
            };
            // The photo of a staff user (tipo U) or an employee (tipo E).
            r["Mensajes/ActualizarAvatarUsuario"] = b =>
            {
                var fila = Texto(b["tipo"]) == "U" ? a.Filas("Usuarios").FirstOrDefault(u => Igual(u["Planta"], b["planta"]) && Igual(u["Clave"], b["clave"]))
                    : Texto(b["tipo"]) == "E" ? a.Filas("Empleados").FirstOrDefault(e => Igual(e["Planta"], b["planta"]) && Mismo(e["Numero"], b["clave"])) : null;
                (fila ?? throw new Rechazo("Usuario no registrado."))["Avatar"] = b["avatar"]?.DeepClone();
                return null;
            };
        }
    }
}
