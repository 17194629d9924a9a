/*
 * Tests the temperatures page for a staff login. Readings are added to the server's Reloj table,
 * dated from the app's own clock, before tile eight is tapped. The test then checks the period's
 * totals, how the temperature and mask pickers narrow the list, and how moving the start date
 * widens the period.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The temperatures tile: the time clock's readings of a period, filtered by temperature and mask, with totals.
    [Collection(EstadoGlobal.Nombre)]
    public class TemperaturasTests : IClassFixture<Portal>
    {
        private readonly Portal portal;

        public TemperaturasTests(Portal portal)
        {
            this.portal = portal;
        }

        // The clock's readings are added once the app is in (at its present time), then the tile is tapped.
        private Temperaturas Abrir(Action<DateTime> lecturas)
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "rh.mty", "Rh2024$");
            // Readings are dated from App.Now rather than the machine clock, so "today" matches
            // the day the page shows.
            lecturas(App.Now.Date);
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion8.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            return Assert.IsType<Temperaturas>(app.MainPage.Navigation.ModalStack[0]);
        }

        private void Lectura(DateTime fecha, int id, double temperatura, string mascarilla)
        {
            // Each call adds one reading row; the date is written in the sortable "s" format.
            portal.Servidor.Almacen.Tabla("Reloj").Add(new JsonObject { ["Empresa"] = "Jaldavan", ["EmpresaReloj"] = "Reloj", ["Fecha"] = fecha.ToString("s"), ["ID"] = id, ["Nombre"] = "Empleado " + id, ["Temperatura"] = temperatura, ["Mascarilla"] = mascarilla });
        }

        [Fact]
        public void TheDaysReadingsShowWithTheirTotalsAndFilterByTemperatureMaskAndPeriod()
        {
            var pagina = Abrir(hoy =>
            {
                Lectura(hoy.AddHours(6), 1001, 36.5, "Si");
                Lectura(hoy.AddHours(7), 1003, 38.1, "No");
                Lectura(hoy.AddHours(8), 1004, 37.9, "Si");
                Lectura(hoy.AddDays(-1).AddHours(6), 1005, 38.4, "No");
            });
            var vm = (TemperaturasVM)pagina.BindingContext;
            // Only today's three readings count. One is normal (36.5), two are high (38.1 and
            // 37.9, so 37.9 is already high), and one has Mascarilla "No".
            Assert.Equal(new[] { 3, 1, 2, 1 }, new[] { vm.Total, vm.TNormal, vm.TAlta, vm.SMascarilla });

            Picker[] selectores = Todos<Picker>(pagina).ToArray();
            // Index 2 of the first picker keeps the high readings, listed latest first: 1004 at
            // 8:00, then 1003 at 7:00. Index 2 of the second picker then keeps the one without a
            // mask.
            selectores[0].SelectedIndex = 2;
            Assert.Equal(new[] { 1004, 1003 }, vm.Temperaturas.Select(t => t.ID));
            selectores[1].SelectedIndex = 2;
            Assert.Equal(1003, vm.Temperaturas.Single().ID);
            // Moving the first date back a day brings in yesterday's reading. With both filters
            // still set, 1003 and 1005 remain, and Total counts all four readings.
            Todos<DatePicker>(pagina).First().Date = App.Now.Date.AddDays(-1);

            Assert.Equal(new[] { 1003, 1005 }, vm.Temperaturas.Select(t => t.ID));
            Assert.Equal(4, vm.Total);
            Assert.Empty(Alertas());
        }
    }
}
