// Stand-in for the company's HR web service: starts the minimal API over an in-memory store.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace HrPortal
{
    /// <summary>
    /// A running HR service. Start(seed, "http://127.0.0.1:0") takes a free port; BaseAddress ends
    /// in "/" as Conexion.BaseAddress does. Almacen is the live data, for reading what changed.
    /// </summary>
    public sealed class HrPortalServer : IDisposable
    {
        readonly WebApplication app;

        public Almacen Almacen { get; }
        public string BaseAddress { get; }

        HrPortalServer(WebApplication app, Almacen almacen)
        {
            this.app = app;
            Almacen = almacen;
            var direccion = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            BaseAddress = direccion.TrimEnd('/') + "/";
        }

        public static HrPortalServer Start(string seedPath, string url = "http://127.0.0.1:0")
        {
            var app = Crear(new[] { "--urls", url }, seedPath, out var almacen);
            app.StartAsync().GetAwaiter().GetResult();
            return new HrPortalServer(app, almacen);
        }

        /// <summary>
        /// The command line: --urls as ASP.NET reads it, --seed FILE (default seed.json beside the
        /// program).
        /// </summary>
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--seed");
            string seed = i >= 0 && i + 1 < args.Length ? args[i + 1] : System.IO.Path.Combine(AppContext.BaseDirectory, "seed.json");
            var app = Crear(args.Where((a, n) => n != i && n != i + 1 || i < 0).ToArray(), seed, out _);
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"HrPortal: {seed} at {string.Join(", ", app.Urls)}"));
            app.Run();
        }

        static WebApplication Crear(string[] args, string seedPath, out Almacen almacen)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            almacen = Almacen.Cargar(seedPath);
            var datos = almacen;
            foreach (var ruta in Rutas.Todas(datos))
            {
                var atender = ruta.Value;
                app.MapPost("/" + ruta.Key, (JsonObject cuerpo) => Atender(datos, cuerpo, atender));
            }
            // GETs answered as they are (no envelope): Google's two map paths and the stored files.
            foreach (var ruta in Rutas.Lecturas(datos))
            {
                var leer = ruta.Value;
                app.MapGet("/" + ruta.Key, (HttpRequest q) => { lock (datos) return leer(q); });
            }
            app.Lifetime.ApplicationStarted.Register(() => datos.Direccion = app.Urls.First().TrimEnd('/') + "/");
            return app;
        }

        /// <summary>
        /// One request at a time over the store; Rechazo becomes Response=false with its text.
        /// </summary>
        static IResult Atender(Almacen datos, JsonObject cuerpo, Func<JsonObject, JsonNode> atender)
        {
            lock (datos)
            {
                try
                {
                    // The file service (Img/*) is asked by container and name alone.
                    // The time clock (Reloj/*) is asked by its own company and clock (empresaReloj).
                    if (cuerpo.ContainsKey("empresa") && !cuerpo.ContainsKey("empresaReloj") && Almacen.Texto(cuerpo["empresa"]) != datos.Empresa)
                        throw new Rechazo("Empresa no registrada.");
                    return Results.Json(new JsonObject { ["Response"] = true, ["DataObj"] = atender(cuerpo), ["Error"] = null });
                }
                catch (Rechazo e)
                {
                    return Results.Json(new JsonObject { ["Response"] = false, ["DataObj"] = null, ["Error"] = e.Message });
                }
            }
        }

        public void Stop() => app.StopAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            Stop();
            ((IDisposable)app).Dispose();
        }
    }

    /// <summary>
    /// A request the service refuses (Response=false, Error=Message).
    /// </summary>
    public class Rechazo : Exception
    {
        public Rechazo(string mensaje) : base(mensaje) { }
    }
}
