/*
 * Drives the login screen through the shared Pantalla helpers against a test server held by the
 * Portal fixture, then checks both the resulting page and the server's stored rows. Each test
 * starts a fresh app with Arrancar on the server's base address, acts on pages through Entrar and
 * Tocar, and reads raised messages back through Alertas. Server data, such as the Citas,
 * Empleados, Usuarios and Correos tables and the static NotificationHub registrations, outlives a
 * single test, so assertions check for specific rows or tags rather than whole tables.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using Telerik.XamarinForms.Input;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The login job from the start: the login page, then the menu, then back.
    [Collection(EstadoGlobal.Nombre)]
    public class LoginTests : IClassFixture<Portal>
    {
        /// <summary>
        /// One Portal instance is shared by every test in this class, so rows written by one test
        /// stay visible to later ones.
        /// </summary>
        private readonly Portal portal;

        public LoginTests(Portal portal)
        {
            this.portal = portal;
        }

        [Fact]
        public void RightPasswordOpensTheMenuWithTheCountsOfTheData()
        {
            // A Citas row dated today at 09:00 is added before the app starts, so it is present
            // when the menu's counts are read.
            portal.Servidor.Almacen.Tabla("Citas").Add(new JsonObject { ["Planta"] = "MTY", ["Usuario"] = "rh.mty", ["NumeroEmpleado"] = 1001, ["Inicio"] = DateTime.Now.Date.AddHours(9).ToString("s"), ["Estatus"] = 0 });
            var app = Arrancar(portal.Servidor.BaseAddress);
            Page login = app.MainPage;
            Assert.Equal(new[] { "Monterrey", "San Luis Potosi" }, Todos<Picker>(login).Single().Items);

            Entrar(login, "Monterrey", "jperez", "Bride2024!");

            var menu = Assert.IsType<MenuAnterior>(app.MainPage);
            var vm = (MenuAnteriorVM)menu.BindingContext;
            Assert.Equal("Perez Lopez Juan", vm.Nombre);
            // Expected new-item counts follow the listed option order, for example 1 for
            // ConfOpcion1 and 2 for ConfOpcion4 and ConfOpcion5.
            Assert.Equal(new[] { 1, 1, 2, 2, 1 }, new[] { vm.ConfOpcion1, vm.ConfOpcion3, vm.ConfOpcion4, vm.ConfOpcion5, vm.ConfOpcion6 }.Select(o => o.Nuevas));
            Assert.Equal(new[] { "Noticias generales", "Salud", "Documentos", "Transporte", "Auditorias" }, new[] { vm.ConfOpcion9, vm.ConfOpcion10, vm.ConfOpcion11, vm.ConfOpcion12, vm.ConfOpcion13 }.Select(o => o.Nombre));
            // Login must leave a registration on the bridelio hub tagged with the employee number
            // 1001.
            Assert.Contains(NotificationHub.Registrations, r => r.Tags.Contains("num1001") && r.HubName == "bridelio");
            Assert.Empty(Alertas());
        }

        [Fact]
        public void WrongPasswordsUseUpTheAttemptsThenTheAccountIsBlocked()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Page login = app.MainPage;

            // Empty user name and password cost no attempt: the first alert is only "Datos
            // incompletos." and the count below still starts at two remaining.
            Entrar(login, "San Luis Potosi", "", "");
            for (int intento = 0; intento < 3; intento++)
                Entrar(login, "San Luis Potosi", "mgarcia", "otra");

            // Three wrong passwords give 2 remaining, then 1 remaining, then the block, and the
            // app stays on the same Login page object throughout.
            Assert.Same(login, app.MainPage);
            Assert.Equal(new[] { "Datos incompletos.", "Usuario o Password incorrectos. 2 intentos restantes.", "Usuario o Password incorrectos. 1 intentos restantes.", "Se bloqueo usuario por numero de intentos." }, Alertas());
            // Employee 2001's stored EstatusPassword must read 3 after the block.
            Assert.Equal(3, (int)portal.Fila("Empleados", e => (int)e["Numero"] == 2001)["EstatusPassword"]);
        }

        [Fact]
        public void EachUserNameHasItsOwnAttempts()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Page login = app.MainPage;

            Entrar(login, "Monterrey", "jperez", "otra");
            Entrar(login, "Monterrey", "jperez", "otra");
            Entrar(login, "Monterrey", "rh.mty", "otra");

            // The third entry uses a different user and again reports 2 remaining, so attempts are
            // counted per user name, not per screen.
            Assert.Equal(new[] { "Usuario o Password incorrectos. 2 intentos restantes.", "Usuario o Password incorrectos. 1 intentos restantes.", "Usuario o Password incorrectos. 2 intentos restantes." }, Alertas());
            // The second user's stored EstatusPassword stays 0 after one failed attempt.
            Assert.Equal(0, (int)portal.Fila("Usuarios", u => (string)u["Clave"] == "rh.mty")["EstatusPassword"]);
        }

        [Fact]
        public void LogoutReturnsToTheLoginPageWithTheUserName()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "rh.mty", "Rh2024$");
            var menu = Assert.IsType<MenuAnterior>(app.MainPage);

            ((MenuAnteriorVM)menu.BindingContext).RegresarCommand.Execute(null);

            // Esperar is used here before the page is inspected, as with the modal push in the
            // next test.
            Esperar(() => app.MainPage is Login);
            Assert.Equal("rh.mty", Todos<RadEntry>(app.MainPage).First().Text);
            Assert.Contains("¿Desea cerrar sesión?", Alertas());
            // After logout, no registration tagged for the logged-out user may remain.
            Assert.DoesNotContain(NotificationHub.Registrations, r => r.Tags.Contains("usuariosmtyrhmty"));
        }

        [Fact]
        public void TheRegistrationLinkOpensTheRegistrationPageAndBackCloses()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);

            Tocar(app.MainPage, "Registrarse");

            // The registration page is expected as the only modal on the stack, and the back
            // command below must empty the stack again.
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            var vm = Assert.IsType<RegistroVM>(Assert.IsType<Registro>(app.MainPage.Navigation.ModalStack[0]).BindingContext);
            Assert.Equal("Registro de usuarios", vm.Titulo);
            vm.RegresarCommand.Execute(null);
            Assert.Empty(app.MainPage.Navigation.ModalStack);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void ExpiredPasswordIsChangedUnderThePlantRulesBeforeTheMenu()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "San Luis Potosi", "mgarcia", "Slp2024#");
            var cambio = Assert.IsType<ResetPassword>(app.MainPage);
            Assert.Equal("Contraseña vencida", ((ResetPasswordVM)cambio.BindingContext).Titulo);
            RadEntry[] entradas = Todos<RadEntry>(cambio).ToArray();

            // The three pairs are a mismatch, a match with no capital letter, then a valid match.
            // Only the first two raise alerts, and the third leads to the menu.
            foreach (var (nueva, otra) in new[] { ("Nueva2025x", "Nueva2025y"), ("nueva2025x", "nueva2025x"), ("Nueva2025x", "Nueva2025x") })
            {
                entradas[0].Text = nueva;
                entradas[1].Text = otra;
                Tocar(cambio, "Cambiar contraseña");
            }

            Assert.Equal(new[] { "Contraseñas son diferentes.", "La contraseña debe tener al menos 1 mayuscula." }, Alertas());
            Assert.IsType<MenuAnterior>(app.MainPage);
            var empleado = portal.Fila("Empleados", e => (int)e["Numero"] == 2001);
            // The stored password decrypts back to the new value, and EstatusPassword returns to
            // 0.
            Assert.Equal("Nueva2025x", Encrypt.Desencripta((string)empleado["Password"]));
            Assert.Equal(0, (int)empleado["EstatusPassword"]);
        }

        [Fact]
        public void ForgottenPasswordIsMailedToTheEmployee()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            // Only the user name field is filled before the forgot-password link is tapped.
            Todos<RadEntry>(app.MainPage).First().Text = "jperez";

            Tocar(app.MainPage, "Olvide mi contraseña");

            // Single requires exactly one Correos row on the server when this check runs.
            var correo = portal.Servidor.Almacen.Filas("Correos").Single();
            Assert.Equal("jperez@garletra.example", (string)correo["Correo"]);
            Assert.Equal("Su contraseña es: Bride2024!", (string)correo["Body"]);
            Assert.Equal(new[] { "La contraseña fue enviada al correo registrado" }, Alertas());
        }
    }
}
