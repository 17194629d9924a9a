/*
 * Calls the login and menu repositories directly against the portal started by the Portal fixture,
 * then checks both the returned objects and the raw rows in its store. One fixture is shared by
 * all tests of the class, so a test that changes data, as the blocking test does, must put it back
 * itself.
 */
using System;
using System.Linq;
using BrideLio.Portable;
using Xunit;

namespace BrideLio.Tests.DataLayer
{
    // The repositories of the login and the menu against the HR service stand-in (its seed.json).
    [Collection(EstadoGlobal.Nombre)]
    public class RepositoriosTests : IClassFixture<Portal>
    {
        private readonly Portal portal;

        public RepositoriosTests(Portal portal)
        {
            this.portal = portal;
            // Conexion.BaseAddress is static, and another class in the same collection may have
            // pointed it at its own portal since this fixture was built.
            Conexion.BaseAddress = portal.Servidor.BaseAddress;
        }

        [Fact]
        public void EmployeeIsFoundByLoginName()
        {
            var repositorio = new EmpleadosRepository();

            var empleado = repositorio.GetUsuario("JPerez");

            Assert.Equal(1001m, empleado.Numero);
            Assert.Equal("MTY", empleado.Planta);
            Assert.Equal(EstatusPassword.Activo, empleado.EstatusPassword);
            Assert.Equal("Bride2024!", Encrypt.Desencripta(empleado.Password));
            Assert.Null(repositorio.GetUsuario("nadie"));
        }

        [Fact]
        public void BlockingThenUnblockingChangesTheStoredStatusAndDate()
        {
            var repositorio = new EmpleadosRepository();
            // One second of slack, so a stored date whose fraction of a second was dropped still
            // falls in range.
            var antes = App.Now.AddSeconds(-1);

            repositorio.BloquearEmpleado(2001);
            var bloqueado = repositorio.GetEmpleado(2001);
            // Unblocking comes before any assertion, so a failed check cannot leave employee 2001
            // blocked for the other tests on this fixture.
            repositorio.DesbloquearEmpleado(2001);

            Assert.Equal(EstatusPassword.Bloqueado, bloqueado.EstatusPassword);
            Assert.InRange(bloqueado.UltimaActualizacionPwd, antes, App.Now);
            Assert.Equal(EstatusPassword.Activo, repositorio.GetEmpleado(2001).EstatusPassword);
            // The raw row stores the Activo status as 0.
            Assert.Equal(0, (int)portal.Fila("Empleados", e => (int)e["Numero"] == 2001)["EstatusPassword"]);
            Assert.Equal("Empleado no registrado.", Assert.Throws<Exception>(() => repositorio.BloquearEmpleado(9)).Message);
        }

        [Fact]
        public void PasswordBreakingAPlantRuleIsNotValid()
        {
            var repositorio = new SeguridadContrasenaRepository();

            var corta = repositorio.ValidarContrasenaAgregarOModificar("MTY", "Ab1!");
            var buena = repositorio.ValidarContrasenaAgregarOModificar("MTY", "Bride2024!");

            Assert.Equal(new[] { "La contraseña debe tener al menos 8 caracteres." }, corta.Where(s => !s.EsValido).Select(s => s.Causa));
            // NotEmpty keeps Assert.All from passing on an empty list.
            Assert.NotEmpty(buena);
            Assert.All(buena, s => Assert.True(s.EsValido));
        }
    }
}
