/*
 * Each test starts its own Portal, so every test gets a fresh copy of the seed, and using disposes
 * the server at the end. AbrirChat boots the app, logs in at Monterrey and runs menu option 5. The
 * chat page first shows a list of people, and CitasTests.TocarFila opens a conversation by tapping
 * a row. Assertions read both ChatVM and the rows the portal stored in Mensajes, Notificaciones
 * and Empleados.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using Plugin.Media;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The chat jobs from the menu's Chat tile: jperez (employee 1001) writes with the staff user rh.mty, who has
    // sent him two messages he has not read (seed).
    [Collection(EstadoGlobal.Nombre)]
    public class ChatTests
    {
        /// <summary>
        /// The app is returned through out for the tests that need the menu's view model as well as
        /// the chat page.
        /// </summary>
        private static Page AbrirChat(Portal portal, string usuario, string password, out App app)
        {
            app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", usuario, password);
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion5.Comando.Execute(null);
            var navegacion = app.MainPage.Navigation;
            Esperar(() => navegacion.ModalStack.Count == 1);
            return navegacion.ModalStack[0];
        }

        [Fact]
        public void AnEmployeeSeesTheStaffWithTheirUnreadMessages()
        {
            using var portal = new Portal();
            var vm = (ChatVM)AbrirChat(portal, "jperez", "Bride2024!", out _).BindingContext;

            var rh = vm.Usuarios.Single();
            Assert.Equal(("Recursos Humanos Monterrey", "rh.mty", 2, true), (rh.Name, rh.Clave, rh.MensajesSinLeer, rh.IsVisibleMensajesSinLeer));
            Assert.Equal(("Chat", true), (vm.Titulo, vm.IsVibleLista));
            Assert.Empty(Alertas());
        }

        [Fact]
        public void TheStaffMemberSeesTheEmployeesOfThePlant()
        {
            using var portal = new Portal();
            // An unread message (Estatus P) from employee 1001 to rh.mty, so rh.mty's list shows
            // Juan with one unread.
            portal.Servidor.Almacen.Tabla("Mensajes").Add(new JsonObject { ["Id"] = 4, ["Planta"] = "MTY", ["From"] = "1001", ["To"] = "rh.mty", ["Texto"] = "Gracias", ["Fecha"] = "2025-05-30T09:20:00", ["Estatus"] = "P", ["Tipo"] = "U" });
            var vm = (ChatVM)AbrirChat(portal, "rh.mty", "Rh2024$", out _).BindingContext;

            var juan = vm.Usuarios.Single();
            // The employee's Clave is his number as text, and his name is written surname first.
            Assert.Equal(("Perez Lopez Juan", "1001", "E", 1), (juan.Name, juan.Clave, juan.Tipo, juan.MensajesSinLeer));
            Assert.Equal("rh.mty", vm.Me.Clave);
        }

        [Fact]
        public void OpeningAConversationShowsBothSidesAndReadsTheMessages()
        {
            using var portal = new Portal();
            var pagina = AbrirChat(portal, "jperez", "Bride2024!", out _);
            var vm = (ChatVM)pagina.BindingContext;

            CitasTests.TocarFila(pagina, "Recursos Humanos Monterrey");

            Assert.True(vm.IsVibleChat);
            // One day divider (C) followed by the three text messages (T) of the seed.
            Assert.Equal(new[] { "C", "T", "T", "T" }, vm.Items.Select(i => i.Tipo));
            Assert.Equal(new[] { "Recuerde su cita del lunes.", "Traiga su identificacion.", "Enterado." }, vm.Items.Skip(1).Select(i => i.Text));
            // IsIn is true for the two messages from rh.mty and false for jperez's own reply.
            Assert.Equal(new[] { true, true, false }, vm.Items.Skip(1).Select(i => i.IsIn));
            // Opening the conversation marks every message in the table as read (L).
            Assert.All(portal.Servidor.Almacen.Filas("Mensajes"), m => Assert.Equal("L", (string)m["Estatus"]));
            Assert.Empty(Alertas());
        }

        [Fact]
        public void AnEmployeeSendsAMessage()
        {
            using var portal = new Portal();
            var pagina = AbrirChat(portal, "jperez", "Bride2024!", out _);
            var vm = (ChatVM)pagina.BindingContext;
            CitasTests.TocarFila(pagina, "Recursos Humanos Monterrey");

            // The text goes into the page's single entry, then the send button's command runs as a
            // tap would run it.
            Todos<RadEntry>(pagina).Single().Text = "Llevo la identificacion.";
            var enviar = Todos<Button>(pagina).Single(b => b.Command == vm.NewMessageCommand);
            enviar.Command.Execute(null);

            var mensaje = portal.Fila("Mensajes", m => (int)m["Id"] == 4);
            // The sent message is expected as row Id 4, with the sender's name, surname first, in
            // Nombre.
            Assert.Equal(("1001", "rh.mty", "Llevo la identificacion.", "P", "Perez Lopez Juan"), ((string)mensaje["From"], (string)mensaje["To"], (string)mensaje["Texto"], (string)mensaje["Estatus"], (string)mensaje["Nombre"]));
            var aviso = portal.Fila("Notificaciones", n => true);
            // The same tag as the appointment notices to rh.mty in CitasTests; the title is the
            // sender's name.
            Assert.Equal(("usuariosmtyrhmty", "Perez Lopez Juan"), ((string)aviso["Tag"], (string)aviso["Titulo"]));
            Assert.Equal(("Llevo la identificacion.", true), (vm.Items.Last().Text, vm.Items.Last().IsOut));
            Assert.Equal("", vm.TMensaje);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void TheCameraPhotoBecomesTheAvatar()
        {
            using var portal = new Portal();
            var pagina = AbrirChat(portal, "jperez", "Bride2024!", out _);
            var foto = Path.GetTempFileName();
            // Image bytes from row 101 of EventosImg serve as the photo, written to a temporary
            // file that PhotoPath points at.
            var datos = Convert.FromBase64String((string)portal.Fila("EventosImg", f => (int)f["Id"] == 101)["Imagen"]);
            File.WriteAllBytes(foto, datos);
            CrossMedia.Current.PhotoPath = foto;
            try
            {
                Tocar(pagina, "Tomar Foto");

                // The test holds until the Avatar column is set before comparing bytes, then does
                // the same for the stored preference.
                Esperar(() => portal.Fila("Empleados", e => (int)e["Numero"] == 1001)["Avatar"] != null);
                Assert.Equal(datos, Convert.FromBase64String((string)portal.Fila("Empleados", e => (int)e["Numero"] == 1001)["Avatar"]));
                Esperar(() => App.DPreferencias.Avatar?.SequenceEqual(datos) == true);
            }
            finally
            {
                // CrossMedia.Current is process-wide, so PhotoPath is reset even if an assertion
                // fails.
                CrossMedia.Current.PhotoPath = null;
            }
        }

        [Fact]
        public void BackGoesFromTheConversationToTheListThenToTheMenuWithTheBadgesRefreshed()
        {
            using var portal = new Portal();
            var pagina = AbrirChat(portal, "jperez", "Bride2024!", out var app);
            var vm = (ChatVM)pagina.BindingContext;
            var menu = (MenuAnteriorVM)app.MainPage.BindingContext;
            Assert.Equal(2, menu.ConfOpcion5.Nuevas);
            CitasTests.TocarFila(pagina, "Recursos Humanos Monterrey");

            // The first back leaves the conversation for the list on the same page, and by then
            // the row's unread count is 0.
            vm.RegresarCommand.Execute(null);
            Assert.True(vm.IsVibleLista);
            Assert.Equal(0, vm.Usuarios.Single().MensajesSinLeer);
            vm.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            // The second back closes the page, and the menu's Chat badge drops from 2 to 0.
            Assert.Equal(0, menu.ConfOpcion5.Nuevas);
        }

        // Rules the jobs rest on.

        [Fact]
        public void TheConversationIsInDateOrderWithADividerForEachDay()
        {
            using var portal = new Portal();
            // Inserted at the top of the table although it is the newest message, so the test
            // shows the conversation sorts by date rather than by row order.
            portal.Servidor.Almacen.Tabla("Mensajes").Insert(0, new JsonObject { ["Id"] = 4, ["Planta"] = "MTY", ["From"] = "rh.mty", ["To"] = "1001", ["Texto"] = "Su cita quedo confirmada.", ["Fecha"] = "2025-06-01T10:00:00", ["Estatus"] = "P", ["Tipo"] = "U" });
            var pagina = AbrirChat(portal, "jperez", "Bride2024!", out _);
            var vm = (ChatVM)pagina.BindingContext;

            CitasTests.TocarFila(pagina, "Recursos Humanos Monterrey");

            // The June 1 message gets its own divider at index 4 and comes after the seed's day.
            Assert.Equal(new[] { "C", "T", "T", "T", "C", "T" }, vm.Items.Select(i => i.Tipo));
            Assert.Equal(new DateTime(2025, 6, 1), vm.Items[4].Fecha.Date);
            Assert.Equal("Su cita quedo confirmada.", vm.Items[5].Text);
        }
    }
}
