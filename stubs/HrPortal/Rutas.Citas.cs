// Stand-in for the HR web service's appointment paths: a staff user's calendar of appointments with employees.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    /// <summary>
    /// An appointment (Citas: Planta, Usuario the staff user, NumeroEmpleado, Nombre the employee's
    /// name, Inicio, Duracion, Nota, Estatus 0 Activo, 1 Espera, 2 Cancelado) has no Id: plant, staff
    /// user, employee and start name it. A notification goes to the tag the person's device registers
    /// (a staff user "usuarios" plus plant and user, an employee "num" plus the number) and is kept in
    /// the table Notificaciones.
    /// </summary>
    public static partial class Rutas
    {
        static void Citas(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            JsonObject Cita(JsonNode c) => a.Filas("Citas").FirstOrDefault(f => Igual(f["Planta"], c?["Planta"]) && Igual(f["Usuario"], c["Usuario"]) && Mismo(f["NumeroEmpleado"], c["NumeroEmpleado"]) && Fecha(f["Inicio"]) == Fecha(c["Inicio"]))
                ?? throw new Rechazo("Cita no registrada.");

            // The staff user's appointments from that day on.
            r["Citas/Obtener"] = b => Lista(a.Filas("Citas").Where(c => Igual(c["Planta"], b["planta"]) && Igual(c["Usuario"], b["usuario"]) && Fecha(c["Inicio"]) >= Fecha(b["hoy"]).Date).OrderBy(c => Fecha(c["Inicio"])));
            // A slot the staff user already has (not cancelled) is refused.
            r["Citas/Agregar"] = b =>
            {
                var c = b["cita"];
                if (!a.Filas("Usuarios").Any(u => Igual(u["Planta"], c?["Planta"]) && Igual(u["Clave"], c["Usuario"])))
                    throw new Rechazo("Usuario no registrado.");
                var empleado = a.Filas("Empleados").FirstOrDefault(e => Mismo(e["Numero"], c["NumeroEmpleado"])) ?? throw new Rechazo("Empleado no registrado.");
                if (a.Filas("Citas").Any(f => Igual(f["Planta"], c["Planta"]) && Igual(f["Usuario"], c["Usuario"]) && Fecha(f["Inicio"]) == Fecha(c["Inicio"]) && Numero(f["Estatus"]) != CitaCancelada))
                    throw new Rechazo("El horario ya esta ocupado.");
                a.Tabla("Citas").Add(new JsonObject
                {
                    ["Planta"] = c["Planta"].DeepClone(), ["Usuario"] = c["Usuario"].DeepClone(), ["NumeroEmpleado"] = empleado["Numero"].DeepClone(),
                    ["Nombre"] = $"{Texto(empleado["Nombre"])} {Texto(empleado["ApellidoPaterno"])} {Texto(empleado["ApellidoMaterno"])}",
                    ["Inicio"] = c["Inicio"].DeepClone(), ["Duracion"] = c["Duracion"]?.DeepClone(), ["Nota"] = c["Nota"]?.DeepClone(), ["Estatus"] = c["Estatus"]?.DeepClone()
                });
                return null;
            };
            r["Citas/Eliminar"] = b =>
            {
                a.Tabla("Citas").Remove(Cita(b["cita"]));
                return null;
            };
            r["Citas/Modificar"] = b => Sin(Copiar(b["cita"], Cita(b["cita"]), "Nota", "Estatus"));
            r["Citas/EnviarNotificacion"] = b =>
            {
                var c = b["cita"];
                Avisar(a, Texto(c?["Tipo"]), c["Planta"], Texto(c["Tipo"]) == "U" ? c["Usuario"] : c["NumeroEmpleado"], c["Titulo"], c["SubTitulo"]);
                return null;
            };
        }

        /// <summary>
        /// A notification to a staff user (tipo U) or an employee (tipo E), by the tag the person's device registers.
        /// </summary>
        static void Avisar(Almacen a, string tipo, JsonNode planta, JsonNode clave, JsonNode titulo, JsonNode mensaje)
        {
            string tag = tipo == "U" ? $"usuarios{Texto(planta)}{Texto(clave)}" : tipo == "E" ? $"num{Numero(clave)}" : throw new Rechazo("Destinatario no valido.");
            a.Tabla("Notificaciones").Add(new JsonObject
            {
                ["Tag"] = new string(tag.ToLowerInvariant().Where(ch => "_@#.:- ".IndexOf(ch) < 0).ToArray()),
                ["Titulo"] = titulo?.DeepClone(), ["Mensaje"] = mensaje?.DeepClone()
            });
        }
    }
}
