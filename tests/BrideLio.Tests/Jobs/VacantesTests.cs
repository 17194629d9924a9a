/*
 * Tests the vacancies page. Each test logs in, opens tile two, and applies or withdraws through a
 * list cell's button or the detail page. It then checks each Vacante's Boton text and the
 * employee's rows in Postulantes. The host's prompt takes its reply from Forms.Answers, so a reply
 * is queued before the tap, and the prompt's text appears among the recorded dialogs. Some tests
 * add their own vacancies with IDs 20 to 22, each with an optional application row in a given
 * status.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using FormsHost;
using HrPortal;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The vacancies tile: the list of the plant's open vacancies, applying and withdrawing from the list
    // and from the detail page.
    [Collection(EstadoGlobal.Nombre)]
    public class VacantesTests : IClassFixture<Portal>
    {
        private readonly Portal portal;

        public VacantesTests(Portal portal)
        {
            this.portal = portal;
        }

        private Vacantes Abrir(string usuario, string password)
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", usuario, password);
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion2.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            var pagina = Assert.IsType<Vacantes>(app.MainPage.Navigation.ModalStack[0]);
            // The first tab, and with it the list, is shown when the page appears.
            Esperar(() => Todos<ListView>(pagina).Any());
            return pagina;
        }

        private static ViewCell Celda(Page pagina, int id)
        {
            // Uses the cells the list has built, so the list must be showing; Single throws if the
            // vacancy is not listed.
            return Todos<ListView>(pagina).Single().TemplatedItems.Cast<ViewCell>().Single(c => ((Vacante)c.BindingContext).Id == id);
        }

        private static void Aplicar(ViewCell celda)
        {
            // Each cell holds one button, whose text is Aplicar, Cancelar or No Aprobado depending
            // on the application.
            Button boton = Todos<Button>(celda.View).Single();
            boton.Command.Execute(boton.CommandParameter);
        }

        /// <summary>
        /// The test employee's application to a vacancy. Almacen.Numero compares the stored values
        /// as numbers, and the result is null when there is no such row.
        /// </summary>
        private JsonObject Postulacion(int vacante) => portal.Fila("Postulantes", p => Almacen.Numero(p["VacanteId"]) == vacante && Almacen.Numero(p["NumeroEmpleado"]) == 1001);

        [Fact]
        public void ApplyingFromTheListAddsTheApplicationAndTheButtonOffersToCancelIt()
        {
            var pagina = Abrir("jperez", "Bride2024!");
            // Vacancies 1 and 2 are open to this user; 3 and 4 are not listed.
            var ids = Todos<ListView>(pagina).Single().TemplatedItems.Select(c => ((Vacante)c.BindingContext).Id).ToArray();
            Assert.Contains(1, ids);
            Assert.Contains(2, ids);
            Assert.DoesNotContain(3, ids);
            Assert.DoesNotContain(4, ids);
            var celda = Celda(pagina, 1);
            Assert.Equal("Aplicar", Todos<Button>(celda.View).Single().Text);

            // Queued before the tap so the comment prompt receives it as the user's reply.
            Forms.Answers.Enqueue("Me interesa el puesto");
            Aplicar(celda);

            // Once the application is stored the cell offers Cancelar, and the row holds status A
            // and the comment.
            Esperar(() => ((Vacante)celda.BindingContext).Boton == "Cancelar");
            Assert.Equal("A", (string)Postulacion(1)["Estatus"]);
            Assert.Equal("Me interesa el puesto", (string)Postulacion(1)["Comentario"]);
            Assert.Equal("¿Desea aplicar a esta vacante? Comentario:", Alertas().Last());
        }

        [Fact]
        public void WithdrawingFromTheDetailCancelsTheApplicationAndTheListOffersToApplyAgain()
        {
            var pagina = Abrir("jperez", "Bride2024!");
            // The cell's view has exactly one recognizer, the tap that opens the detail.
            var tap = (TapGestureRecognizer)Celda(pagina, 2).View.GestureRecognizers.Single();
            tap.Command.Execute(tap.CommandParameter);
            var modales = Application.Current.MainPage.Navigation.ModalStack;
            Esperar(() => modales.Count == 2);
            var detalle = Assert.IsType<VacantesDet>(modales[1]);
            var vm = (VacantesDetVM)detalle.BindingContext;
            // The detail receives the list's items together with the index of the tapped one.
            Assert.Equal(2, vm.Items[vm.Index].Id);
            Assert.Contains(Todos<Label>(detalle), l => l.Text == "En revision por RH" && l.IsVisible);

            Forms.Answers.Enqueue("Ya no me interesa");
            // Withdrawing asks for a comment too, hence the queued reply. The row changes to
            // status C rather than being removed.
            Tocar(detalle, "Cancelar");
            Esperar(() => (string)Postulacion(2)["Estatus"] == "C");
            vm.RegresarCommand.Execute(null);

            Esperar(() => modales.Count == 1);
            Assert.Equal("Ya no me interesa", (string)Postulacion(2)["Comentario"]);
            // After returning, the list cell offers Aplicar again.
            Assert.Equal("Aplicar", ((Vacante)Celda(pagina, 2).BindingContext).Boton);
        }

        private void Vacante(int id, string estatus)
        {
            // Every added vacancy belongs to the same plant, has a fixed past publication date and
            // Estatus 0. A null status adds no application row.
            portal.Servidor.Almacen.Tabla("Vacantes").Add(new JsonObject { ["Id"] = id, ["Planta"] = "MTY", ["Puesto"] = "Puesto " + id, ["FechaInicioPublicacion"] = "2025-01-01T08:00:00", ["Estatus"] = 0 });
            if (estatus != null)
                portal.Servidor.Almacen.Tabla("Postulantes").Add(new JsonObject { ["Planta"] = "MTY", ["VacanteId"] = id, ["NumeroEmpleado"] = 1001, ["Estatus"] = estatus });
        }

        [Fact]
        public void ApplyingAgainReactivatesTheWithdrawnApplication()
        {
            // A withdrawn application (C) shows Aplicar. Applying again updates that same row to A
            // instead of adding a second one.
            Vacante(20, "C");
            var celda = Celda(Abrir("jperez", "Bride2024!"), 20);
            Assert.Equal("Aplicar", ((Vacante)celda.BindingContext).Boton);

            Aplicar(celda);

            Esperar(() => (string)Postulacion(20)["Estatus"] == "A");
            Assert.Single(portal.Servidor.Almacen.Filas("Postulantes"), p => Almacen.Numero(p["VacanteId"]) == 20);
        }

        [Fact]
        public void AnApplicationTurnedDownIsOnlyToldAndNothingIsSent()
        {
            // With a turned-down application (N), the button reads "No Aprobado"; tapping it only
            // shows a dialog and leaves the status as it was.
            Vacante(21, "N");
            var celda = Celda(Abrir("jperez", "Bride2024!"), 21);

            Aplicar(celda);

            Esperar(() => Alertas().Contains("Su postulación a esta vacante no fue aprobada."));
            Assert.Equal("N", (string)Postulacion(21)["Estatus"]);
            Assert.Equal("No Aprobado", ((Vacante)celda.BindingContext).Boton);
        }

        [Fact]
        public void DismissingTheCommentSendsNoApplication()
        {
            Vacante(22, null);
            var celda = Celda(Abrir("jperez", "Bride2024!"), 22);

            // A null reply stands for dismissing the prompt: no row is added and the button stays
            // Aplicar.
            Forms.Answers.Enqueue(null);
            Aplicar(celda);

            Esperar(() => Alertas().Contains("¿Desea aplicar a esta vacante? Comentario:"));
            Assert.Null(Postulacion(22));
            Assert.Equal("Aplicar", ((Vacante)celda.BindingContext).Boton);
        }

        [Fact]
        public void TheBackButtonReturnsToTheMenu()
        {
            var pagina = Abrir("jperez", "Bride2024!");

            Assert.True(pagina.SendBackButtonPressed());

            Esperar(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0);
            Assert.IsType<MenuAnterior>(Application.Current.MainPage);
        }

        [Fact]
        public void AStaffUserSeesTheVacanciesWithoutTheApplyButton()
        {
            var pagina = Abrir("rh.mty", "Rh2024$");

            var celda = Celda(pagina, 1);
            // A staff user's cells still hold the button, but it is hidden.
            Assert.False(Todos<Button>(celda.View).Single().IsVisible);
        }
    }
}
