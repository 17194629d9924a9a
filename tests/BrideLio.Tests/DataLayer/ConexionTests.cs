/*
 * Feeds hand-written JSON bodies through Conexion.GetDatosZona and checks either the typed value
 * it returns or the exception it throws. Respuesta wraps the text as an HTTP reply, so no server
 * is involved. The server-time test turns on App.DPreferencias.UsaHoraServer, a process-wide
 * static, and turns it off again in finally. The collection attribute keeps this class from
 * running alongside other classes that touch App's statics.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using BrideLio.Portable;
using Xunit;

namespace BrideLio.Tests.DataLayer
{
    // How Conexion.GetDatosZona reads the Data envelope, on the plain and the server-time path.
    [Collection(EstadoGlobal.Nombre)]
    public class ConexionTests
    {
        public ConexionTests()
        {
            // xUnit builds a new instance for each test, so Init runs before every one of them.
            FormsHost.Forms.Init();
        }

        /// <summary>
        /// The status code stays at HttpResponseMessage's default, OK, so the outcome depends only
        /// on the body's Response and Error fields.
        /// </summary>
        private static HttpResponseMessage Respuesta(string json) =>
            new HttpResponseMessage { Content = new StringContent(json, Encoding.UTF8, "application/json") };

        [Fact]
        public void PlainPathReadsDataObjAsTheAskedType()
        {
            var lista = Conexion.GetDatosZona<List<Parametro>>(Respuesta(
                "{\"Response\":true,\"DataObj\":[{\"Codigo\":\"int_acceso\",\"Parametro1\":\"A\",\"Parametro3\":3.0},{\"Codigo\":\"VOLVCONTR\",\"Parametro1\":\"S\"}],\"Error\":null}"));

            Assert.Equal(new[] { "int_acceso", "VOLVCONTR" }, lista.ConvertAll(p => p.Codigo));
            Assert.Equal(3.0, lista[0].Parametro3);
            // A null DataObj gives null for a class type rather than an exception.
            Assert.Null(Conexion.GetDatosZona<Empleado>(Respuesta("{\"Response\":true,\"DataObj\":null,\"Error\":null}")));
        }

        // GetDateTime's comments: the text's offset is added to the clock time ("-06:00" takes
        // 10:20:30 to 04:20:30) and the fraction of a second is dropped.
        [Fact]
        public void ServerTimePathShiftsByTheOffsetAndDropsTheFraction()
        {
            App.DPreferencias.UsaHoraServer = true;
            try
            {
                var empleados = Conexion.GetDatosZona<List<Empleado>>(Respuesta(
                    "{\"Response\":true,\"DataObj\":[{\"Numero\":1001,\"Nombre\":\"Juan\",\"FechaNacimiento\":\"2021-03-05T10:20:30.123-06:00\"," +
                    "\"UltimaActualizacionPwd\":\"2021-03-05T10:20:30+05:30\"}],\"Error\":null}"));

                Assert.Equal(1001m, empleados[0].Numero);
                Assert.Equal("Juan", empleados[0].Nombre);
                Assert.Equal(new DateTime(2021, 3, 5, 4, 20, 30), empleados[0].FechaNacimiento);
                // The same rule with a positive offset: +05:30 moves 10:20:30 forward to 15:50:30.
                Assert.Equal(new DateTime(2021, 3, 5, 15, 50, 30), empleados[0].UltimaActualizacionPwd);
            }
            finally
            {
                App.DPreferencias.UsaHoraServer = false;
            }
        }

        [Fact]
        public void RefusedReplyThrowsTheServerError()
        {
            // Assert.Throws matches the exact type, so an exception of a type derived from
            // Exception would fail this test.
            var error = Assert.Throws<Exception>(() => Conexion.GetDatosZona<Planta>(Respuesta("{\"Response\":false,\"DataObj\":null,\"Error\":\"Planta no registrada.\"}")));

            Assert.Equal("Planta no registrada.", error.Message);
        }
    }
}
