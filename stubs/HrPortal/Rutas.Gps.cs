// Stand-in for the HR web service's transport endpoints (Turno/*, Ruta/*, HorariosGPS/*, Coordenadas/*, Recorridos/*) and for the two Google Maps paths the app asks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;
using static HrPortal.Almacen;

namespace HrPortal
{
    public static partial class Rutas
    {
        /// <summary>
        /// Turnos rows: Planta, Tn_id, Tn_desc. Rutas rows: Planta, Tn_id (the shift), Rt_id,
        /// Rt_desc, Rt_link (the tracking page), Activa. HorariosGPS rows: Planta, Turno, Hr_dia
        /// (0 Sunday), Hr_ini and Hr_fin ("HH:mm"; an end before the start ends next day).
        /// Coordenadas rows: Planta, IdCamion, LatitudOrigen, LongitudOrigen, Fecha.
        /// </summary>
        static void Gps(Dictionary<string, Func<JsonObject, JsonNode>> r, Almacen a)
        {
            IEnumerable<JsonObject> Turnos(JsonNode planta) => a.Filas("Turnos").Where(t => Igual(t["Planta"], planta));
            IEnumerable<JsonObject> DelTurno(JsonNode planta, JsonNode turno) => a.Filas("Rutas").Where(t => Igual(t["Planta"], planta) && Igual(t["Tn_id"], turno));

            r["Turno/ObtenerTurnos"] = b => Lista(Turnos(b["planta"]));
            r["Turno/ObtenerTurno"] = b => Turnos(b["planta"]).FirstOrDefault(t => Igual(t["Tn_id"], b["clave"]))?.DeepClone();
            r["Ruta/ObtenerActivas"] = b => Lista(DelTurno(b["planta"], b["idTurno"]).Where(t => Texto(t["Activa"]) != "false"));
            r["Ruta/Obtener"] = b => DelTurno(b["planta"], b["idTurno"]).FirstOrDefault(t => Igual(t["Rt_id"], b["id"]))?.DeepClone();

            // Each window of the shift (of every shift when none is asked) dated on its weekday's
            // latest day up to the plant's today, that date also in Hr_planta as yyyyMMdd.
            r["HorariosGPS/ObtenerHorariosGPSDisponble"] = b =>
            {
                var planta = a.Filas("Plantas").FirstOrDefault(p => Igual(p["Clave"], b["planta"])) ?? throw new Rechazo("Planta no registrada.");
                var hoy = DateTime.UtcNow.AddMinutes(Numero(planta["OffSet"])).Date;
                var lista = new JsonArray();
                foreach (var h in a.Filas("HorariosGPS").Where(h => Igual(h["Planta"], b["planta"]) && (b["turno"] == null || Igual(h["Turno"], b["turno"]))))
                {
                    var dia = hoy.AddDays(-(((int)hoy.DayOfWeek - (int)Numero(h["Hr_dia"]) + 7) % 7));
                    string Hora(string campo) => dia.Add(TimeSpan.Parse(Texto(h[campo]), CultureInfo.InvariantCulture)).ToString("s");
                    lista.Add(new JsonObject { ["Hr_dia"] = h["Hr_dia"].DeepClone(), ["Hr_ini"] = Hora("Hr_ini"), ["Hr_fin"] = Hora("Hr_fin"), ["Hr_planta"] = dia.ToString("yyyyMMdd") });
                }
                return lista;
            };
            // The latest position of each truck of the plant.
            r["Coordenadas/Obtener"] = b => Lista(a.Filas("Coordenadas").Where(c => Igual(c["Planta"], b["planta"]))
                .GroupBy(c => Texto(c["IdCamion"])).Select(g => g.OrderByDescending(c => Fecha(c["Fecha"])).First()));
            r["Recorridos/Agregar"] = b =>
            {
                a.Tabla("Recorridos").Add(b["recorrido"]?.DeepClone() ?? throw new Rechazo("Recorrido vacío."));
                return null;
            };
        }

        /// <summary>
        /// The GETs, answered as they are (no envelope): Google's distance matrix and directions
        /// (computed from the coordinates asked, as a straight drive at 30 km/h; key not checked)
        /// and the stored files Img/ObtenerUrl links to.
        /// </summary>
        public static Dictionary<string, Func<HttpRequest, IResult>> Lecturas(Almacen a)
        {
            var g = new Dictionary<string, Func<HttpRequest, IResult>>();
            g["maps/api/distancematrix/json"] = q =>
            {
                if (!Punto(q.Query["origins"], out var o) || !Punto(q.Query["destinations"], out var d))
                    return Results.Json(new JsonObject { ["status"] = "INVALID_REQUEST", ["rows"] = new JsonArray() });
                int metros = (int)Math.Round(Metros(o, d)), minutos = (int)Math.Ceiling(metros * 0.12 / 60);
                var elemento = new JsonObject
                {
                    ["status"] = "OK",
                    ["distance"] = new JsonObject { ["text"] = metros < 1000 ? $"{metros} m" : (metros / 1000.0).ToString("0.#", CultureInfo.InvariantCulture) + " km", ["value"] = metros },
                    ["duration"] = new JsonObject { ["text"] = minutos == 1 ? "1 min" : $"{minutos} mins", ["value"] = (int)Math.Round(metros * 0.12) }
                };
                return Results.Json(new JsonObject
                {
                    ["origin_addresses"] = new JsonArray((JsonNode)q.Query["origins"].ToString()),
                    ["destination_addresses"] = new JsonArray((JsonNode)q.Query["destinations"].ToString()),
                    ["status"] = "OK",
                    ["rows"] = new JsonArray(new JsonObject { ["elements"] = new JsonArray(elemento) })
                });
            };
            g["maps/api/directions/json"] = q =>
            {
                if (!Punto(q.Query["origin"], out var o) || !Punto(q.Query["destination"], out var d))
                    return Results.Json(new JsonObject { ["status"] = "NOT_FOUND", ["routes"] = new JsonArray() });
                return Results.Json(new JsonObject
                {
                    ["status"] = "OK",
                    ["routes"] = new JsonArray(new JsonObject { ["overview_polyline"] = new JsonObject { ["points"] = Polilinea(o, d) } })
                });
            };
            Archivos(g, a);
            return g;
        }

        /// <summary>
        /// "lat,lon" (spaces allowed), invariant numbers.
        /// </summary>
        static bool Punto(string texto, out (double Lat, double Lon) punto)
        {
            punto = default;
            var partes = (texto ?? "").Split(',');
            return partes.Length == 2 && double.TryParse(partes[0], NumberStyles.Float, CultureInfo.InvariantCulture, out punto.Lat)
                && double.TryParse(partes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out punto.Lon);
        }

        /// <summary>
        /// Great-circle distance in metres.
        /// </summary>
        static double Metros((double Lat, double Lon) o, (double Lat, double Lon) d)
        {
            double Rad(double grados) => grados * Math.PI / 180;
            double h = Math.Pow(Math.Sin(Rad(d.Lat - o.Lat) / 2), 2) + Math.Cos(Rad(o.Lat)) * Math.Cos(Rad(d.Lat)) * Math.Pow(Math.Sin(Rad(d.Lon - o.Lon) / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }

        /// <summary>
        /// Google's encoded polyline (1e5 precision) of the given points.
        /// </summary>
        static string Polilinea(params (double Lat, double Lon)[] puntos)
        {
            var texto = new StringBuilder();
            long latPrevia = 0, lonPrevia = 0;
            void Valor(long delta)
            {
                long v = delta < 0 ? ~(delta << 1) : delta << 1;
                for (; v >= 0x20; v >>= 5)
                    texto.Append((char)((0x20 | (v & 0x1f)) + 63));
                texto.Append((char)(v + 63));
            }
            foreach (var p in puntos)
            {
                long lat = (long)Math.Round(p.Lat * 1e5), lon = (long)Math.Round(p.Lon * 1e5);
                Valor(lat - latPrevia);
                Valor(lon - lonPrevia);
                latPrevia = lat;
                lonPrevia = lon;
            }
            return texto.ToString();
        }
    }
}
