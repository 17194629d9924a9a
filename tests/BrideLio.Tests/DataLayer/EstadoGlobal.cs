using System;
using System.IO;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using HrPortal;
using Xunit;

namespace BrideLio.Tests.DataLayer
{
    // Conexion.BaseAddress and App's statics are process-wide: the tests that set them run one at
    // a time in this collection.
    [CollectionDefinition(Nombre)]
    public class EstadoGlobal
    {
        public const string Nombre = "Estado global";
    }

    // HrPortal started in-process on a free loopback port from its own seed, with the app pointed
    // at it; each test class gets a fresh copy of the data.
    public sealed class Portal : IDisposable
    {
        public HrPortalServer Servidor { get; } = HrPortalServer.Start(Path.Combine(AppContext.BaseDirectory, "seed.json"));

        public Portal()
        {
            FormsHost.Forms.Init();
            Conexion.BaseAddress = Servidor.BaseAddress;
            App.Empresa = "Garletra";
        }

        public JsonObject Fila(string tabla, Func<JsonObject, bool> cual)
        {
            foreach (var fila in Servidor.Almacen.Filas(tabla))
                if (cual(fila))
                    return fila;
            return null;
        }

        public void Dispose() => Servidor.Dispose();
    }
}
