/*
 * Drives the events screens through their view models against an in-process HrPortal, the way a
 * user would from the menu. Each test logs in, runs the menu's third option, then reads each new
 * screen's view model off the modal navigation stack, whose depth tells where the user is: 1 for
 * the events page, 2 for the gallery, photo viewer or opinions opened from it, 3 for a screen
 * opened from those. Each test builds its own Portal in a using, so the rows it removes, adds or
 * edits in Almacen affect that test only. What the app stored is checked by reading the table rows
 * back through Portal.Fila.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The events jobs from the menu's Eventos tile, as jperez (employee 1001, MTY, area PRODUCCION); each test
    // gets its own HrPortal, as the jobs change its data.
    [Collection(EstadoGlobal.Nombre)]
    public class EventosTests
    {
        /// <summary>
        /// Starts the app, logs in and runs ConfOpcion3's command on the menu's view model, then
        /// waits for exactly one modal page and casts its BindingContext to EventosVM. The app is
        /// handed out so tests can reach the menu and the navigation stack.
        /// </summary>
        private static EventosVM AbrirEventos(Portal portal, out App app)
        {
            app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "jperez", "Bride2024!");
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion3.Comando.Execute(null);
            var navegacion = app.MainPage.Navigation;
            Esperar(() => navegacion.ModalStack.Count == 1);
            return (EventosVM)navegacion.ModalStack[0].BindingContext;
        }

        /// <summary>
        /// Takes the event from the first tab, Todas; Single throws if no event or more than one
        /// has that title. Returns once the detail is shown.
        /// </summary>
        private static EventoClick TocarEvento(EventosVM vm, string titulo)
        {
            var evento = vm.Tabs[0].Datos.Cast<EventoClick>().Single(e => e.Titulo == titulo);
            vm.TapCommand.Execute(evento);
            Esperar(() => vm.IsVisibleDetalle);
            return evento;
        }

        /// <summary>
        /// Waits for exactly that many modal pages before casting the top one's BindingContext, so
        /// asking for the wrong depth never gets past the wait.
        /// </summary>
        private static T Encima<T>(App app, int modales)
        {
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == modales);
            return (T)app.MainPage.Navigation.ModalStack.Last().BindingContext;
        }

        [Fact]
        public void OpeningShowsThePersonsEventsInTabsWithTheUnseenCount()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out _);

            // The seed's events are from 2025: older than this week (the week tabs compare week numbers only).
            Assert.Equal(new[] { "Todas", "Anteriores" }, vm.Tabs.Select(t => t.HeaderText).Where(t => t != "Esta semana"));
            // Assert.Equal compares sequences, so the first tab must hold the two seed events in
            // this order.
            Assert.Equal(new[] { "Posada de fin de año", "Torneo de futbol" }, vm.Tabs[0].Datos.Cast<EventoClick>().Select(e => e.Titulo));
            // One of the two events has no view row for employee 1001, which gives one unseen
            // event.
            Esperar(() => vm.SNuevas == "1 Nuevas");
            // The tab selected on opening is Todas; its header is read through the tab view's
            // BindingContext.
            Assert.Equal("Todas", ((ItemTab)vm.Tab.BindingContext).HeaderText);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void TappingAnUnseenEventMarksItSeenAndBackClosesDetailThenPageWithTheBadgeRefreshed()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            var menu = (MenuAnteriorVM)app.MainPage.BindingContext;
            // The menu badge shows the same single unseen event before anything is tapped.
            Assert.Equal(1, menu.ConfOpcion3.Nuevas);

            var torneo = TocarEvento(vm, "Torneo de futbol");

            Assert.Same(torneo, vm.EventoSelected);
            // Tapping alone stores a view row with View 0 for event 2 and employee 1001: the event
            // counts as seen without a rating.
            Assert.Equal(0, (int)portal.Fila("EventosView", v => (int)v["Id"] == 2 && (string)v["NumeroEmpleado"] == "1001")["View"]);
            // The first back only hides the detail; the events page stays as the single modal
            // page.
            vm.RegresarCommand.Execute(null);
            Assert.False(vm.IsVisibleDetalle);
            Assert.Single(app.MainPage.Navigation.ModalStack);
            vm.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            // Closing the page refreshes the menu badge from 1 to 0, as the tap above marked the
            // only unseen event as seen.
            Assert.Equal(0, menu.ConfOpcion3.Nuevas);
        }

        [Fact]
        public void AnEventShowsItsThumbnailsAndAThumbnailOpensThatPhotoThenFullSize()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            // Base address of the event files; each thumbnail URL is this plus a file name.
            string Archivos = portal.Servidor.BaseAddress + "archivos/eventos/";

            TocarEvento(vm, "Posada de fin de año");
            // The three thumbnails come in this order as full URLs.
            Assert.Equal(new[] { "posada-pinata.jpg", "posada-cena.jpg", "posada-rifa.jpg" }.Select(f => Archivos + f), vm.EventosImg.Select(i => i.URLBytee));
            // Tapping the second thumbnail opens the viewer at depth 2 on photo 103, the
            // posada-cena file.
            vm.TapFotoCommand.Execute(vm.EventosImg[1]);
            var visor = Encima<EventosImagenVM>(app, 2);
            Assert.Equal(103, visor.CurrentItem.Id);
            Assert.Equal(Archivos + "posada-cena.jpg", visor.CurrentItem.URLBytee);
            // Tapping the photo in the viewer opens it full size at depth 3 with the same URL.
            visor.TapFotoCommand.Execute(visor.CurrentItem);
            var completa = Encima<EventosImagenFullVM>(app, 3);
            Assert.Equal(Archivos + "posada-cena.jpg", completa.URL);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void RatingAnEventStoresItAndShowsTheNewCounts()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out _);
            TocarEvento(vm, "Posada de fin de año");

            // With a null parameter the command rates the selected event rather than a photo.
            vm.PopBuenoCommand.Execute(null);

            // A Bueno rating is stored as View 1, replacing the 0 the tap left.
            Assert.Equal(1, (int)portal.Fila("EventosView", v => (int)v["Id"] == 1 && (string)v["NumeroEmpleado"] == "1001")["View"]);
            Assert.Equal(1, vm.EventoSelected.Bueno);
            Assert.Equal("Bueno", vm.EventoSelected.TextoLike);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void TheGallerysRatingPopupOffersRegularAndMaloAsThePlantsConfigAllows()
        {
            using var portal = new Portal();
            // The parameter is set before the app opens so that the plant's configuration is read
            // with NoVisMalo set to S.
            portal.Fila("Parametros", p => (string)p["Planta"] == "MTY" && (string)p["Codigo"] == "NoVisMalo")["Parametro1"] = "S";
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");
            // A null parameter opens the whole gallery rather than one photo.
            vm.TapFotoCommand.Execute(null);
            Encima<EventosDetailVM>(app, 2);

            // The first cell of the gallery page's single ListView holds the rating popup,
            // attached to one of the cell's views.
            var celda = (ViewCell)Todos<ListView>(app.MainPage.Navigation.ModalStack[1]).Single().TemplatedItems[0];
            var popup = Todos<View>(celda.View).Select(Telerik.XamarinForms.Primitives.RadPopup.GetPopup).Single(p => p != null);
            // An option is offered when the view holding its label is visible.
            bool Ofrece(string opcion) => ((View)Todos<Label>(popup.Content).Single(l => l.Text == opcion).Parent).IsVisible;
            // With NoVisMalo set to S, Bueno and Regular are shown and Malo is hidden.
            Assert.Equal((true, true, false), (Ofrece("Bueno"), Ofrece("Regular"), Ofrece("Malo")));
        }

        [Fact]
        public void TheCountsOpenTheOpinionsOfTheEvent()
        {
            using var portal = new Portal();
            // A second employee's View 3 row for event 1 gives the counts a Malo opinion.
            portal.Servidor.Almacen.Tabla("EventosView").Add(new JsonObject { ["Id"] = 1, ["NumeroEmpleado"] = "rh.mty", ["Planta"] = "MTY", ["View"] = 3 });
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");

            vm.TapLikesCommand.Execute(null);

            var opiniones = Encima<EventosLikeVM>(app, 2);
            // Total 2 is the unrated view row the tap made for 1001 plus the added Malo row;
            // neither is a Bueno.
            Assert.Equal((0, 1, 2), (opiniones.EventosVista.Bueno, opiniones.EventosVista.Malo, opiniones.EventosVista.Total));
            Assert.Equal(new[] { 0, 3 }, opiniones.EventosVistas.Select(v => v.Vista).OrderBy(v => v));
        }

        [Fact]
        public void AllPhotosOpenTheGalleryByPagesWithThePictures()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");

            vm.TapFotoCommand.Execute(null);

            var galeria = Encima<EventosDetailVM>(app, 2);
            Assert.Equal(new[] { 0, 1, 2, 3 }, galeria.EventosImg.Select(i => i.Row));
            Assert.Equal(2, galeria.TotalPaginas);
            // Opening the gallery leaves one EventosImgView row per entry on the page for employee
            // 1001.
            Assert.Equal(4, portal.Servidor.Almacen.Filas("EventosImgView").Count(v => (string)v["NumEmpleado"] == "1001"));
            var brindis = galeria.EventosImg[1];
            // The image loads after the list, so the test waits for a Source before reading its
            // stream.
            Esperar(() => brindis.Source != null);
            var leidos = new MemoryStream();
            ((StreamImageSource)brindis.Source).Stream(CancellationToken.None).Result.CopyTo(leidos);
            // The bytes shown are the base64-decoded Imagen of photo 101.
            Assert.Equal(Convert.FromBase64String((string)portal.Fila("EventosImg", f => (int)f["Id"] == 101)["Imagen"]), leidos.ToArray());
            galeria.SiguienteCommand.Execute(null);
            Esperar(() => galeria.Pagina == 2);
            // Page 2 holds only photo 104, and IsVisibleFin is false on the last page.
            Assert.Equal(new[] { 104 }, galeria.EventosImg.Select(i => i.Id));
            Assert.False(galeria.IsVisibleFin);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void PreviousOnAGalleryPageLeftWithoutPhotosEndsTheWait()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");
            vm.TapFotoCommand.Execute(null);
            var galeria = Encima<EventosDetailVM>(app, 2);
            galeria.SiguienteCommand.Execute(null);
            Esperar(() => galeria.Pagina == 2 && galeria.EventosImg.Single().Source != null);
            // Every photo of event 1 is removed after page 2 loaded; ToList copies the rows first,
            // so the table is not changed while it is being enumerated.
            var fotos = portal.Servidor.Almacen.Tabla("EventosImg");
            foreach (var foto in portal.Servidor.Almacen.Filas("EventosImg").Where(f => (int)f["EventoId"] == 1).ToList())
                fotos.Remove(foto);
            galeria.AnteriorCommand.Execute(null);
            // Going back reloads page 1, which now has no photos, before IsBusy is watched.
            Esperar(() => galeria.Pagina == 1 && !galeria.IsBusy);
            var ocupado = new System.Collections.Generic.List<bool>();
            // The list is locked because the handler adds to it while Esperar reads it.
            galeria.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(galeria.IsBusy)) lock (ocupado) ocupado.Add(galeria.IsBusy); };

            galeria.AnteriorCommand.Execute(null);

            // Previous on that empty first page must set IsBusy to true and back to false exactly
            // once each.
            Esperar(() => { lock (ocupado) return ocupado.SequenceEqual(new[] { true, false }); });
            Assert.True(galeria.IsVisibleInicio);
        }

        [Fact]
        public void RatingAPhotoInTheViewerStoresItAndBackRefreshesTheGallery()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");
            vm.TapFotoCommand.Execute(null);
            var galeria = Encima<EventosDetailVM>(app, 2);
            // Photo 101 is kept to check that the gallery's own item is refreshed after the viewer
            // closes.
            var brindis = galeria.EventosImg.Single(i => i.Id == 101);
            galeria.TapCommand.Execute(brindis);
            var visor = Encima<EventosImagenVM>(app, 3);

            visor.PopBuenoCommand.Execute(visor.CurrentItem);

            // A Bueno rating on the photo is stored as Vistas 1 on its EventosImgView row.
            Assert.Equal(1, (int)portal.Fila("EventosImgView", v => (int)v["EventoImgId"] == 101 && (string)v["NumEmpleado"] == "1001")["Vistas"]);
            Assert.Equal(2, visor.CurrentItem.Bueno);
            visor.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 2);
            // After back, the gallery item shows the new count and Seleccion 1, the stored value
            // for Bueno.
            Assert.Equal((2, 1), (brindis.Bueno, brindis.Seleccion));
            Assert.Empty(Alertas());
        }

        [Fact]
        public void RatingTheEventFromTheGalleryStoresItAsTheEventsRating()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");
            vm.TapFotoCommand.Execute(null);
            var galeria = Encima<EventosDetailVM>(app, 2);
            // Entry 0 is the event itself, so rating it writes to EventosView rather than
            // EventosImgView.
            var titulo = galeria.EventosImg[0];

            galeria.PopMaloCommand.Execute(titulo);

            Assert.Equal(3, (int)portal.Fila("EventosView", v => (int)v["Id"] == 1 && (string)v["NumeroEmpleado"] == "1001")["View"]);
            // Seleccion takes the stored value 3 for Malo, and the icon becomes PopMalo.png.
            Assert.Equal((1, 3, "PopMalo.png"), (titulo.Malo, titulo.Seleccion, titulo.ImgLike));
            Assert.Empty(Alertas());
        }

        [Fact]
        public void ThePhotoCountsOpenTheOpinionsOfThePhoto()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");
            vm.TapFotoCommand.Execute(null);
            var galeria = Encima<EventosDetailVM>(app, 2);

            galeria.TapLikesCommand.Execute(galeria.EventosImg.Single(i => i.Id == 101));

            var opiniones = Encima<EventosLikeVM>(app, 3);
            // Photo 101 has one Bueno out of two opinions before any rating is made here.
            Assert.Equal((1, 2), (opiniones.EventosVista.Bueno, opiniones.EventosVista.Total));
        }

        [Fact]
        public void TheBackButtonClosesTheDetailThenThePage()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");

            // The platform back button acts like RegresarCommand: detail first, then the page.
            FormsHost.Forms.BackButton();
            Assert.False(vm.IsVisibleDetalle);
            Assert.Single(app.MainPage.Navigation.ModalStack);
            FormsHost.Forms.BackButton();
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
            Assert.Empty(Alertas());
        }

        // Rules and error paths the jobs rest on.

        [Fact]
        public void RatingAnEventThatWasTakenDownSaysSoAndClosesTheDetail()
        {
            using var portal = new Portal();
            var vm = AbrirEventos(portal, out _);
            TocarEvento(vm, "Posada de fin de año");
            // The event is taken down after its detail opened, so only the rating meets the
            // missing row.
            portal.Servidor.Almacen.Tabla("Eventos").Remove(portal.Fila("Eventos", e => (int)e["Id"] == 1));

            vm.PopBuenoCommand.Execute(null);

            Esperar(() => !vm.IsVisibleDetalle);
            // The rating raises exactly this one alert and closes the detail instead of storing a
            // rating.
            Assert.Equal(new[] { "El evento seleccionado ya no esta disponible" }, Alertas());
        }

        [Fact]
        public void AGalleryThatFillsItsPagesHasNoEmptyPageMore()
        {
            using var portal = new Portal();
            // With photo 104 removed, the event's entries fit on one page, so no second page is
            // counted.
            portal.Servidor.Almacen.Tabla("EventosImg").Remove(portal.Fila("EventosImg", f => (int)f["Id"] == 104));
            var vm = AbrirEventos(portal, out var app);
            TocarEvento(vm, "Posada de fin de año");

            vm.TapFotoCommand.Execute(null);

            var galeria = Encima<EventosDetailVM>(app, 2);
            Assert.Equal((1, false), (galeria.TotalPaginas, galeria.IsVisibleFin));
        }

        [Fact]
        public void AnEventPublishedTodayHasTheTodayAndThisWeekTabsAndOnlyEarlierWeeksArePrevious()
        {
            using var portal = new Portal();
            // Events are added after login but before the page opens, so the events load includes
            // them.
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "jperez", "Bride2024!");
            // Both dates come from App.Now, the clock the app compares against: one today, one
            // exactly seven days earlier.
            portal.Servidor.Almacen.Tabla("Eventos").Add(new JsonObject { ["Id"] = 5, ["Planta"] = "MTY", ["Titulo"] = "Comida de aniversario", ["FechaInicioPublicacion"] = App.Now.Date.ToString("s") });
            portal.Servidor.Almacen.Tabla("Eventos").Add(new JsonObject { ["Id"] = 6, ["Planta"] = "MTY", ["Titulo"] = "Junta semanal", ["FechaInicioPublicacion"] = App.Now.Date.AddDays(-7).ToString("s") });
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion3.Comando.Execute(null);
            var vm = Encima<EventosVM>(app, 1);

            Assert.Equal(new[] { "Todas", "Hoy", "Esta semana", "Anteriores" }, vm.Tabs.Select(t => t.HeaderText));
            // Hoy holds only the event published today; it is also in Esta semana.
            Assert.Equal(new[] { "Comida de aniversario" }, vm.Tabs[1].Datos.Cast<EventoClick>().Select(e => e.Titulo));
            Assert.Contains(vm.Tabs[2].Datos.Cast<EventoClick>(), e => e.Titulo == "Comida de aniversario");
            // Anteriores holds every event of Todas except today's one, compared sorted by title;
            // the one from seven days ago is among them.
            Assert.Equal(vm.Tabs[0].Datos.Cast<EventoClick>().Select(e => e.Titulo).Where(t => t != "Comida de aniversario").OrderBy(t => t),
                vm.Tabs[3].Datos.Cast<EventoClick>().Select(e => e.Titulo).OrderBy(t => t));
            Assert.Contains(vm.Tabs[3].Datos.Cast<EventoClick>(), e => e.Titulo == "Junta semanal");
        }
    }
}
