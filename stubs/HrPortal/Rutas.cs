// Stand-in for the HR web service's endpoints: each path the app's repositories post to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static HrPortal.Almacen;

namespace HrPortal
{
    /// <summary>
    /// Each path answers the request's keys from the store. A look-up that finds nothing answers
    /// null (Parametro and Usuario: an empty object, whose Codigo/Clave the app checks); a change
    /// to a record that does not exist is refused.
    /// </summary>
    public static partial class Rutas
    {
        const int Activo = 0, Bloqueado = 3, CitaCancelada = 2;

        public static Dictionary<string, Func<JsonObject, JsonNode>> Todas(Almacen a)
        {
            JsonObject Uno(IEnumerable<JsonObject> filas) => filas.FirstOrDefault()?.DeepClone().AsObject();
            JsonObject Planta(JsonNode clave) => a.Filas("Plantas").FirstOrDefault(p => Igual(p["Clave"], clave)) ?? throw new Rechazo("Planta no registrada.");
            IEnumerable<JsonObject> Parametros(JsonNode planta, JsonNode tabla) => a.Filas("Parametros").Where(p => Igual(p["Planta"], planta) && Igual(p["Tabla"], tabla));
            JsonObject Empleado(JsonNode numero) => a.Filas("Empleados").FirstOrDefault(e => Mismo(e["Numero"], numero));
            JsonObject EmpleadoExistente(JsonNode numero) => Empleado(numero) ?? throw new Rechazo("Empleado no registrado.");
            JsonObject Usuario(JsonNode planta, JsonNode clave) => a.Filas("Usuarios").FirstOrDefault(u => Igual(u["Planta"], planta) && Igual(u["Clave"], clave));
            JsonObject UsuarioExistente(JsonNode planta, JsonNode clave) => Usuario(planta, clave) ?? throw new Rechazo("Usuario no registrado.");
            JsonObject Cumpleanos(JsonNode planta, string tipo) => a.Filas("CumpleanosImg").FirstOrDefault(c => Igual(c["Planta"], planta) && (Texto(c["Tipo"]) ?? "") == (tipo ?? ""));

            var r = new Dictionary<string, Func<JsonObject, JsonNode>>();
            r["Planta/Obtener"] = b => Lista(a.Filas("Plantas"));
            r["Parametro/ObtenerParametro"] = b => Uno(Parametros(b["plantaClave"], b["tabla"]).Where(p => Igual(p["Codigo"], b["parametroClave"]))) ?? new JsonObject();
            r["Parametro/ObtenerParametros"] = b => Lista(Parametros(b["plantaClave"], b["tabla"]));
            // A staff user's weekdays are the rows whose Codigo is the user name plus the day.
            r["Parametro/ObtenerDiasHabiles"] = b => Lista(Parametros(b["plantaClave"], b["tabla"]).Where(p => (Texto(p["Codigo"]) ?? "").StartsWith(Texto(b["usuario"]) ?? "\0", StringComparison.OrdinalIgnoreCase)));
            r["SeguridadContrasena/ValidarContrasenaAgregarOModificar"] = b => ValidarContrasena(Planta(b["clavePlantaSesion"]), Parametros(b["clavePlantaSesion"], "segcontr"), Texto(b["contrasena"]) ?? "");
            r["VersionApp/Obtener"] = b => a["Versiones"]?.DeepClone();
            r["VersionApp/Now"] = b => Planta(b["planta"])["OffSet"]?.DeepClone() ?? 0;
            r["MenuConfig/Obtener"] = b => Lista(a.Filas("MenuConfig").Where(m => Igual(m["Planta"], b["planta"])));
            r["CumpleanosImg/ObtenerImagen"] = b => Cumpleanos(b["plantaClave"], null)?["Imagen"]?.DeepClone();
            r["CumpleanosImg/ObtenerImagenTipo"] = b => Cumpleanos(b["plantaClave"], Texto(b["tipo"]))?["Imagen"]?.DeepClone();
            r["Img/ObtenerImagen"] = b => Archivo(a, b["contenedor"], b["url"])?["Imagen"]?.DeepClone();
            r["Img/ObtenerUrl"] = b => Archivo(a, b["contenedor"], b["url"]) == null ? null : (JsonNode)UrlArchivo(a, Texto(b["contenedor"]), Texto(b["url"]));
            r["Img/ExisteArchivo"] = b => Archivo(a, b["contenedor"], b["url"]) != null;
            r["Img/EliminarArchivo"] = b => Archivo(a, b["contenedor"], b["url"]) is JsonObject f && a.Tabla("Imagenes").Remove(f);
            r["CumpleanosImg/ObtenerUrl"] = b => Cumpleanos(b["plantaClave"], null)?["Url"]?.DeepClone();

            r["Empleado/ObtenerUsuarioEmpleado"] = b => Uno(a.Filas("Empleados").Where(e => Igual(e["Usuario"], b["clave"])));
            r["Empleado/ObtenerEmpleado"] = b => Empleado(b["numeroEmpleado"])?.DeepClone();
            r["Empleado/ObtenerDatos"] = r["Empleado/ObtenerEmpleado"];
            r["Empleado/ObtenerEmpleados"] = b => Lista(a.Filas("Empleados").Where(e => Igual(e["Planta"], b["planta"])));
            r["Empleado/BloquearUsuario"] = b => Estatus(EmpleadoExistente(b["numeroEmpleado"]), Bloqueado, b["ultimaActPwd"]);
            // Sent by number (EmpleadosRepository) or by plant and login name (UsuariosRepository).
            r["Empleado/DesbloquearEmpleado"] = b => Estatus(b["numeroEmpleado"] != null ? EmpleadoExistente(b["numeroEmpleado"])
                : a.Filas("Empleados").FirstOrDefault(e => Igual(e["Planta"], b["plantaClave"]) && Igual(e["Usuario"], b["usuarioClave"])) ?? throw new Rechazo("Empleado no registrado."),
                Activo, b["ultimaActPwd"]);
            r["Empleado/ModificarPasswordFecha"] = b => Estatus(Copiar(b["empleado"], EmpleadoExistente(b["empleado"]?["Numero"]), "Password"), (int)Numero(b["empleado"]["EstatusPassword"]), b["ultimaActPwd"]);
            r["Empleado/ModificarRuta"] = b => Sin(Copiar(b["empleado"], EmpleadoExistente(b["empleado"]?["Numero"]), "Turno", "Ruta"));
            r["Empleado/ModificarDatosCell"] = b => Sin(Copiar(b["empleado"], EmpleadoExistente(b["empleado"]?["Numero"]), "Correo"));
            r["Empleado/EnviarCorreo"] = b =>
            {
                if (string.IsNullOrWhiteSpace(Texto(b["correo"])))
                    throw new Rechazo("Correo sin destinatario.");
                a.Tabla("Correos").Add(new JsonObject { ["Planta"] = b["planta"]?.DeepClone(), ["Correo"] = b["correo"].DeepClone(), ["Subject"] = b["subject"]?.DeepClone(), ["Body"] = b["body"]?.DeepClone() });
                return null;
            };

            r["Usuario/ObtenerUsuario"] = b => Usuario(b["plantaClave"], b["usuarioClave"])?.DeepClone() ?? new JsonObject();
            r["Usuario/ObtenerUsuarios"] = b => Lista(a.Filas("Usuarios").Where(u => Igual(u["Planta"], b["plantaClave"])));
            r["Usuario/BloquearUsuario"] = b => Estatus(UsuarioExistente(b["plantaClave"], b["usuarioClave"]), Bloqueado, b["ultimaActPwd"]);
            r["Usuario/DesbloquearUsuario"] = b => Estatus(UsuarioExistente(b["plantaClave"], b["usuarioClave"]), Activo, b["ultimaActPwd"]);
            r["Usuario/ActualizarUsuario"] = b => Estatus(Copiar(b["usuario"], UsuarioExistente(b["usuario"]?["Planta"], b["usuario"]?["Clave"]), "Nombre", "Password", "Avatar"),
                (int)Numero(b["usuario"]["EstatusPassword"]), b["ultimaActPwd"]);

            // Menu badges: what is there for this person and not yet seen, answered or read.
            r["Citas/CitasDelDia"] = b => CitasDelDia(a, b);
            r["EventoClick/SinContestar"] = b => SinVer(a, b, "Eventos", "EventosView", "Id");
            r["Noticia/SinContestar"] = b => SinVer(a, b, "Noticias", "NoticiasView", "Id");
            r["Encuesta/SinContestar"] = b => SinVer(a, b, "Encuestas", "Respuestas", "ID");
            r["Mensajes/SinLeer"] = b =>
            {
                var porRemitente = new JsonObject();
                foreach (var g in a.Filas("Mensajes").Where(m => Igual(m["Planta"], b["planta"]) && Igual(m["To"], b["to"]) && Texto(m["Estatus"]) == "P").GroupBy(m => Texto(m["From"])))
                    porRemitente[g.Key] = g.Count();
                return porRemitente;
            };
            Noticias(r, a);
            Eventos(r, a);
            Citas(r, a);
            Chat(r, a);
            Vacantes(r, a);
            Temperaturas(r, a);
            Documentos(r, a);
            Gps(r, a);
            Auditorias(r, a);
            return r;
        }

        /// <summary>
        /// The file store: the Imagenes rows (Contenedor, Url, Imagen in Base64), and the events'
        /// photos (EventosImg) as the container "eventos".
        /// </summary>
        static JsonObject Archivo(Almacen a, JsonNode contenedor, JsonNode url) =>
            a.Filas("Imagenes").FirstOrDefault(i => Igual(i["Contenedor"], contenedor) && Igual(i["Url"], url))
            ?? (Texto(contenedor) == "eventos" ? a.Filas("EventosImg").FirstOrDefault(f => Igual(f["URLText"], url)) : null);

        /// <summary>
        /// Where this service gives a stored file out (the GET archivos/{contenedor}/{url}).
        /// </summary>
        static string UrlArchivo(Almacen a, string contenedor, string url) => $"{a.Direccion}archivos/{Uri.EscapeDataString(contenedor)}/{Uri.EscapeDataString(url)}";

        /// <summary>
        /// A number compared as a number ("1001" is 1001.0), anything else as text.
        /// </summary>
        static bool Mismo(JsonNode a, JsonNode b) => Igual(a, b) || Numero(a) == Numero(b);

        static JsonObject Copiar(JsonNode de, JsonObject a, params string[] campos)
        {
            foreach (var campo in campos)
                a[campo] = de[campo]?.DeepClone();
            return a;
        }

        /// <summary>
        /// The reply of a change: nothing besides Response.
        /// </summary>
        static JsonNode Sin(JsonObject cambiado) => null;

        static JsonNode Estatus(JsonObject fila, int estatus, JsonNode fecha)
        {
            fila["EstatusPassword"] = estatus;
            if (fecha != null)
                fila["UltimaActualizacionPwd"] = fecha.DeepClone();
            return null;
        }

        /// <summary>
        /// One verdict per active rule of the plant's table segcontr (Parametro1 "A"): Codigo names
        /// what is counted, Parametro3 the minimum, Descripcion the cause shown when it fails.
        /// </summary>
        static JsonNode ValidarContrasena(JsonObject planta, IEnumerable<JsonObject> reglas, string contrasena)
        {
            var cuentas = new Dictionary<string, Func<char, bool>>(StringComparer.OrdinalIgnoreCase)
            {
                ["LONGITUD"] = c => true,
                ["DIGITOS"] = char.IsDigit,
                ["MAYUSCULAS"] = char.IsUpper,
                ["MINUSCULAS"] = char.IsLower,
                ["ESPECIALES"] = c => !char.IsLetterOrDigit(c)
            };
            var veredictos = new JsonArray();
            foreach (var regla in reglas.Where(g => Texto(g["Parametro1"]) == "A" && cuentas.ContainsKey(Texto(g["Codigo"]) ?? "")))
            {
                bool valido = contrasena.Count(cuentas[Texto(regla["Codigo"])]) >= Numero(regla["Parametro3"]);
                veredictos.Add(new JsonObject { ["EsValido"] = valido, ["Causa"] = valido ? null : regla["Descripcion"]?.DeepClone() });
            }
            return veredictos;
        }

        /// <summary>
        /// The appointments of that day, not cancelled, of that person (an employee number or a staff
        /// user), counted per the other person.
        /// </summary>
        static JsonNode CitasDelDia(Almacen a, JsonObject b)
        {
            var quien = b["usuario"];
            var dia = Fecha(b["fecha"]).Date;
            var cuentas = new JsonObject();
            var citas = a.Filas("Citas").Where(c => Igual(c["Planta"], b["planta"]) && Fecha(c["Inicio"]).Date == dia && Numero(c["Estatus"]) != CitaCancelada);
            foreach (var g in citas.Where(c => Igual(c["Usuario"], quien) || Mismo(c["NumeroEmpleado"], quien)).GroupBy(c => Igual(c["Usuario"], quien) ? Texto(c["NumeroEmpleado"]) : Texto(c["Usuario"])))
                cuentas[g.Key] = g.Count();
            return cuentas;
        }

        /// <summary>
        /// Items of the plant published at fecha (FechaInicioPublicacion, optional
        /// FechaFinPublicacion) for this person's category, area, department and position (an empty
        /// ParaCategoria, ParaArea, ParaDepto or ParaPuesto is everyone) that have no row of this
        /// person (NumeroEmpleado) in the table of views or answers.
        /// </summary>
        static JsonNode SinVer(Almacen a, JsonObject b, string tabla, string vistas, string clave)
        {
            var fecha = Fecha(b["fecha"]);
            bool Para(JsonObject f, string campo, string llave) => string.IsNullOrEmpty(Texto(f[campo])) || Igual(f[campo], b[llave]);
            return a.Filas(tabla).Count(f => Igual(f["Planta"], b["plantaClave"])
                && Para(f, "ParaCategoria", "categoria") && Para(f, "ParaArea", "area") && Para(f, "ParaDepto", "depto") && Para(f, "ParaPuesto", "puesto")
                && Fecha(f["FechaInicioPublicacion"]) <= fecha && (f["FechaFinPublicacion"] == null || Fecha(f["FechaFinPublicacion"]) >= fecha)
                && !a.Filas(vistas).Any(v => Mismo(v[clave], f[clave]) && Mismo(v["NumeroEmpleado"], b["numEmpleado"])));
        }
    }
}
