using System;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using FormsHost;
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
            return Assert.IsType<Vacantes>(app.MainPage.Navigation.ModalStack[0]);
        }

        private static ViewCell Celda(Page pagina, int id)
        {
            return Todos<ListView>(pagina).Single().TemplatedItems.Cast<ViewCell>().Single(c => ((Vacante)c.BindingContext).Id == id);
        }

        private static void Aplicar(ViewCell celda)
        {
            Button boton = Todos<Button>(celda.View).Single();
            boton.Command.Execute(boton.CommandParameter);
        }

        private JsonObject Postulacion(int vacante) => portal.Fila("Postulantes", p => (double)p["VacanteId"] == vacante && (double)p["NumeroEmpleado"] == 1001);

        [Fact]
        public void ApplyingFromTheListAddsTheApplicationAndTheButtonOffersToCancelIt()
        {
            var pagina = Abrir("jperez", "Bride2024!");
            var ids = Todos<ListView>(pagina).Single().TemplatedItems.Select(c => ((Vacante)c.BindingContext).Id).ToArray();
            Assert.Contains(1, ids);
            Assert.Contains(2, ids);
            Assert.DoesNotContain(3, ids);
            Assert.DoesNotContain(4, ids);
            var celda = Celda(pagina, 1);
            Assert.Equal("Aplicar", Todos<Button>(celda.View).Single().Text);

            Forms.Answers.Enqueue("Me interesa el puesto");
            Aplicar(celda);

            Esperar(() => ((Vacante)celda.BindingContext).Boton == "Cancelar");
            Assert.Equal("A", (string)Postulacion(1)["Estatus"]);
            Assert.Equal("Me interesa el puesto", (string)Postulacion(1)["Comentario"]);
            Assert.Equal("¿Desea aplicar a esta vacante? Comentario:", Alertas().Last());
        }
    }
}
