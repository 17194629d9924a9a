/*
 * Drives the Encuestas page of the running app against the portal server and checks the Respuestas
 * table, the alerts and the modal stack. A test opens the page from the menu, taps buttons on
 * survey cards built from the list's own item template, then fills in and sends the questions
 * page. xUnit makes a new instance of the class for each test while the Portal fixture and its
 * data are shared. The constructor therefore deletes every answer to survey 1 and sets its
 * Aprobacion back to "N" before each test. Survey 1 is Clima laboral, and Comedor is already
 * answered and approved in the seeded data.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using Telerik.XamarinForms.Barcode;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The survey jobs from the menu tile: the list in tabs, answering a survey (through its picture
    // first), the receipt of an approved one, leaving. Each test starts with survey 1 unanswered
    // and needing no approval.
    [Collection(EstadoGlobal.Nombre)]
    public class EncuestasTests : IClassFixture<Portal>
    {
        private readonly Portal portal;
        /// <summary>
        /// Set by AbrirEncuestas, and Modal reads it, so AbrirEncuestas must run first.
        /// </summary>
        private App app;

        public EncuestasTests(Portal portal)
        {
            this.portal = portal;
            foreach (var respuesta in Respuestas(1).ToList())
                portal.Servidor.Almacen.Tabla("Respuestas").Remove(respuesta);
            // Undoes the test that switches survey 1 to needing approval.
            portal.Fila("Encuestas", e => (int)e["ID"] == 1)["Aprobacion"] = "N";
        }

        /// <summary>
        /// Materialized to an array, so callers can remove rows while walking it.
        /// </summary>
        private JsonObject[] Respuestas(int encuesta) => portal.Servidor.Almacen.Filas("Respuestas").Where(r => (int)r["ID"] == encuesta).ToArray();

        /// <summary>
        /// Index 0 is the Encuestas page, and index 1 is whatever page it opened on top.
        /// </summary>
        private Page Modal(int nivel) => app.MainPage.Navigation.ModalStack[nivel];

        private EncuestasVM AbrirEncuestas()
        {
            app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "jperez", "Bride2024!");
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion6.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            var vm = Assert.IsType<EncuestasVM>(Assert.IsType<Encuestas>(Modal(0)).BindingContext);
            // The shown tab is set after the page loads its surveys, and Pulsar reads it, so
            // waiting here avoids a null.
            Esperar(() => vm.Tab != null);
            return vm;
        }

        /// <summary>
        /// Tab 0 holds every survey. Single fails if the title is missing or repeated.
        /// </summary>
        private static Encuesta Titulada(EncuestasVM vm, string titulo) => vm.Tabs[0].Datos.Cast<Encuesta>().Single(e => e.Titulo == titulo);

        // A tap on a button of a survey's card, as the list of the tab shown builds it.
        private void Pulsar(EncuestasVM vm, string titulo, string boton)
        {
            // Exactly one ListView is expected in the shown tab.
            var lista = Todos<ListView>(vm.Tab.Content).Single();
            // A fresh cell from the template, parented to the list and given the survey as its
            // context, so its buttons' text, visibility, command and parameter bind as they do on
            // screen.
            var celda = (ViewCell)lista.ItemTemplate.CreateContent();
            celda.Parent = lista;
            celda.BindingContext = Titulada(vm, titulo);
            var pulsado = Todos<Button>(celda.View).Single(b => b.Text == boton);
            // A hidden button could not be tapped on a device, so the test fails here rather than
            // running its command.
            Assert.True(pulsado.IsVisible, boton + " is hidden");
            pulsado.Command.Execute(pulsado.CommandParameter);
        }

        // Survey 1 opened from its card: its picture first, then its questions.
        private RespuestasVM AbrirClima(EncuestasVM vm)
        {
            Pulsar(vm, "Clima laboral", "Participar>>");
            // The picture page opens above the list.
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2);
            var antes = Assert.IsType<ImagenAntesEncuestasVM>(Assert.IsType<ImagenAntesEncuestas>(Modal(1)).BindingContext);
            Assert.NotNull(antes.Source);
            // Back from the picture replaces it with the questions page, so the stack stays at
            // two.
            antes.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2 && Modal(1) is Respuestas);
            return Assert.IsType<RespuestasVM>(Modal(1).BindingContext);
        }

        [Fact]
        public void SurveyTileListsThePublishedSurveysInTabsMarkingTheAnswered()
        {
            var vm = AbrirEncuestas();

            // Tab 0 gathers all surveys, and each other tab holds the surveys of one area.
            Assert.Equal(new[] { "Todas: Clima laboral, Comedor", "RH: Clima laboral", "SRV: Comedor" },
                vm.Tabs.Select(t => t.HeaderText + ": " + string.Join(", ", t.Datos.Cast<Encuesta>().Select(e => e.Titulo))));
            Assert.Same(vm.Tabs[0], vm.Tab.BindingContext);
            // Only survey 1 is unanswered, hence one new survey.
            Assert.Equal("1 Nuevas", vm.SNuevas);
            // In list order, Clima laboral is unanswered, and Comedor is answered and shows its
            // receipt button.
            Assert.Equal(new[] { false, true }, vm.Tabs[0].Datos.Cast<Encuesta>().Select(e => e.EsContestada));
            Assert.Equal(new[] { false, true }, vm.Tabs[0].Datos.Cast<Encuesta>().Select(e => e.IsVisibleComprobante));
        }

        [Fact]
        public void AnsweringASurveySavesOneAnswerPerQuestionAndMarksItAnswered()
        {
            var vm = AbrirEncuestas();
            var respuestas = AbrirClima(vm);
            Assert.Equal(new[] { "1 ¿Como califica el ambiente en su area?", "2 ¿Que le gustaria mejorar?" }, respuestas.Preguntas.Select(p => $"{p.NumeroPregunta} {p.Descripcion}"));
            // The questions of an unanswered survey are editable.
            Assert.All(respuestas.Preguntas, p => Assert.True(p.IsEnabled));

            respuestas.Preguntas[0].RespuestaAbierta = "Bueno";
            respuestas.Preguntas[1].RespuestaMultiple2 = true;
            // The confirmation is answered, the answers are sent and the page closes.
            respuestas.EnviarCommand.Execute(null);

            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            Assert.Equal(new[] { "¿Desea enviar respuestas?", "Respuestas enviada." }, Alertas());
            // One row per question for employee 1001. The second question only has a
            // multiple-choice answer, so its open answer is empty, hence the double space.
            Assert.Equal(new[] { "1 1001 Bueno false", "2 1001  true" },
                Respuestas(1).OrderBy(r => (int)r["IDPregunta"]).Select(r => $"{r["IDPregunta"]} {r["NumeroEmpleado"]} {r["RespuestaAbierta"]} {r["RespuestaMultiple2"]}"));
            Assert.True(Titulada(vm, "Clima laboral").EsContestada);
            // With no new surveys, the count text is empty.
            Assert.Equal("", vm.SNuevas);
        }

        [Fact]
        public void TheReceiptOfAnApprovedSurveyShowsTheDecisionAndTheQr()
        {
            var vm = AbrirEncuestas();

            Pulsar(vm, "Comedor", "Comprobante");

            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2);
            var comprobante = Assert.IsType<Comprobante>(Modal(1));
            var recibo = Assert.IsType<ComprobanteVM>(comprobante.BindingContext);
            // The receipt of Comedor shows the accepted status, its image, green text, the
            // approval date and the message.
            Assert.Equal(new object[] { "Aceptado", "Aceptado.png", Color.Green, new DateTime(2025, 1, 11, 9, 0, 0), "Presente este comprobante en el comedor." },
                new object[] { recibo.EstatusEncuesta, recibo.EstatusImagen, recibo.ColorTexto, recibo.Fecha, recibo.Texto });
            // The barcode's value carries the plant, the survey id and the employee number.
            Assert.Equal("Garletra MTY 2 1001", Todos<RadBarcode>(comprobante).Single().Value);
        }

        [Fact]
        public void BackFromTheListReturnsToTheMenuWithItsBadgeRefreshed()
        {
            var vm = AbrirEncuestas();
            var menu = (MenuAnteriorVM)app.MainPage.BindingContext;
            // An answer saved straight into the store, bypassing the app.
            portal.Servidor.Almacen.Tabla("Respuestas").Add(new JsonObject { ["ID"] = 1, ["IDPregunta"] = 1, ["Planta"] = "MTY", ["NumeroEmpleado"] = "1001", ["FechaCaptura"] = "2025-01-12T10:00:00" });
            // The badge still shows the count read when the page opened.
            Assert.Equal(1, menu.ConfOpcion6.Nuevas);

            vm.RegresarCommand.Execute(null);

            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            // Going back re-reads the count, which is now zero.
            Assert.Equal(0, menu.ConfOpcion6.Nuevas);
        }

        // Rules the survey jobs rest on.

        [Fact]
        public void ASurveyWithAnUnansweredQuestionIsNotSent()
        {
            var respuestas = AbrirClima(AbrirEncuestas());

            respuestas.Preguntas[0].RespuestaAbierta = "Bueno";
            respuestas.EnviarCommand.Execute(null);

            Esperar(() => Alertas().Length > 0);
            // Only this one alert, with no confirmation first, because the check runs before
            // asking.
            Assert.Equal(new[] { "Favor de contestar todas las preguntas." }, Alertas());
            // Nothing is saved, and the questions page stays open.
            Assert.Empty(Respuestas(1));
            Assert.IsType<Respuestas>(Modal(1));
        }

        [Fact]
        public void AnswersTheServiceRefusesAreToldAndTheSurveyStaysOpen()
        {
            var respuestas = AbrirClima(AbrirEncuestas());
            // Question 2 is removed from the store so the service rejects its answer. The finally
            // block restores it because later tests share the data.
            var retirada = portal.Fila("Preguntas", p => (int)p["IDEncuesta"] == 1 && (int)p["ID"] == 2);
            portal.Servidor.Almacen.Tabla("Preguntas").Remove(retirada);
            try
            {
                respuestas.Preguntas[0].RespuestaAbierta = "Bueno";
                respuestas.Preguntas[1].RespuestaMultiple1 = true;
                respuestas.EnviarCommand.Execute(null);

                Esperar(() => Alertas().Length == 2);
                // The confirmation comes first, then the refusal, and nothing is stored.
                Assert.Equal(new[] { "¿Desea enviar respuestas?", "Pregunta no registrada." }, Alertas());
                Assert.Empty(Respuestas(1));
                Assert.IsType<Respuestas>(Modal(1));
            }
            finally
            {
                portal.Servidor.Almacen.Tabla("Preguntas").Add(retirada);
            }
        }

        [Fact]
        public void AnAnsweredSurveyDoesNotOpenAgain()
        {
            var vm = AbrirEncuestas();

            // Comedor is already answered, so Participar opens nothing.
            Pulsar(vm, "Comedor", "Participar>>");

            Assert.Single(app.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void ASurveyThatNeedsApprovalShowsItsReceiptRightAfterSending()
        {
            // Set before opening, so the app reads the survey as needing approval. The constructor
            // resets it for later tests.
            portal.Fila("Encuestas", e => (int)e["ID"] == 1)["Aprobacion"] = "S";
            var vm = AbrirEncuestas();
            var respuestas = AbrirClima(vm);
            respuestas.Preguntas[0].RespuestaAbierta = "Bueno";
            respuestas.Preguntas[1].RespuestaMultiple1 = true;

            respuestas.EnviarCommand.Execute(null);

            // Instead of closing, the questions page is replaced by the receipt.
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2 && Modal(1) is Comprobante);
            // Only the confirmation shows, and no sent alert follows on this path.
            Assert.Equal(new[] { "¿Desea enviar respuestas?" }, Alertas());
            Assert.Equal(2, Respuestas(1).Length);
            Assert.True(Titulada(vm, "Clima laboral").IsVisibleComprobante);
        }
    }
}
