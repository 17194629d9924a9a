/*
 * Drives the app's news pages end to end against the in-process portal server. Each test starts
 * the app, logs in, and opens the news tile (or tile nine) from the menu. It then taps, swipes and
 * goes back as a user would, and checks the view models, the dialogs recorded by the host and the
 * rows in the server's store. The constructor resets the store: it empties NoticiasView and drops
 * news rows added by earlier tests. Page depth is read from the modal stack: the list at 0, the
 * detail at 1, and the picture or profile at 2. Results arrive after commands return, so the tests
 * poll with Esperar.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using BrideLio.Portable;
using BrideLio.Portable.ViewModel;
using BrideLio.Portable.Views;
using BrideLio.Tests.DataLayer;
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The news jobs from the menu tile: the list in tabs, an item's detail, its attachment, leaving;
    // and the profile opened from the news page's avatar. Each test starts with no view recorded.
    [Collection(EstadoGlobal.Nombre)]
    public class NoticiasTests : IClassFixture<Portal>
    {
        /// <summary>
        /// One fixture instance serves every test of this class. The collection attribute keeps
        /// these tests from running in parallel with the other job classes, which share the data
        /// folder setting and Forms.Dialogs.
        /// </summary>
        private readonly Portal portal;
        /// <summary>
        /// Set by AbrirNoticias or by a test that starts the app itself; Modal reads it, so it must
        /// be set first.
        /// </summary>
        private App app;

        public NoticiasTests(Portal portal)
        {
            this.portal = portal;
            // Views are cleared so each test's view counts start from zero; TappingAnItem asserts
            // exactly one recorded view.
            portal.Servidor.Almacen.Tabla("NoticiasView").Clear();
            // Seed news rows have Ids 1 to 3, so only rows added by tests are removed. ToList
            // takes a copy first so the table is not changed while the query over it runs.
            foreach (var agregada in portal.Servidor.Almacen.Filas("Noticias").Where(n => (int)n["Id"] > 3).ToList())
                portal.Servidor.Almacen.Tabla("Noticias").Remove(agregada);
        }

        /// <summary>
        /// Level 0 is the first page pushed over the menu.
        /// </summary>
        private Page Modal(int nivel) => app.MainPage.Navigation.ModalStack[nivel];

        private NoticiasVM AbrirNoticias()
        {
            // A fresh app with its own data folder on every call, so no login or preference
            // carries over between tests.
            app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "jperez", "Bride2024!");
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion4.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            var vm = Assert.IsType<NoticiasVM>(Assert.IsType<Noticias>(Modal(0)).BindingContext);
            // The current tab is set only once the news have loaded; the tests read Tabs and
            // Tab.Content straight after.
            Esperar(() => vm.Tab != null);
            return vm;
        }

        /// <summary>
        /// Looks only in the first tab, the one holding every item; Single throws on a missing or
        /// duplicated title.
        /// </summary>
        private static Noticia Titulada(NoticiasVM vm, string titulo) => vm.Tabs[0].Datos.Cast<Noticia>().Single(n => n.Titulo == titulo);

        private static void Tocar(View vista)
        {
            // Runs the recognizer's command with its own parameter, which is what a tap does;
            // First throws if the view has no tap recognizer.
            var tap = vista.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            tap.Command.Execute(tap.CommandParameter);
        }

        // A tap on an item's card: the list's cell for that item, as the list builds it.
        private NoticiasDetVM AbrirDetalle(NoticiasVM vm, string titulo)
        {
            // The cell is built from the list's template rather than taken from realised cells,
            // and it is given the list as parent before its item. This places it in the list's
            // element tree the way a cell the list creates would be.
            var lista = Todos<ListView>(vm.Tab.Content).Single();
            var celda = (ViewCell)lista.ItemTemplate.CreateContent();
            celda.Parent = lista;
            celda.BindingContext = Titulada(vm, titulo);
            // The tap recognizer sits on the frame's content, not on the frame itself.
            Tocar(((Frame)celda.View).Content);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2);
            return Assert.IsType<NoticiasDetVM>(Assert.IsType<NoticiasDet>(Modal(1)).BindingContext);
        }

        private static byte[] Bytes(ImageSource foto)
        {
            // Reads the whole picture stream into memory. The cast throws if the source is not a
            // stream source, and Result blocks until the stream is open.
            using var memoria = new MemoryStream();
            ((StreamImageSource)foto).Stream(CancellationToken.None).Result.CopyTo(memoria);
            return memoria.ToArray();
        }

        /// <summary>
        /// A snapshot of the view rows, read again on each call so that polling sees new rows.
        /// </summary>
        private JsonObject[] Vistas() => portal.Servidor.Almacen.Filas("NoticiasView").ToArray();

        [Fact]
        public void NewsTileListsTheAudiencesNewsInTabsWithTheirPictures()
        {
            var vm = AbrirNoticias();

            // The first tab holds every item; each label then gets a tab with its own items.
            // "Nuevo comedor" is in GEN only and "Vacunacion" in SAL only.
            Assert.Equal(new[] { "Todas: Nuevo comedor, Vacunacion", "GEN: Nuevo comedor", "SAL: Vacunacion" },
                vm.Tabs.Select(t => t.HeaderText + ": " + string.Join(", ", t.Datos.Cast<Noticia>().Select(n => n.Titulo))));
            Assert.Same(vm.Tabs[0], vm.Tab.BindingContext);
            Assert.Same(vm.Tabs[0].Datos, Todos<ListView>(vm.Tab.Content).Single().ItemsSource);
            // Both seeded items are unseen at the start; after one item is viewed the text drops
            // to "1 Nuevas".
            Assert.Equal("2 Nuevas", vm.SNuevas);
            // The PDF's card shows the PDF picture kept beside it, not the PDF.
            foreach (var noticia in vm.Tabs[0].Datos.Cast<Noticia>())
            {
                // Pictures load after the list is shown, so the test waits for each item's source
                // separately.
                Esperar(() => noticia.Source != null);
                // The first four bytes must be the PNG file signature.
                Assert.Equal("\x89PNG", new string(Bytes(noticia.Source).Take(4).Select(b => (char)b).ToArray()));
            }
            // Loading the list must raise no dialog.
            Assert.Empty(Alertas());
        }

        [Fact]
        public void TappingAnItemRecordsItsViewAndOpensItsDetail()
        {
            var vm = AbrirNoticias();

            var detalle = AbrirDetalle(vm, "Nuevo comedor");

            // The detail receives the same item instance and the first tab's items in the same
            // order, which is why swiping lines up with the list.
            Assert.Same(Titulada(vm, "Nuevo comedor"), detalle.CurrentItem);
            Assert.Equal(vm.Tabs[0].Datos.Cast<Noticia>(), detalle.Items);
            // Opening the detail counts a view on the item and writes one row holding the item Id,
            // the plant code and the employee number.
            Assert.Equal(1, Titulada(vm, "Nuevo comedor").Vistas);
            Assert.Equal("1 Nuevas", vm.SNuevas);
            var vista = Assert.Single(Vistas());
            // Packing the three fields into arrays lets one Equal check them all and show every
            // value on failure.
            Assert.Equal(new object[] { 1, "MTY", "1001" }, new object[] { (int)vista["Id"], (string)vista["Planta"], (string)vista["NumeroEmpleado"] });
        }

        [Fact]
        public void SwipingInTheDetailShowsTheNextItemAndRecordsItsView()
        {
            var detalle = AbrirDetalle(AbrirNoticias(), "Nuevo comedor");
            var slides = Todos<RadSlideView>(Modal(1)).Single();

            // Setting SelectedIndex stands for a swipe; index 1 is the second entry in Items,
            // which is "Vacunacion".
            slides.SelectedIndex = 1;

            Assert.Equal("Vacunacion", detalle.CurrentItem.Titulo);
            // The view for the swiped-to item is recorded after the index changes, so the test
            // waits for the row and the count.
            Esperar(() => Vistas().Length == 2);
            Esperar(() => detalle.CurrentItem.Vistas == 1);
            // Ids are sorted because the order in which the two rows arrive is not fixed.
            Assert.Equal(new[] { 1, 2 }, Vistas().Select(v => (int)v["Id"]).OrderBy(i => i));
        }

        [Fact]
        public void TappingTheDetailsPictureShowsItFromTheFileStoreAndBackReturns()
        {
            AbrirDetalle(AbrirNoticias(), "Nuevo comedor");
            // The detail's picture is the only image in the slide view that has a gesture
            // recognizer.
            var foto = Todos<Image>(Todos<RadSlideView>(Modal(1)).Single()).Single(i => i.GestureRecognizers.Count > 0);

            Tocar(foto);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 3);
            var imagen = Assert.IsType<NoticiasImagenVM>(Assert.IsType<NoticiasImagen>(Modal(2)).BindingContext);
            // The picture page's URL is the server base address, then archivos/noticias/, then the
            // item's file name.
            Assert.Equal(portal.Servidor.BaseAddress + "archivos/noticias/comedor.png", imagen.URL);

            // Back from the picture pops only the picture page and leaves the detail on top.
            imagen.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2);
            Assert.IsType<NoticiasDet>(Modal(1));
        }

        [Fact]
        public void BackFromTheDetailAndTheListReturnsToTheMenuWithItsBadgeRefreshed()
        {
            var vm = AbrirNoticias();
            var detalle = AbrirDetalle(vm, "Vacunacion");
            var menu = (MenuAnteriorVM)app.MainPage.BindingContext;
            // The badge still shows 2 after the view is recorded; it is refreshed only when the
            // menu is reached again, where it shows 1.
            Assert.Equal(2, menu.ConfOpcion4.Nuevas);

            detalle.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            vm.RegresarCommand.Execute(null);

            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            Assert.Equal(1, menu.ConfOpcion4.Nuevas);
        }

        [Fact]
        public void TappingTheAvatarShowsTheProfileWhereAnAvatarIsChosen()
        {
            AbrirNoticias();
            // The news page's avatar opens the profile as the second modal.
            Tocar(Todos<AvatarView>(Modal(0)).Single());
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2);
            var perfil = Assert.IsType<InformacionVM>(Assert.IsType<Informacion>(Modal(1)).BindingContext);
            // Every profile field comes from the logged-in employee's record; Turno and Ruta are
            // compared as text.
            Assert.Equal(new[] { "1001", "MTY", "PRODUCCION", "ENSAMBLE", "TECNICO", "SINDICALIZADO", "1", "3" },
                new[] { perfil.Numero, perfil.Planta, perfil.Area, perfil.Depto, perfil.Puesto, perfil.Categoria, perfil.Turno, perfil.Ruta });

            // Tapping the profile's avatar opens the chooser. Each option button carries its
            // number as a string parameter, which is why the match uses "3".Equals.
            Tocar(Todos<AvatarView>(Modal(1)).Single());
            Assert.True(perfil.IsOpen);
            var opcion = Todos<ImageButton>(Modal(1)).Single(b => "3".Equals(b.CommandParameter));
            opcion.Command.Execute(opcion.CommandParameter);

            // Option "3" gives the file name Avatar03.png. The name is both shown on the profile
            // and kept in the app's preferences.
            Assert.Equal("Avatar03.png", perfil.Avatar);
            Assert.Equal("Avatar03.png", App.DPreferencias.NombreAvatar);
            perfil.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            // Back from the profile leaves the news list on top.
            Assert.IsType<Noticias>(Modal(0));
        }

        [Fact]
        public void TileNineListsOnlyTheNewsOfItsCategory()
        {
            // Tile nine opens a different page, so this test starts the app itself instead of
            // using AbrirNoticias.
            app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "jperez", "Bride2024!");

            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion9.Comando.Execute(null);

            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            var vm = Assert.IsType<NoticiasCategoriaVM>(Assert.IsType<NoticiasCategoria>(Modal(0)).BindingContext);
            Assert.Equal(("Noticias generales", "GEN"), (vm.Titulo, vm.Filtro));
            // The category page keeps only the GEN item out of the seeded two.
            Assert.Equal(new[] { "Nuevo comedor" }, vm.Datos.Select(n => n.Titulo));
            Assert.Same(vm.Datos, Todos<ListView>(Modal(0)).Single().ItemsSource);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void TheBackButtonReturnsFromTheNewsPagesToTheMenu()
        {
            AbrirNoticias();
            var menu = (MenuAnteriorVM)app.MainPage.BindingContext;

            // SendBackButtonPressed returns true when the page handles back itself, here by
            // leaving to the menu.
            Assert.True(Modal(0).SendBackButtonPressed());
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            // The same menu view model is reused after the first page closes, so tile nine is
            // opened from it.
            menu.ConfOpcion9.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            Assert.True(Modal(0).SendBackButtonPressed());

            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            Assert.Empty(Alertas());
        }

        // Rules the news jobs rest on.

        [Fact]
        public void ChoosingALabelTabNumbersAndColoursItsItemsFromTheFirst()
        {
            var vm = AbrirNoticias();
            var vacunacion = Titulada(vm, "Vacunacion");
            // No is the item's position in the current tab: 2 in the first tab, where it comes
            // second, and 1 once SAL is chosen, where it is alone.
            Assert.Equal(2, vacunacion.No);
            // The tab is found by the header text of its bound ItemTab, not by its position.
            var salud = Todos<RadTabView>(Modal(0)).Single().Items.Single(t => ((ItemTab)t.BindingContext).HeaderText == "SAL");

            // Tapping the header selects the tab, and vm.Tab follows it.
            Tocar(salud.Header);

            Assert.Same(salud, vm.Tab);
            Assert.Equal(1, vacunacion.No);
            Assert.Equal(Color.FromHex("#1E88E5"), vacunacion.TColor2);
        }

        [Fact]
        public void ATappedPdfMissingFromTheFileStoreIsReported()
        {
            // Id 4 is above the seed range, so the constructor removes this row before the next
            // test. Its publication start lies a day back, so it is already published, and its PDF
            // is not in the file store.
            portal.Servidor.Almacen.Tabla("Noticias").Add(new JsonObject { ["Id"] = 4, ["Planta"] = "MTY", ["Titulo"] = "Reglamento", ["Etiqueta"] = "GEN", ["Imagen"] = "reglamento.pdf", ["FechaInicioPublicacion"] = DateTime.Now.AddDays(-1).ToString("s") });
            AbrirDetalle(AbrirNoticias(), "Reglamento");

            Tocar(Todos<Image>(Todos<RadSlideView>(Modal(1)).Single()).Single(i => i.GestureRecognizers.Count > 0));

            // The missing file is reported in a dialog, and the detail stays on top with no
            // picture page pushed.
            Esperar(() => Alertas().Length == 1);
            Assert.IsType<NoticiasDet>(Modal(1));
        }

        [Fact]
        public void APictureMissingFromTheFileStoreIsReported()
        {
            // Same setup as above, but the missing file is a picture that the list itself loads.
            portal.Servidor.Almacen.Tabla("Noticias").Add(new JsonObject { ["Id"] = 4, ["Planta"] = "MTY", ["Titulo"] = "Torneo", ["Etiqueta"] = "GEN", ["Imagen"] = "torneo.png", ["FechaInicioPublicacion"] = DateTime.Now.AddDays(-1).ToString("s") });

            var vm = AbrirNoticias();

            // The added item is listed first in the first tab.
            Assert.Equal("Torneo", ((Noticia)vm.Tabs[0].Datos[0]).Titulo);
            Esperar(() => Alertas().Length > 0);
            // Exactly one dialog is expected, even though the wait only asks for at least one.
            Assert.Equal(new[] { "Imagen no encontrada." }, Alertas());
        }
    }
}
