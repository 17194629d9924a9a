/*
 * Tests the suggestion box end to end. Each test starts the app, logs in (as the employee unless
 * told otherwise) and opens tile seven. It then works the list and the entry form, which share one
 * page switched by IsVisibleLista, and checks the view model, the recorded dialogs and the
 * Sugerencias rows in the server store. A test that sends an entry reads its new ID from the top
 * of the list, then reopens it with TocarEntrada to change or delete it. The constructor drops
 * rows above the seed's three IDs so each test begins from the seed.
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
    // The suggestion box from the menu tile: the employee's entries, reading one, sending, changing and
    // deleting one while its window lasts, leaving. Each test starts from the seed's three entries.
    [Collection(EstadoGlobal.Nombre)]
    public class SugerenciasTests : IClassFixture<Portal>
    {
        private readonly Portal portal;
        private App app;
        /// <summary>
        /// Set by Abrir; TocarEntrada, Editor and Pulsar all search this page, so Abrir must run
        /// first.
        /// </summary>
        private Sugerencias pagina;

        public SugerenciasTests(Portal portal)
        {
            this.portal = portal;
            // ToList takes a copy first so the table is not changed while the query over it runs.
            foreach (var agregada in Filas().Where(s => (int)s["ID"] > 3).ToList())
                portal.Servidor.Almacen.Tabla("Sugerencias").Remove(agregada);
        }

        private JsonObject[] Filas() => portal.Servidor.Almacen.Filas("Sugerencias").ToArray();

        private SugerenciasVM Abrir(string usuario = "jperez", string password = "Bride2024!")
        {
            app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", usuario, password);
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion7.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            pagina = Assert.IsType<Sugerencias>(app.MainPage.Navigation.ModalStack[0]);
            return Assert.IsType<SugerenciasVM>(pagina.BindingContext);
        }

        // A tap on an entry's card, as the list builds it once the page has its size.
        private void TocarEntrada(SugerenciasVM vm, int id)
        {
            pagina.Layout(new Rectangle(0, 0, 360, 800));
            var lista = Todos<ListView>(pagina).Single();
            var celda = (ViewCell)lista.ItemTemplate.CreateContent();
            celda.Parent = lista;
            celda.BindingContext = vm.Sugerencias.Single(s => s.ID == id);
            // The cell must hold exactly one tap recognizer anywhere in its tree; Single throws
            // otherwise.
            var tap = Todos<View>(celda).SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            tap.Command.Execute(tap.CommandParameter);
        }

        /// <summary>
        /// Looked up again on each use; the page is expected to hold a single editor for both
        /// reading and writing.
        /// </summary>
        private Editor Editor => Todos<Editor>(pagina).Single();

        private void Pulsar(string texto)
        {
            var boton = Todos<RadButton>(pagina).Single(b => b.Text == texto);
            // A hidden button fails the test instead of running a command a user could not reach.
            Assert.True(boton.IsVisible, texto + " is hidden");
            boton.Command.Execute(boton.CommandParameter);
        }

        // Writes a new entry and sends it (the confirmation is accepted).
        private void Enviar(SugerenciasVM vm, string texto)
        {
            Pulsar("Nueva");
            Editor.Text = texto;
            Pulsar("Enviar");
            // Sending is finished once the page switches back to the list.
            Esperar(() => vm.IsVisibleLista);
        }

        [Fact]
        public void SuggestionTileListsTheEmployeesEntriesNewestFirstMarkingReplies()
        {
            var vm = Abrir();

            Assert.Equal("Buzon de sugerencias", vm.Titulo);
            Assert.Same(vm.Sugerencias, Todos<ListView>(pagina).Single().ItemsSource);
            // Only two of the three seeded rows are listed. No counts from 1 at the newest, and
            // TRespuesta is "R" for an entry with a reply and empty otherwise, which explains the
            // trailing space on the first line.
            Assert.Equal(new[] { "1 El autobus de la ruta 3 llega tarde. ", "2 Poner mas mesas en el comedor. R" },
                vm.Sugerencias.Select(s => $"{s.No} {s.Comentario} {s.TRespuesta}"));
        }

        [Fact]
        public void TappingAnOldEntryShowsItAndItsReplyReadOnly()
        {
            var vm = Abrir();

            // ID 1 is the entry that has a reply.
            TocarEntrada(vm, 1);

            Assert.False(vm.IsVisibleLista);
            Assert.Equal("Poner mas mesas en el comedor.", Editor.Text);
            Assert.True(Editor.IsReadOnly);
            Assert.Equal("Se agregaran diez mesas en febrero.", vm.Respuesta);
            Assert.True(vm.IsVisibleRespuesta);
            // An old entry offers none of the three action buttons.
            Assert.False(Todos<RadButton>(pagina).Any(b => b.IsVisible && b.Text is "Modificar" or "Eliminar" or "Enviar"));
        }

        [Fact]
        public void ANewSuggestionIsSentWithTheEmployeesDataAndListed()
        {
            var vm = Abrir();

            Enviar(vm, "Cambiar el horario del comedor.");

            // The new row is the only one with an ID above the seed range.
            var nueva = Assert.Single(Filas(), s => (int)s["ID"] > 3);
            // The employee's data is copied onto the row. NumeroEmpleado is read back as a number
            // with a fraction, and Tipo is 0 when no type is chosen.
            Assert.Equal(new object[] { "MTY", 1001.0, "PRODUCCION", "SINDICALIZADO", "ENSAMBLE", "TECNICO", 0, "Cambiar el horario del comedor." },
                new object[] { (string)nueva["Planta"], (double)nueva["NumeroEmpleado"], (string)nueva["Area"], (string)nueva["Categoria"], (string)nueva["Departamento"], (string)nueva["Puesto"], (int)nueva["Tipo"], (string)nueva["Comentario"] });
            // The confirmation comes first and then the result; the text is matched exactly as
            // shown, including its double space.
            Assert.Equal(new[] { "¿Está  seguro de enviar la sugerencia?", "Sugerencia enviada." }, Alertas());
            // The entry just sent goes to the top of the list.
            Assert.Equal("Cambiar el horario del comedor.", vm.Sugerencias.First().Comentario);
        }

        [Fact]
        public void AnEntryJustSentCanBeChangedToAComplaint()
        {
            var vm = Abrir();
            Enviar(vm, "Cambiar el horario del comedor.");
            int id = vm.Sugerencias.First().ID;

            TocarEntrada(vm, id);
            // Modificar makes the editor writable and shows the type choice.
            Pulsar("Modificar");
            Assert.False(Editor.IsReadOnly);
            Editor.Text = "El comedor cierra muy temprano.";
            var queja = Todos<RadioButton>(pagina).Single(r => "Queja".Equals(r.Content));
            // The type choice is shown by making the radio button's parent visible, so that parent
            // is checked.
            Assert.True(((View)queja.Parent).IsVisible);
            queja.IsChecked = true;
            Pulsar("Enviar");

            Esperar(() => vm.IsVisibleLista);
            var fila = Filas().Single(s => (int)s["ID"] == id);
            Assert.Equal("El comedor cierra muy temprano.", (string)fila["Comentario"]);
            // The row's Tipo becomes the Queja value, and the result message names the type.
            Assert.Equal((int)TipoSugerencia.Queja, (int)fila["Tipo"]);
            Assert.Equal("Queja enviada.", Alertas().Last());
        }

        [Fact]
        public void AnEntryJustSentCanBeDeleted()
        {
            var vm = Abrir();
            Enviar(vm, "Cambiar el horario del comedor.");

            TocarEntrada(vm, vm.Sugerencias.First().ID);
            Pulsar("Eliminar");

            Esperar(() => vm.IsVisibleLista);
            // Only the seed IDs remain, and the list holds two entries again.
            Assert.Equal(new[] { 1, 2, 3 }, Filas().Select(s => (int)s["ID"]).OrderBy(i => i));
            Assert.Equal(2, vm.Sugerencias.Count);
            Assert.Equal("¿Desea eliminar sugerencia?", Alertas().Last());
        }

        [Fact]
        public void BackFromAnEntryReturnsToTheListAndBackFromTheListLeaves()
        {
            var vm = Abrir();
            TocarEntrada(vm, 2);

            // Back from an entry only switches to the list; the page stays the single modal until
            // RegresarCommand pops it.
            pagina.SendBackButtonPressed();
            Assert.True(vm.IsVisibleLista);
            Assert.Same(pagina, app.MainPage.Navigation.ModalStack.Single());
            vm.RegresarCommand.Execute(null);

            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            Assert.IsType<MenuAnterior>(app.MainPage);
        }

        [Fact]
        public void LogoutFromTheSuggestionsReturnsToTheLoginPage()
        {
            Abrir();

            Todos<Button>(pagina).Single(b => b.Text == "Cerrar sesión").Command.Execute(null);

            Esperar(() => app.MainPage is Login);
            // Logging out removes the notification registration tagged with the employee number.
            Assert.DoesNotContain(NotificationHub.Registrations, r => r.Tags.Contains("num1001"));
        }

        // Rules the suggestion jobs rest on.

        [Fact]
        public void AnEmptySuggestionIsNotSent()
        {
            var vm = Abrir();

            Pulsar("Nueva");
            // Text made only of spaces counts as empty: one dialog, no row, and the form stays
            // open.
            Editor.Text = "  ";
            Pulsar("Enviar");

            Esperar(() => Alertas().Length > 0);
            Assert.Equal(new[] { "Favor de ingresar sugerencia." }, Alertas());
            Assert.Equal(3, Filas().Length);
            Assert.False(vm.IsVisibleLista);
        }

        [Fact]
        public void TheSuggestionBoxIsOnlyForEmployees()
        {
            // A staff login gets a dialog, and no page is pushed.
            app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "rh.mty", "Rh2024$");

            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion7.Comando.Execute(null);

            Esperar(() => Alertas().Length > 0);
            Assert.Equal(new[] { "Opción solo disponible para empleados." }, Alertas());
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }
    }
}
