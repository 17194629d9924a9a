/*
 * Boots the app against the class's shared portal, logs in at Monterrey, runs menu option 13 and
 * works on the single modal page it opens. The first test steps through the plant's two audits,
 * whose order wraps around in both directions, and checks the URL of the score page. The second
 * test empties the Auditorias table and restores it in finally, because the data is shared with
 * the first test.
 */
using System.Linq;
using System.Windows.Input;
using BrideLio.Portable;
using BrideLio.Portable.ViewModel;
using BrideLio.Portable.Views;
using BrideLio.Tests.DataLayer;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The plant's audits, one score page at a time, from the menu's Auditorias tile.
    [Collection(EstadoGlobal.Nombre)]
    public class AuditoriasTests : IClassFixture<Portal>
    {
        private readonly Portal portal;

        public AuditoriasTests(Portal portal)
        {
            this.portal = portal;
        }

        /// <summary>
        /// Fails unless exactly one modal page is open and that page is an Auditorias.
        /// </summary>
        private Auditorias Abrir(string planta, string usuario, string password)
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, planta, usuario, password);
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion13.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            return (Auditorias)app.MainPage.Navigation.ModalStack.Single();
        }

        /// <summary>
        /// Runs the command of the single ImageButton bound to it, so the test also fails if the
        /// page offers no such button, or two.
        /// </summary>
        private static void Tocar(Page pagina, ICommand comando)
        {
            Todos<ImageButton>(pagina).Single(b => b.Command == comando).Command.Execute(null);
        }

        [Fact]
        public void TheAuditsOfThePlantAreSteppedThroughWithTheirScorePages()
        {
            var pagina = Abrir("Monterrey", "jperez", "Bride2024!");
            var vm = (AuditoriasVM)pagina.BindingContext;
            Assert.Equal("Auditoria 5S Ensamble", vm.Titulo);
            // Empresa comes from App.Empresa, which Portal sets. A Source that is not a URL gives
            // null and fails the check.
            Assert.Equal("https://scores.example/Calificacion?Empresa=Garletra&Planta=MTY&Tipo=5S&Codigo=A01&Niveles=3", Todos<CalifWebView>(pagina).Single().Source is UrlWebViewSource s ? s.Url : null);

            Tocar(pagina, vm.SiguienteCommand);
            Esperar(() => vm.Titulo == "Auditoria de seguridad");
            Assert.EndsWith("Tipo=SEG&Codigo=S02&Niveles=2", vm.Url);
            Tocar(pagina, vm.SiguienteCommand);
            // A second Siguiente wraps from the last audit to the first, and Anterior below wraps
            // from the first back to the last.
            Esperar(() => vm.Titulo == "Auditoria 5S Ensamble");
            Tocar(pagina, vm.AnteriorCommand);
            Esperar(() => vm.Titulo == "Auditoria de seguridad");
            Tocar(pagina, vm.RegresarCommand);

            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void APlantWithoutAuditsShowsNoScorePage()
        {
            var auditorias = portal.Servidor.Almacen.Tabla("Auditorias");
            // Copied before Clear so the rows can be put back.
            var todas = auditorias.ToArray();
            auditorias.Clear();
            try
            {
                var vm = (AuditoriasVM)Abrir("Monterrey", "rh.mty", "Rh2024$").BindingContext;

                Assert.Null(vm.Url);
                Assert.False(vm.IsBusy);
                Assert.Empty(Alertas());
            }
            finally
            {
                foreach (var auditoria in todas)
                    auditorias.Add(auditoria);
            }
        }
    }
}
