/*
 * Drives the Transporte tile of the running app against the portal server. Continuar stores the
 * employee's shift and route and logs in, then adds GPS windows if asked. It then opens the
 * recommendations screen and taps its Continuar, after which the Gps page shows as the second
 * modal page. Tests check the tracking link, the pickers for shift and route, the employee row
 * saved in the store, the alerts, and which modal pages close. GPS windows live in the HorariosGPS
 * table by plant, shift and weekday, and EnHorario and SinHorario add or clear them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Portable.ViewModel;
using BrideLio.Portable.Views;
using BrideLio.Tests.DataLayer;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // Transport, from the menu's Transporte tile: the recommendations screen, then the route's tracking page
    // within the plant's GPS hours, choosing shift and route.
    [Collection(EstadoGlobal.Nombre)]
    public class GpsTests : IClassFixture<Portal>
    {
        private readonly Portal portal;

        public GpsTests(Portal portal)
        {
            this.portal = portal;
            // The phone keeps the plant's time: the plant's offset is this machine's.
            portal.Fila("Plantas", p => (string)p["Clave"] == "MTY")["OffSet"] = (DateTime.Now - DateTime.UtcNow).TotalMinutes;
        }

        // Opens the screen for jperez with that shift and route saved; horario adds GPS windows once the app
        // is in (at its present time).
        private Page Abrir(string turno, string ruta, Action horario = null)
        {
            var modales = Continuar(turno, ruta, horario);
            // The Gps page is pushed above the recommendations screen, so two modal pages mean it
            // is open.
            Esperar(() => modales.Count == 2);
            return Assert.IsType<Gps>(modales[1]);
        }

        // The Transporte tile, then Continuar on the recommendations screen: the modal pages open.
        private IReadOnlyList<Page> Continuar(string turno, string ruta, Action horario)
        {
            var empleado = portal.Fila("Empleados", e => (int)e["Numero"] == 1001);
            // Set before logging in so the session starts with them. Null means nothing is saved.
            empleado["Turno"] = turno;
            empleado["Ruta"] = ruta;
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", "jperez", "Bride2024!");
            // Run after login so the window's weekday and times come from the app's clock.
            horario?.Invoke();
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion12.Comando.Execute(null);
            // The live list is returned, and callers wait on its count.
            var modales = app.MainPage.Navigation.ModalStack;
            Esperar(() => modales.Count == 1);
            // Taps Continuar on the recommendations screen, which leads on to the Gps page.
            Tocar(modales[0], "Continuar");
            return modales;
        }

        private void SinHorario(string turno)
        {
            // Copied to an array first so removing rows does not change the sequence being walked.
            foreach (var horario in portal.Servidor.Almacen.Filas("HorariosGPS").Where(h => (string)h["Turno"] == turno).ToArray())
                portal.Servidor.Almacen.Tabla("HorariosGPS").Remove(horario);
        }

        // A GPS window of the shift around the present time, today.
        private void EnHorario(string turno)
        {
            DateTime ahora = App.Now;
            // Clamped to midnight so the window stays on today's weekday. At 00:30, an hour back
            // is yesterday, so the window starts at 00:00.
            DateTime ini = ahora.AddHours(-1) < ahora.Date ? ahora.Date : ahora.AddHours(-1);
            // At 23:30, an hour ahead is tomorrow, so the window ends at 23:59 (1439 minutes)
            // instead. Otherwise it ends an hour from now.
            DateTime fin = ahora.AddHours(1) >= ahora.Date.AddDays(1) ? ahora.Date.AddMinutes(1439) : ahora.AddHours(1);
            // Hr_dia is the DayOfWeek number, where Sunday is 0.
            portal.Servidor.Almacen.Tabla("HorariosGPS").Add(new JsonObject { ["Planta"] = "MTY", ["Turno"] = turno, ["Hr_dia"] = (int)ahora.DayOfWeek, ["Hr_ini"] = ini.ToString("HH:mm"), ["Hr_fin"] = fin.ToString("HH:mm") });
        }

        [Fact]
        public void WithinGpsHoursTheSavedRoutesTrackingPageShowsAndBackClosesBothScreens()
        {
            var gps = Abrir("1", "3", () => EnHorario("1"));
            // The recommendations screen stays under the Gps page, still showing its safety
            // message.
            Assert.Contains(Todos<Label>(Application.Current.MainPage.Navigation.ModalStack[0]), l => l.Text == "Use el cinturon de seguridad durante el trayecto.");
            var vm = (GpsVM)gps.BindingContext;

            // Shift 1 with route 3 gets its tracking link in a visible WebView, with no picker
            // form.
            Esperar(() => vm.SourceLink == "https://rastreo.example/mty/ruta3");
            Assert.True(Todos<WebView>(gps).Single().IsVisible);
            Assert.False(vm.IsVisibleModificar);
            // CamionID begins with the shift's name and ends with the route's name followed by a
            // space.
            Assert.StartsWith("Primer turno", vm.CamionID);
            Assert.EndsWith("R3 - Centro ", vm.CamionID);
            vm.RegresarCommand.Execute(null);

            // Back closes both the Gps page and the recommendations screen, with no alert.
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void APlainUserIsToldTransportIsForEmployeesAndStaysOnTheMenu()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            // A user who is not an employee.
            Entrar(app.MainPage, "Monterrey", "rh.mty", "Rh2024$");

            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion12.Comando.Execute(null);

            Esperar(() => Alertas().Length == 1);
            Assert.Equal("Opción solo disponible para empleados.", Alertas()[0]);
            // The main page stays the menu, with no modal page.
            Assert.IsType<MenuAnterior>(app.MainPage);
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void WithNoRouteSavedTheEmployeeChoosesShiftAndRouteAndTheyAreSaved()
        {
            var gps = Abrir(null, null, () => EnHorario("1"));
            var vm = (GpsVM)gps.BindingContext;
            // With no route saved, the form for choosing one shows.
            Assert.True(vm.IsVisibleModificar);
            // The pickers come in order: shift first, then route.
            Picker[] selectores = Todos<Picker>(gps).ToArray();
            Assert.Equal(new[] { "Primer turno", "Segundo turno" }, selectores[0].Items);

            selectores[0].SelectedIndex = 0;
            // The routes appear once a shift is chosen.
            Assert.Equal(new[] { "R3 - Centro", "R10 - Apodaca" }, selectores[1].Items);
            Elegir(gps, 0, 1);

            Esperar(() => vm.SourceLink == "https://rastreo.example/mty/ruta10");
            var empleado = portal.Fila("Empleados", e => (int)e["Numero"] == 1001);
            // The choice is saved both in the employee row and in the app's preferences.
            Assert.Equal(("1", "10"), ((string)empleado["Turno"], (string)empleado["Ruta"]));
            Assert.Equal("10", App.DPreferencias.Ruta);
            vm.RegresarCommand.Execute(null);
        }

        [Fact]
        public void AnOvernightWindowStartedYesterdayStillCounts()
        {
            var vm = (GpsVM)Abrir("2", "5", () =>
            {
                // The window starts at 23:59 on yesterday's weekday and ends an hour from now. If
                // that would cross midnight, it ends at 23:58 instead, still before its start, so
                // the window keeps spanning midnight. At 10:00, for example, it runs from 23:59
                // yesterday to 11:00 today.
                DateTime ahora = App.Now, fin = ahora.AddHours(1).Date > ahora.Date ? ahora.Date.AddMinutes(1438) : ahora.AddHours(1);
                portal.Servidor.Almacen.Tabla("HorariosGPS").Add(new JsonObject { ["Planta"] = "MTY", ["Turno"] = "2", ["Hr_dia"] = (int)ahora.AddDays(-1).DayOfWeek, ["Hr_ini"] = "23:59", ["Hr_fin"] = fin.ToString("HH:mm") });
            }).BindingContext;

            Esperar(() => vm.SourceLink == "https://rastreo.example/mty/ruta5");
            Assert.Empty(Alertas());
            vm.RegresarCommand.Execute(null);
        }

        // The shift and route chosen, saved; then the hours are checked.
        private void Elegir(Page gps, int turno, int ruta)
        {
            // Same order as on the tracking page: the shift picker comes first.
            Picker[] selectores = Todos<Picker>(gps).ToArray();
            selectores[0].SelectedIndex = turno;
            selectores[1].SelectedIndex = ruta;
            // Seleccionar saves the choice, then checks the hours.
            Tocar(gps, "Seleccionar");
        }

        [Fact]
        public void OutsideGpsHoursTheScreenSaysSoAndCloses()
        {
            // Shift 2 is left with no window.
            SinHorario("2");
            var gps = Abrir(null, null);

            // Shift index 1 (Segundo turno) with route index 0.
            Elegir(gps, 1, 0);

            Esperar(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0);
            Assert.Equal(new[] { "GPS fuera de horario." }, Alertas());
            // The route is saved although the hours check fails. Route 0 of the second shift is 5.
            Assert.Equal("5", (string)portal.Fila("Empleados", e => (int)e["Numero"] == 1001)["Ruta"]);
        }

        // On a device the alert is answered after the GPS page shows, so its closing takes both screens.
        [Fact]
        public void WithASavedRouteOutsideGpsHoursTheAlertClosesBothScreens()
        {
            SinHorario("2");

            // Shift 2 with route 5 saved and no window, so the check runs with no picker step.
            var modales = Continuar("2", "5", null);
            var cerradas = new List<Page>();
            // Subscribed after the pushes. The first page popped is Gps, then the recommendations
            // screen.
            Application.Current.ModalPopped += (s, e) => cerradas.Add(e.Modal);

            Esperar(() => cerradas.Count == 2);
            Assert.Equal(new[] { "GPS fuera de horario." }, Alertas());
            Assert.IsType<Gps>(cerradas[0]);
            Assert.Empty(modales);
        }

        [Fact]
        public void WhenThePlantTurnsGpsOffTheScreenShowsItsMessageAndCloses()
        {
            // A Parametros row whose Parametro1 is "N" turns transport off, and its Descripcion
            // becomes the alert.
            var apagado = new JsonObject { ["Planta"] = "MTY", ["Tabla"] = "GPS", ["Codigo"] = "Enabled", ["Descripcion"] = "Transporte suspendido por mantenimiento.", ["Parametro1"] = "N" };
            portal.Servidor.Almacen.Tabla("Parametros").Add(apagado);
            try
            {
                // The hours are open, so only the parameter closes the screen.
                var gps = Abrir(null, null, () => EnHorario("1"));

                Elegir(gps, 0, 0);

                Esperar(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0);
                Assert.Equal(new[] { "Transporte suspendido por mantenimiento." }, Alertas());
            }
            finally
            {
                // Removed so later tests sharing the fixture have GPS on.
                portal.Servidor.Almacen.Tabla("Parametros").Remove(apagado);
            }
        }
    }
}
