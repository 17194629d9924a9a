/*
 * Each test starts its own Portal, logs in with Sesion, may add rows straight to the Citas table
 * with Cita, and then opens the calendar. jperez reaches it through Calendario, which taps rh.mty
 * in the staff list and takes the second modal page; rh.mty reaches it through Abrir, which gives
 * the calendar at once. Taps on the RadCalendar (TapCell, TapTimeSlot, TapAppointment) and on
 * buttons by their text drive CalendarioVM, and the checks read the view model, the stored rows
 * and the alerts. Rows are added after Sesion because Martes follows App.Now. The statuses seen
 * here are 1 for a booked appointment, 0 once confirmed and 2 once cancelled.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using BrideLio.Portable;
using BrideLio.Tests.DataLayer;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The appointment jobs from the menu's Citas tile: jperez (employee 1001) books with the staff user rh.mty
    // through the list of staff and rh.mty's calendar; rh.mty answers in its own calendar. The day used is next
    // week's Tuesday, a working day of rh.mty (seed: Monday to Friday 08:00-17:00, break 14:00-15:00).
    [Collection(EstadoGlobal.Nombre)]
    public class CitasTests
    {
        /// <summary>
        /// Nine minus the weekday (Sunday 0 to Saturday 6) lands on a Tuesday 3 to 9 days ahead: a
        /// Wednesday adds 6, a Sunday 9 and a Tuesday 7, so the day is never today or in the past.
        /// </summary>
        private static DateTime Martes => App.Now.Date.AddDays(9 - (int)App.Now.DayOfWeek);

        private static void Cita(Portal portal, DateTime inicio, int estatus, int empleado = 1001)
        {
            // Writes the row as the portal stores it: Inicio in the sortable "s" format, 30
            // minutes and the note Firma. The employee defaults to 1001, jperez.
            portal.Servidor.Almacen.Tabla("Citas").Add(new JsonObject { ["Planta"] = "MTY", ["Usuario"] = "rh.mty", ["NumeroEmpleado"] = empleado, ["Nombre"] = "Juan Perez Lopez", ["Inicio"] = inicio.ToString("s"), ["Duracion"] = 30, ["Nota"] = "Firma", ["Estatus"] = estatus });
        }

        // Logged in: App.Now is then the plant's clock, which the days of the appointments follow.
        private static App Sesion(Portal portal, string usuario, string password)
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Entrar(app.MainPage, "Monterrey", usuario, password);
            return app;
        }

        /// <summary>
        /// Menu option 1 opens one modal page: the staff list for jperez, or the calendar itself
        /// for rh.mty.
        /// </summary>
        private static Page Abrir(App app)
        {
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion1.Comando.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            return app.MainPage.Navigation.ModalStack[0];
        }

        // jperez's way: the list of staff, then a tap on rh.mty's row.
        private static Page Calendario(App app)
        {
            TocarFila(Abrir(app), "Recursos Humanos Monterrey");
            var navegacion = app.MainPage.Navigation;
            // The calendar is pushed over the staff list, so it is the second modal page.
            Esperar(() => navegacion.ModalStack.Count == 2);
            return navegacion.ModalStack[1];
        }

        // A tap on the row of the person named in the page's list of people.
        internal static void TocarFila(Page pagina, string nombre)
        {
            // The list is chosen by its content: exactly one ListView must hold a person with that
            // name.
            var lista = Todos<ListView>(pagina).Single(l => l.ItemsSource?.Cast<ExtAuthor>().Any(u => u.Name == nombre) == true);
            // The row to tap is the cell at the same index as the person in ItemsSource.
            var celda = (ViewCell)lista.TemplatedItems[lista.ItemsSource.Cast<ExtAuthor>().ToList().FindIndex(u => u.Name == nombre)];
            // The row must carry exactly one tap recognizer, and its command runs with its own
            // parameter, as a real tap would.
            var tap = Todos<View>(celda).SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            tap.Command.Execute(tap.CommandParameter);
        }

        /// <summary>
        /// Matches rh.mty's row by parsing Inicio back to a DateTime. It gives null when there is
        /// none, which the deleting test relies on.
        /// </summary>
        private static JsonObject Fila(Portal portal, DateTime inicio) => portal.Fila("Citas", c => (string)c["Usuario"] == "rh.mty" && DateTime.Parse((string)c["Inicio"]) == inicio);

        [Fact]
        public void AnEmployeePicksAStaffMemberAndSeesTheirCalendar()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;

            Assert.Equal("rh.mty", vm.UsuariosSel.Clave);
            Assert.Equal("Citas", vm.Titulo);
            // The seed's hours run from 08:00 to 17:00, and the 14:00 break shows as a rest hour
            // titled Cerrado.
            Assert.Equal((new TimeSpan(8, 0, 0), new TimeSpan(17, 0, 0)), (vm.DayStartTime, vm.DayEndTime));
            Assert.Contains(vm.RestHours, h => h.Title == "Cerrado" && h.StartDate.TimeOfDay == new TimeSpan(14, 0, 0));
            Assert.Empty(Alertas());
        }

        [Fact]
        public void AnEmployeeBooksAFreeSlotWithAComment()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;
            var calendario = Todos<RadCalendar>(pagina).Single();

            // For the employee a tap on a day switches to the multi-day view; for the staff member
            // it is the single-day view.
            calendario.TapCell(Martes);
            Assert.Equal(CalendarViewMode.MultiDay, vm.ViewMode);
            // 10:00 is free, so the booking dialog opens.
            calendario.TapTimeSlot(Martes.AddHours(10));
            Assert.True(vm.IsOpen);
            Todos<RadEntry>(pagina).Single().Text = "Revision de vacaciones";
            Tocar(pagina, "Guardar");

            var cita = Fila(portal, Martes.AddHours(10));
            // A new booking is stored with status 1, the employee's number and Nombre Juan Perez
            // Lopez.
            Assert.Equal((1001, 1, "Revision de vacaciones", "Juan Perez Lopez"), ((int)cita["NumeroEmpleado"], (int)cita["Estatus"], (string)cita["Nota"], (string)cita["Nombre"]));
            var aviso = portal.Fila("Notificaciones", n => true);
            // The notice goes to rh.mty's tag with the name surname first, unlike the row's
            // Nombre.
            Assert.Equal(("usuariosmtyrhmty", "Cita de Perez Lopez Juan"), ((string)aviso["Tag"], (string)aviso["Titulo"]));
            // Status 1 shows in the employee's own calendar as Cita in DarkGoldenrod.
            Assert.Contains(vm.Appointments, a => a.StartDate == Martes.AddHours(10) && a.Title == "Cita" && a.Color == Color.DarkGoldenrod);
            Assert.False(vm.IsOpen);
            Assert.Empty(Alertas());
        }

        [Fact]
        public void AnEmployeeChangesTheCommentOfTheirAppointment()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            // Added after Sesion so that Martes is reckoned on the plant's clock.
            Cita(portal, Martes.AddHours(11), 1);
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;

            Todos<RadCalendar>(pagina).Single().TapAppointment(vm.Appointments.Single(a => a.StartDate == Martes.AddHours(11)));
            // Tapping the employee's own future appointment opens it for change, with the stored
            // note in the comment.
            Assert.Equal(("Modificar", "Borrar", "Firma"), (vm.AceptarTexto, vm.BorrarText, vm.Comentario));
            Todos<RadEntry>(pagina).Single().Text = "Firma de contrato";
            Tocar(pagina, "Modificar");

            // Only the note changes; the status stays 1.
            Assert.Equal(("Firma de contrato", 1), ((string)Fila(portal, Martes.AddHours(11))["Nota"], (int)Fila(portal, Martes.AddHours(11))["Estatus"]));
            Assert.Empty(Alertas());
        }

        [Fact]
        public void AnEmployeeDeletesTheirAppointmentAndTheStaffMemberIsTold()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            Cita(portal, Martes.AddHours(11), 1);
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;

            Todos<RadCalendar>(pagina).Single().TapAppointment(vm.Appointments.Single());
            Tocar(pagina, "Borrar");

            // Deleting removes the row rather than giving it a status.
            Assert.Null(Fila(portal, Martes.AddHours(11)));
            Assert.Empty(vm.Appointments);
            var aviso = portal.Fila("Notificaciones", n => true);
            Assert.Equal("usuariosmtyrhmty", (string)aviso["Tag"]);
            Assert.EndsWith("Fue borrada.", (string)aviso["Mensaje"]);
        }

        [Fact]
        public void TheStaffMemberConfirmsAnAppointmentAndTheEmployeeIsTold()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "rh.mty", "Rh2024$");
            Cita(portal, Martes.AddHours(11), 1);
            var pagina = Abrir(app);
            var vm = (CalendarioVM)pagina.BindingContext;
            var calendario = Todos<RadCalendar>(pagina).Single();

            calendario.TapCell(Martes);
            // rh.mty's day tap opens the single-day view, not the multi-day one.
            Assert.Equal(CalendarViewMode.Day, vm.ViewMode);
            var cita = vm.Appointments.Single();
            // The staff member sees the employee's name as the title instead of Cita.
            Assert.Equal("Juan Perez Lopez", cita.Title);
            calendario.TapAppointment(cita);
            // The comment is read-only for the staff member.
            Assert.False(vm.IsEnabledComentario);
            Tocar(pagina, "Confirmar");

            // Confirming sets status 0, turns the appointment green and notifies the employee
            // under tag num1001.
            Assert.Equal(0, (int)Fila(portal, Martes.AddHours(11))["Estatus"]);
            Assert.Equal(Color.Green, cita.Color);
            var aviso = portal.Fila("Notificaciones", n => true);
            Assert.Equal("num1001", (string)aviso["Tag"]);
            Assert.EndsWith("Fue confirmada.", (string)aviso["Mensaje"]);
        }

        [Fact]
        public void TheStaffMemberCancelsAnAppointment()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "rh.mty", "Rh2024$");
            Cita(portal, Martes.AddHours(11), 0);
            var pagina = Abrir(app);
            var vm = (CalendarioVM)pagina.BindingContext;

            Todos<RadCalendar>(pagina).Single().TapAppointment(vm.Appointments.Single());
            Tocar(pagina, "Cancelar");

            // From confirmed (0) to cancelled (2), shown in red.
            Assert.Equal(2, (int)Fila(portal, Martes.AddHours(11))["Estatus"]);
            Assert.Equal(Color.Red, vm.Appointments.Single().Color);
            // Looked up by the employee's tag; this message is checked without a closing period.
            Assert.EndsWith("Fue cancelada", (string)portal.Fila("Notificaciones", n => (string)n["Tag"] == "num1001")["Mensaje"]);
        }

        [Fact]
        public void BackGoesFromTheDayToTheMonthThenToTheListThenToTheMenu()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;
            Todos<RadCalendar>(pagina).Single().TapCell(Martes);

            // The first back returns from the day view to the month. The second closes the
            // calendar and leaves the staff list, whose own back command then closes it.
            vm.RegresarCommand.Execute(null);
            Assert.Equal(CalendarViewMode.Month, vm.ViewMode);
            vm.RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            ((CitasVM)app.MainPage.Navigation.ModalStack[0].BindingContext).RegresarCommand.Execute(null);
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 0);
        }

        // Rules and error paths the jobs rest on.

        [Fact]
        public void AnEmployeeGetsOneAppointmentADay()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            // jperez already has 11:00 that Tuesday, so asking for 10:00 on the same day is
            // refused with an alert.
            Cita(portal, Martes.AddHours(11), 1);
            var pagina = Calendario(app);

            Todos<RadCalendar>(pagina).Single().TapTimeSlot(Martes.AddHours(10));

            Assert.False(((CalendarioVM)pagina.BindingContext).IsOpen);
            Assert.Equal(new[] { "Ya tiene una cita para el dia." }, Alertas());
        }

        [Fact]
        public void AnotherEmployeesAppointmentIsAReservedSlotThatCannotBeTaken()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            // Employee 1002's appointment at 10:00.
            Cita(portal, Martes.AddHours(10), 1, 1002);
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;

            // Another employee's appointment is not listed as an appointment but as a rest hour
            // titled Reservado at its start.
            Assert.Empty(vm.Appointments);
            Assert.Contains(vm.RestHours, h => h.Title == "Reservado" && h.StartDate == Martes.AddHours(10));
            Todos<RadCalendar>(pagina).Single().TapTimeSlot(Martes.AddHours(10));
            Assert.False(vm.IsOpen);
        }

        [Fact]
        public void APastAppointmentCannotBeChanged()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            // Midnight today has already passed, so the appointment counts as past.
            Cita(portal, App.Now.Date, 1);
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;

            Todos<RadCalendar>(pagina).Single().TapAppointment(vm.Appointments.Single());

            Assert.False(vm.IsOpen);
            Assert.Equal(new[] { "Citas anteriores no se pueden modificar." }, Alertas());
        }

        [Fact]
        public void ASlotTakenMeanwhileIsRefusedAndNotShown()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;
            // The dialog is opened while 10:00 is still free, and the row added next takes the
            // slot behind the app's back.
            Todos<RadCalendar>(pagina).Single().TapTimeSlot(Martes.AddHours(10));
            Cita(portal, Martes.AddHours(10), 1, 1002);

            Tocar(pagina, "Guardar");

            // The check first holds until an alert is there, rather than reading the alerts right
            // after Guardar.
            Esperar(() => Alertas().Length > 0);
            Assert.Equal(new[] { "El horario ya esta ocupado." }, Alertas());
            Assert.Empty(vm.Appointments);
            // Only employee 1002's row sits at 10:00; nothing was stored for jperez.
            Assert.Single(portal.Servidor.Almacen.Filas("Citas"), c => (string)c["Inicio"] == Martes.AddHours(10).ToString("s"));
        }

        // Closed slots repeat every week: next week's break and its Saturday (closed) are grey too.
        [Fact]
        public void ABreakOrAClosedDayOfAnotherWeekCannotBeBooked()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;
            var calendario = Todos<RadCalendar>(pagina).Single();

            calendario.TapTimeSlot(Martes.AddHours(14));
            Assert.False(vm.IsOpen);
            // Four days after Tuesday is Saturday, a closed day.
            calendario.TapTimeSlot(Martes.AddDays(4).AddHours(10));
            Assert.False(vm.IsOpen);
        }

        [Fact]
        public void TheStaffMemberDoesNotBookSlots()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "rh.mty", "Rh2024$");
            var pagina = Abrir(app);

            // 10:00 is free, yet the staff member's tap opens no dialog.
            Todos<RadCalendar>(pagina).Single().TapTimeSlot(Martes.AddHours(10));

            Assert.False(((CalendarioVM)pagina.BindingContext).IsOpen);
        }

        [Fact]
        public void AConfirmedAppointmentOffersOnlyDeleting()
        {
            using var portal = new Portal();
            var app = Sesion(portal, "jperez", "Bride2024!");
            Cita(portal, Martes.AddHours(11), 0);
            var pagina = Calendario(app);
            var vm = (CalendarioVM)pagina.BindingContext;

            Todos<RadCalendar>(pagina).Single().TapAppointment(vm.Appointments.Single());

            // With status 0 the employee sees Borrar but not the accept button.
            Assert.Equal((false, true), (vm.IsVisibleAceptar, vm.IsVisibleBorrar));
        }
    }
}
