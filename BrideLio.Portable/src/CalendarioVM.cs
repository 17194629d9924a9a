/*
 * Runs an appointment calendar for one user on a Telerik RadCalendar. The constructor calls
 * OpenCitas, which reads that user's weekly schedule through GetDiasSemena and GetTimeSpan, marks
 * closed days, hours outside each day's schedule and breaks as gray 30-minute BreakSlots, and
 * loads appointments from the first of the current month. Tapping a month cell opens a day or
 * multi-day view. Tapping a time slot or an appointment fills the dialog fields and sets IsOpen.
 * Aceptar and Borrar then pick a branch from HoraSelected, AceptarTexto and BorrarText, save
 * through CitasRepository, update Appointments and send a notification, so they depend on
 * OnTimeSlotTap having run first.
 */
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.Calendar.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BrideLio.Portable
{
    /// <summary>
    /// Every bindable setter stores the value and raises OnPropertyChanged with the property name
    /// as a string literal, so renaming a property means changing that literal too.
    /// </summary>
    public class CalendarioVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// All seven commands are created in the constructor after OpenCitas has run; until then
        /// they are null.
        /// </summary>
        public Command RegresarCommand { get; set; }
        public Command CerrarCommand { get; set; }
        public Command CellTapCommand { get; set; }
        public Command TimeSlotTapCommand { get; set; }
        public Command CancelarCommand { get; set; }
        public Command AceptarCommand { get; set; }
        public Command BorrarCommand { get; set; }

        /// <summary>
        /// The lambda opens a new MemoryStream over the stored logo bytes each time the image asks
        /// for a stream, and each read of the property builds a new ImageSource.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new System.IO.MemoryStream(App.DPreferencias.Regresar));

        /// <summary>
        /// Shown until the constructor finds a "Menu"/"Citas" parameter, whose Descripcion then
        /// replaces it.
        /// </summary>
        private string titulo = "CITAS";
        public string Titulo { get { return titulo; } set { titulo = value; OnPropertyChanged("Titulo"); } }

        private Thickness marginMenu;
        public Thickness MarginMenu { get { return marginMenu; } set { marginMenu = value; OnPropertyChanged("MarginMenu"); } }
        private Thickness marginLogo;
        public Thickness MarginLogo { get { return marginLogo; } set { marginLogo = value; OnPropertyChanged("MarginLogo"); } }
        private Thickness marginSombra;
        public Thickness MarginSombra { get { return marginSombra; } set { marginSombra = value; OnPropertyChanged("MarginSombra"); } }

        /// <summary>
        /// OnCellTapped moves this to the tapped day before it switches away from the month view.
        /// </summary>
        private DateTime displayDate;
        public DateTime DisplayDate { get => displayDate; set { displayDate = value; OnPropertyChanged("DisplayDate"); } }

        private DateTime selectedDate;
        public DateTime SelectedDate { get => selectedDate; set { selectedDate = value; OnPropertyChanged("SelectedDate"); } }

        private CalendarViewMode viewMode = CalendarViewMode.Month;
        public CalendarViewMode ViewMode { get { return viewMode; } set { viewMode = value; OnPropertyChanged("ViewMode"); } }

        private TimeSpan dayStartTime;
        public TimeSpan DayStartTime { get { return dayStartTime; } set { dayStartTime = value; OnPropertyChanged("DayStartTime"); } }

        private TimeSpan dayEndTime;
        public TimeSpan DayEndTime { get { return dayEndTime; } set { dayEndTime = value; OnPropertyChanged("DayEndTime"); } }

        private TimeSpan timelineInterval;
        public TimeSpan TimelineInterval { get { return timelineInterval; } set { timelineInterval = value; OnPropertyChanged("TimelineInterval"); } }

        /// <summary>
        /// The user whose calendar is shown; its Clave is written as Usuario into every Cita that
        /// Aceptar and Borrar save.
        /// </summary>
        private ExtAuthor usuariosSel;
        public ExtAuthor UsuariosSel { get => usuariosSel; set { usuariosSel = value; OnPropertyChanged("UsuariosSel"); } }

        /// <summary>
        /// The field starts at 3, but the constructor sets 5 before anything is shown.
        /// </summary>
        private int visibleDays = 3;
        public int VisibleDays { get => visibleDays; set { visibleDays = value; OnPropertyChanged("VisibleDays"); } }

        private bool isOpen;
        /// <summary>
        /// Opening the dialog disables the calendar and closing it enables it again, because this
        /// setter also sets IsEnabledCalendar to the opposite value.
        /// </summary>
        public bool IsOpen { get => isOpen; set { isOpen = value; IsEnabledCalendar = !value; OnPropertyChanged("IsOpen"); } }

        private string comentario;
        public string Comentario { get => comentario; set { comentario = value; OnPropertyChanged("Comentario"); } }

        private string tituloComentario;
        public string TituloComentario { get => tituloComentario; set { tituloComentario = value; OnPropertyChanged("TituloComentario"); } }

        /// <summary>
        /// Start of the slot or appointment that opened the dialog; Aceptar and Borrar find the
        /// matching AppointmentExt by exact equality with this value.
        /// </summary>
        private DateTime horaSelected;
        public DateTime HoraSelected { get => horaSelected; set { horaSelected = value; OnPropertyChanged("HoraSelected"); } }

        /// <summary>
        /// Holds "Guardar", "Modificar" or "Confirmar"; Aceptar compares against these literals, so
        /// changing the button text changes which branch runs.
        /// </summary>
        private string aceptarTexto;
        public string AceptarTexto { get => aceptarTexto; set { aceptarTexto = value; OnPropertyChanged("AceptarTexto"); } }
        private bool isVisibleBorrar;
        public bool IsVisibleBorrar { get => isVisibleBorrar; set { isVisibleBorrar = value; OnPropertyChanged("IsVisibleBorrar"); } }

        private bool isEnabledCalendar;
        public bool IsEnabledCalendar { get => isEnabledCalendar; set { isEnabledCalendar = value; OnPropertyChanged("IsEnabledCalendar"); } }
        private bool isEnabledComentario;
        public bool IsEnabledComentario { get => isEnabledComentario; set { isEnabledComentario = value; OnPropertyChanged("IsEnabledComentario"); } }

        /// <summary>
        /// "Borrar" makes Borrar delete the appointment; any other value, as set here "Cancelar",
        /// marks it cancelled instead.
        /// </summary>
        private string borrarText;
        public string BorrarText { get => borrarText; set { borrarText = value; OnPropertyChanged("BorrarText"); } }
        private bool isVisibleAceptar;
        public bool IsVisibleAceptar { get => isVisibleAceptar; set { isVisibleAceptar = value; OnPropertyChanged("IsVisibleAceptar"); } }

        /// <summary>
        /// OnTimeSlotTap sets 2 when only the delete button is visible (status Activo) and 1 in the
        /// other handled statuses.
        /// </summary>
        private int columnaBorrar;
        public int ColumnaBorrar { get => columnaBorrar; set { columnaBorrar = value; OnPropertyChanged("ColumnaBorrar"); } }

        /// <summary>
        /// These four sizes are derived from the screen area in the constructor.
        /// </summary>
        private double sizeBody;
        public double SizeBody { get { return sizeBody; } set { sizeBody = value; OnPropertyChanged("SizeBody"); } }
        private double sizeSmall;
        public double SizeSmall { get { return sizeSmall; } set { sizeSmall = value; OnPropertyChanged("SizeSmall"); } }
        private double sizeTitle;
        public double SizeTitle { get { return sizeTitle; } set { sizeTitle = value; OnPropertyChanged("SizeTitle"); } }
        private double sizeSubtitle;
        public double SizeSubtitle { get { return sizeSubtitle; } set { sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); } }

        /// <summary>
        /// The page's RadCalendar; the constructor gives it the cell style callback, and
        /// OnCellTapped scrolls its timeline.
        /// </summary>
        private RadCalendar Calendario { get; set; }
        /// <summary>
        /// One Dia per configured weekday; it is null if GetDiasSemena failed, which is why
        /// EvaluateCellStyle reads it with ?.
        /// </summary>
        private List<Dia> Semana { get; set; }

        /// <summary>
        /// Replaced as a whole only in OpenCitas; Aceptar and Borrar then add, remove or edit items
        /// in place.
        /// </summary>
        public ObservableCollection<AppointmentExt> Appointments { get; set; }
        /// <summary>
        /// Holds both the gray "Cerrado" slots and the orange-red "Reservado" slots for other
        /// employees' appointments.
        /// </summary>
        public ObservableCollection<BreakSlot> RestHours { get; set; }

        /// <summary>
        /// Any exception in the body is handed to Constants.GetError, and the steps after the
        /// failing one are skipped.
        /// </summary>
        public CalendarioVM(Calendario calendario, ExtAuthor extAuthor)
        {
            try
            {
                // Records this screen name as UOpcion in the preferences and saves them.
                App.DPreferencias.UOpcion = "CalendarioVM";
                Constants.GuardarPreferencias();

                // The calendar both shows and selects today with its time of day removed.
                DateTime date = App.Now.Date;
                Calendario = calendario.calendar;

                DisplayDate = date;
                SelectedDate = App.Now.Date;
                VisibleDays = 5;
                IsEnabledCalendar = true;

                OpenCitas(extAuthor);

                // Set after OpenCitas so Semana is already loaded when cells are styled through
                // this callback.
                Calendario.SetStyleForCell = new Func<Telerik.XamarinForms.Input.CalendarCell, CalendarCellStyle>(EvaluateCellStyle);

                ParametrosRepository parametros = new ParametrosRepository();
                // A title is only taken from a parameter that exists and has a non-null Codigo;
                // otherwise "CITAS" stays.
                var otMenu = parametros.GetParametro(App.DPreferencias.Planta, "Menu", "Citas");
                if (otMenu != null && otMenu.Codigo != null)
                    Titulo = otMenu.Descripcion;


                RegresarCommand = new Command(Regresar);
                CerrarCommand = new Command(Cerrar);
                AceptarCommand = new Command(Aceptar);
                CellTapCommand = new Command(OnCellTapped);
                TimeSlotTapCommand = new Command(OnTimeSlotTap);
                BorrarCommand = new Command(Borrar);
                CancelarCommand = new Command(Cancelar);

                // Margins scale with screen height relative to 1280; a height of 640 gives a menu
                // top margin of -125 and logo margins of 10 above and 20 below.
                this.MarginMenu = new Thickness(0, App.ScreenHeight * -250 / 1280, 0, 0);
                this.MarginLogo = new Thickness(0, App.ScreenHeight * 20 / 1280, 0, App.ScreenHeight * 40 / 1280);
                this.MarginSombra = new Thickness(App.ScreenHeight * 20 / 1280, App.ScreenHeight * 35 / 1280, 0, App.ScreenHeight * 50 / 1280);

                // The font factor is screen height times width over 288000, clamped to 0.75–1.6; a
                // 600 by 480 screen gives 1.0 (body 16, small 11.5), while 1280 by 720 gives 3.2,
                // clamped to 1.6 (body 25.6).
                double factor = App.ScreenHeight * App.ScreenWidth / 288000d;

                if (factor < 0.75)
                    factor = 0.75;
                if (factor > 1.6)
                    factor = 1.6;

                this.SizeBody = factor * 16d;
                this.SizeSmall = factor * 11.5d;
                this.SizeTitle = factor * 24d;
                this.SizeSubtitle = factor * 15d;
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Acts only in month view; taps in day or multi-day view are ignored.
        /// </summary>
        private void OnCellTapped(object obj)
        {
            try
            {
                if (ViewMode == CalendarViewMode.Month)
                {
                    // A tap object that is not a CalendarDayCell throws here, and the catch
                    // reports it.
                    var cell = (CalendarDayCell)obj;
                    DisplayDate = cell.Date;
                    // Users with an employee number get the multi-day view (VisibleDays is 5);
                    // users without one get a single day.
                    if (App.DPreferencias.NumeroEmpleado != 0)
                        ViewMode = CalendarViewMode.MultiDay;
                    else
                        ViewMode = CalendarViewMode.Day;

                    // Scrolls the timeline to the current hour and minute, with seconds dropped.
                    Calendario.ScrollTimeIntoView(new TimeSpan(App.Now.Hour, App.Now.Minute, 0));
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Handles both empty-slot taps and appointment taps from the same command, by testing the
        /// argument against each context type in turn.
        /// </summary>
        private async void OnTimeSlotTap(object obj)
        {
            try
            {
                TimeSlotTapCommandContext timeSlot = obj as TimeSlotTapCommandContext;
                if (timeSlot != null)
                {
                    // Users without an employee number cannot create appointments, so their
                    // empty-slot taps stop here.
                    if (App.DPreferencias.NumeroEmpleado == 0)
                        return;
                    // A closed slot repeats every week, so it is matched by weekday and time of
                    // day; a reserved one by its exact start. Both work because every BreakSlot was
                    // cut to the same 30-minute grid as the timeline. Tapping either does nothing.
                    BreakSlot restHour = RestHours.FirstOrDefault(i => i.RecurrencePattern == null ? i.StartDate == timeSlot.StartTime : i.StartDate.DayOfWeek == timeSlot.StartTime.DayOfWeek && i.StartDate.TimeOfDay == timeSlot.StartTime.TimeOfDay);
                    if (restHour != null)
                        return;
                    // Slots that have already started are ignored without a message.
                    if (timeSlot.StartTime < App.Now)
                        return;

                    // Only one appointment per day is allowed; for an employee, Appointments holds
                    // only their own appointments, so other people's bookings don't block the day
                    // here.
                    AppointmentExt appoint = Appointments.FirstOrDefault(i => i.StartDate.Date == timeSlot.StartTime.Date);
                    if(appoint != null)
                    {
                        await App.Current.MainPage.DisplayAlert("Mensaje", "Ya tiene una cita para el dia.", "ok");
                        return;
                    }

                    HoraSelected = timeSlot.StartTime;
                    // The backslashes keep "de" and "del" as literal text in the format; the month
                    // name comes from the current culture.
                    TituloComentario = "¿Desea programar cita para " + timeSlot.StartTime.ToString("dd \\de MMMM \\del yyyy") + "?";
                    Comentario = "";
                    AceptarTexto = "Guardar";
                    IsVisibleBorrar = false;
                    IsVisibleAceptar = true;
                    IsEnabledComentario = true;

                    // Opened last, after every dialog field has been set.
                    IsOpen = true;
                }

                AppointmentTapCommandContext appointment = obj as AppointmentTapCommandContext;
                if (appointment != null)
                {
                    // Any appointment whose start is earlier than App.Now is refused with an
                    // alert.
                    if (appointment.Appointment.StartDate < App.Now)
                    {
                        await App.Current.MainPage.DisplayAlert("Mensaje", "Citas anteriores no se pueden modificar.", "ok");
                        return;
                    }
                    HoraSelected = appointment.Appointment.StartDate;
                    TituloComentario = "Cita del " + HoraSelected.ToString("dd \\de MMMM \\del yyyy") + ".";
                    Comentario = appointment.Appointment.Detail;

                    // Employees can edit the note and get Modificar/Borrar; other users get a
                    // read-only note with Confirmar/Cancelar.
                    if (App.DPreferencias.NumeroEmpleado != 0)
                    {
                        AceptarTexto = "Modificar";
                        BorrarText = "Borrar";
                        IsEnabledComentario = true;
                    }
                    else
                    {
                        AceptarTexto = "Confirmar";
                        BorrarText = "Cancelar";
                        IsEnabledComentario = false;
                    }
                    IsVisibleBorrar = true;

                    // The status is read from the local AppointmentExt with the same start, not
                    // from the tap context. Activo shows only the delete button, Espera shows both
                    // buttons, and Cancelado shows only accept. A status not listed here leaves
                    // the flags from the earlier lines.
                    AppointmentExt appoin = Appointments.FirstOrDefault(i => i.StartDate == appointment.Appointment.StartDate);
                    switch (appoin.Estatus)
                    {
                        case EstatusCita.Activo:
                            IsVisibleAceptar = false;
                            IsVisibleBorrar = true;
                            ColumnaBorrar = 2;
                            break;
                        case EstatusCita.Espera:
                            IsVisibleAceptar = true;
                            IsVisibleBorrar = true;
                            ColumnaBorrar = 1;
                            break;
                        case EstatusCita.Cancelado:
                            IsVisibleAceptar = true;
                            IsVisibleBorrar = false;
                            ColumnaBorrar = 1;
                            break;
                    }

                    IsOpen = true;
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Uses HoraSelected and BorrarText from OnTimeSlotTap. With "Borrar" it deletes the
        /// appointment, removes it locally and sends a notification. Otherwise it marks the
        /// appointment Cancelado and red, saves it and sends a notification.
        /// </summary>
        private void Borrar()
        {
            try
            {
                CitasRepository citas = new CitasRepository();
                // DateTimeOffset.DateTime returns the same clock time with Kind Unspecified;
                // DateTime equality compares only ticks, so the lookup below still matches.
                DateTime selDate = new DateTimeOffset(HoraSelected).DateTime;
                AppointmentExt p = Appointments.FirstOrDefault(i => i.StartDate == selDate);

                // Duration is the 30-minute timeline interval. The note is the dialog text and the
                // employee number comes from the stored appointment.
                Cita cita = new Cita()
                {
                    Duracion = (int)TimelineInterval.TotalMinutes,
                    Estatus = p.Estatus,
                    Inicio = selDate,
                    Nombre = "",
                    Nota = Comentario,
                    NumeroEmpleado = p.NumeroEmpleado,
                    Planta = App.DPreferencias.Planta,
                    Usuario = UsuariosSel.Clave
                };

                if (BorrarText == "Borrar")
                {
                    citas.Eliminar(cita);
                    Appointments.Remove(p);
                    cita.Tipo = "U";
                    cita.Titulo = "Cita de " + App.DPreferencias.Nombre;
                    // The date prints as dd/MMM/yyyy and the time in 12-hour form with an AM/PM
                    // designator, so 14:30 appears as 02:30 PM, then a line break and the action
                    // text.
                    cita.SubTitulo = string.Format("Del {0:dd/MMM/yyyy} a las {1:hh:mm tt}{2}Fue borrada.", cita.Inicio, cita.Inicio, Environment.NewLine);
                    citas.EnviarNotificacion(cita);
                }
                else
                {
                    // The local item changes before the repository call, so if Modificar throws,
                    // the item stays red and Cancelado while the dialog stays open.
                    p.Color = Color.Red;
                    p.Estatus = EstatusCita.Cancelado;
                    cita.Estatus = EstatusCita.Cancelado;
                    citas.Modificar(cita);
                    cita.Tipo = "E";
                    cita.Titulo = "Cita con " + App.DPreferencias.Nombre;
                    cita.SubTitulo = string.Format("Del {0:dd/MMM/yyyy} a las {1:hh:mm tt}{2}Fue cancelada", cita.Inicio, cita.Inicio, Environment.NewLine);
                    citas.EnviarNotificacion(cita);
                }

                // Reached only when every step succeeded; any exception leaves the dialog open.
                IsOpen = false;
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Branches on AceptarTexto. "Guardar" creates a new Espera appointment, "Modificar" saves
        /// the edited note, and "Confirmar" also sets the status to Activo and sends a
        /// notification.
        /// </summary>
        private void Aceptar()
        {
            try
            {
                CitasRepository citas = new CitasRepository();
                DateTime selDate = new DateTimeOffset(HoraSelected).DateTime;
                if (AceptarTexto == "Guardar")
                {
                    Cita cita = new Cita()
                    {
                        Duracion = (int)TimelineInterval.TotalMinutes,
                        Estatus = EstatusCita.Espera,
                        Inicio = selDate,
                        Nombre = "",
                        Nota = Comentario,
                        NumeroEmpleado = App.DPreferencias.NumeroEmpleado,
                        Planta = App.DPreferencias.Planta,
                        Usuario = UsuariosSel.Clave
                    };
                    // The local copy uses DarkGoldenrod, the same color OpenCitas gives to Espera
                    // appointments, so new and reloaded appointments look alike.
                    citas.Agregar(cita);
                    Appointments.Add(new AppointmentExt()
                    {
                        Title = "Cita",
                        Detail = cita.Nota,
                        StartDate = cita.Inicio,
                        EndDate = cita.Inicio.AddMinutes(cita.Duracion),
                        Color = Color.DarkGoldenrod,
                        Estatus = EstatusCita.Espera,
                        NumeroEmpleado = cita.NumeroEmpleado
                    });
                    cita.Tipo = "U";
                    cita.Titulo = "Cita de " + App.DPreferencias.Nombre;
                    cita.SubTitulo = string.Format("Del {0:dd/MMM/yyyy} a las {1:hh:mm tt}{2}Fue agregada.", cita.Inicio, cita.Inicio, Environment.NewLine);
                    citas.EnviarNotificacion(cita);
                }
                else
                {
                    // Looks up the tapped appointment by exact start time, so Estatus and
                    // NumeroEmpleado come from the local copy.
                    AppointmentExt p = Appointments.FirstOrDefault(i => i.StartDate == selDate);
                    Cita cita = new Cita()
                    {
                        Duracion = (int)TimelineInterval.TotalMinutes,
                        Estatus = p.Estatus,
                        Inicio = selDate,
                        Nombre = "",
                        Nota = Comentario,
                        NumeroEmpleado = p.NumeroEmpleado,
                        Planta = App.DPreferencias.Planta,
                        Usuario = UsuariosSel.Clave
                    };
                    // The note changes locally for both Modificar and Confirmar.
                    p.Detail = Comentario;
                    if(AceptarTexto == "Confirmar")
                    {
                        p.Color = Color.Green;
                        p.Estatus = EstatusCita.Activo;
                        cita.Estatus = EstatusCita.Activo;
                    }
                    // Both non-"Guardar" branches are saved, but only a confirmation sends a
                    // notification.
                    citas.Modificar(cita);
                    if (AceptarTexto == "Confirmar")
                    {
                        cita.Tipo = "E";
                        cita.Titulo = "Cita con " + App.DPreferencias.Nombre;
                        cita.SubTitulo = string.Format("Del {0:dd/MMM/yyyy} a las {1:hh:mm tt}{2}Fue confirmada.", cita.Inicio, cita.Inicio, Environment.NewLine);
                        citas.EnviarNotificacion(cita);
                    }
                }
                IsOpen = false;
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Closes the dialog without saving; the dialog fields keep their values until the next tap
        /// overwrites them.
        /// </summary>
        private void Cancelar()
        {
            IsOpen = false;
        }
        /// <summary>
        /// Builds RestHours and Appointments for the given user. Gray slots cover closed days, time
        /// outside each day's hours and breaks, and other employees' appointments become
        /// "Reservado" slots.
        /// </summary>
        private void OpenCitas(ExtAuthor aSecionada)
        {
            try
            {
                UsuariosSel = aSecionada;
                // If GetDiasSemena returns null, or no day is Habil, the Min/Max below throw and
                // the catch leaves both collections unassigned.
                Semana = GetDiasSemena(aSecionada.Clave);

                // Every slot, and every appointment saved by Aceptar or Borrar, uses this
                // 30-minute interval.
                TimelineInterval = new TimeSpan(0, 30, 0);

                // The timeline runs from the earliest working-day start to the latest working-day
                // end; weekdays 09:00–18:00 plus Saturday 10:00–14:00 give 09:00–18:00.
                DayStartTime = Semana.Where(i => i.Habil).Min(i => i.Inicio);
                DayEndTime = Semana.Where(i => i.Habil).Max(i => i.Fin);
                List<BreakSlot> restHours = new List<BreakSlot>();
                DateTime fecha = App.Now.Date;
                foreach(var dia in Semana)
                {
                    // Places each Dia on its date in the Sunday-to-Saturday week that contains
                    // today. On a Wednesday (3), Monday (1) gives diff 2 and the date two days
                    // back, and Saturday (6) gives diff -3 and the date three days ahead.
                    int diff = (int)fecha.DayOfWeek - (int)dia.DiaSemana;
                    DateTime sel = fecha.AddDays(diff * -1);
                    if (!dia.Habil)
                    {
                        // A closed day is grayed over the whole timeline; 09:00–18:00 is 540
                        // minutes, so 18 slots.
                        sel = sel.AddMinutes(DayStartTime.TotalMinutes);
                        double count = (DayEndTime - DayStartTime).TotalMinutes / TimelineInterval.TotalMinutes;
                        // Because count is a double and the loop runs while i < count, a partial
                        // interval rounds up; a 45-minute span gives 1.5 and so two slots.
                        for(int i =0;i < count;i++)
                        {
                            // Every gray slot is read-only and has a weekly RecurrencePattern with
                            // an empty day mask; OnTimeSlotTap relies on that non-null pattern to
                            // tell closed slots from reserved ones.
                            restHours.Add(
                                new BreakSlot()
                                {
                                    RecurrencePattern = new RecurrencePattern()
                                    {
                                        DaysOfWeekMask = RecurrenceDays.None,
                                        Frequency = RecurrenceFrequency.Weekly,
                                    },
                                    IsReadOnly = true,
                                    StartDate = sel,
                                    EndDate = sel.AddMinutes(TimelineInterval.TotalMinutes),
                                    Title = "Cerrado",
                                    Fondo = Color.Gray
                                });
                            sel = sel.AddMinutes(TimelineInterval.TotalMinutes);
                        }
                        
                    }
                    else
                    {
                        // A working day that opens after the timeline start is grayed from
                        // DayStartTime up to its own start; Saturday at 10:00 against 09:00 gives
                        // slots at 09:00 and 09:30.
                        if(dia.Inicio != DayStartTime)
                        {
                            DateTime start = sel.AddMinutes(DayStartTime.TotalMinutes);
                            double count = (dia.Inicio - DayStartTime).TotalMinutes / TimelineInterval.TotalMinutes;
                            for (int i = 0; i < count; i++)
                            {
                                restHours.Add(
                                    new BreakSlot()
                                    {
                                        RecurrencePattern = new RecurrencePattern()
                                        {
                                            DaysOfWeekMask = RecurrenceDays.None,
                                            Frequency = RecurrenceFrequency.Weekly,
                                        },
                                        IsReadOnly = true,
                                        StartDate = start,
                                        EndDate = start.AddMinutes(TimelineInterval.TotalMinutes),
                                        Title = "Cerrado",
                                        Fondo = Color.Gray
                                    });
                                start = start.AddMinutes(TimelineInterval.TotalMinutes);
                            }
                        }
                        // A working day that closes before the timeline end is grayed from its own
                        // end up to DayEndTime; Saturday at 14:00 against 18:00 gives eight slots.
                        if(dia.Fin != DayEndTime)
                        {
                            DateTime start = sel.AddMinutes(dia.Fin.TotalMinutes);
                            double count = (DayEndTime - dia.Fin).TotalMinutes / TimelineInterval.TotalMinutes;
                            for (int i = 0; i < count; i++)
                            {
                                restHours.Add(
                                    new BreakSlot()
                                    {
                                        RecurrencePattern = new RecurrencePattern()
                                        {
                                            DaysOfWeekMask = RecurrenceDays.None,
                                            Frequency = RecurrenceFrequency.Weekly,
                                        },
                                        IsReadOnly = true,
                                        StartDate = start,
                                        EndDate = start.AddMinutes(TimelineInterval.TotalMinutes),
                                        Title = "Cerrado",
                                        Fondo = Color.Gray
                                    });
                                start = start.AddMinutes(TimelineInterval.TotalMinutes);
                            }
                        }

                        // Each break, keyed by start with the end as value, is split into
                        // interval-sized slots. OnTimeSlotTap matches a tapped slot by weekday
                        // and time of day, so these slots must line up with the 30-minute grid.
                        foreach(var horas in dia.Descansos)
                        {
                            DateTime start = sel.AddMinutes(horas.Key.TotalMinutes);
                            DateTime end = sel.AddMinutes(horas.Value.TotalMinutes);
                            // A 14:00–15:00 break gives two slots, at 14:00 and 14:30.
                            double count = (end - start).TotalMinutes / TimelineInterval.TotalMinutes;
                            for (int i = 0; i < count; i++)
                            {
                                restHours.Add(
                                    new BreakSlot()
                                    {
                                        RecurrencePattern = new RecurrencePattern()
                                        {
                                            DaysOfWeekMask = RecurrenceDays.None,
                                            Frequency = RecurrenceFrequency.Weekly,
                                        },
                                        IsReadOnly = true,
                                        StartDate = start,
                                        EndDate = start.AddMinutes(TimelineInterval.TotalMinutes),
                                        Title = "Cerrado",
                                        Fondo = Color.Gray
                                    });
                                start = start.AddMinutes(TimelineInterval.TotalMinutes);
                            }
                        }
                    }
                }

                List<AppointmentExt> appointments = new List<AppointmentExt>();
                CitasRepository citas = new CitasRepository();
                // Steps back to day 1 of the current month and keeps the time of day; on the 17th
                // it subtracts 16 days.
                DateTime inicio = new DateTimeOffset(App.Now).DateTime;
                inicio = inicio.AddDays((inicio.Day - 1) * -1);
                var citasUsuario = citas.Obtener(App.DPreferencias.Planta, aSecionada.Clave, inicio);
                foreach(var cita in citasUsuario)
                {
                    // Without an employee number, every appointment is shown with its Nombre as
                    // title. Activo is green, Espera DarkGoldenrod, and any other status red.
                    if (App.DPreferencias.NumeroEmpleado == 0)
                    {
                        appointments.Add(new AppointmentExt()
                        {
                            Title = cita.Nombre,
                            Detail =cita.Nota,
                            StartDate = cita.Inicio,
                            EndDate = cita.Inicio.AddMinutes(cita.Duracion),
                            Color = cita.Estatus == EstatusCita.Activo ? Color.Green : cita.Estatus == EstatusCita.Espera ? Color.DarkGoldenrod : Color.Red,
                            Estatus =cita.Estatus,
                            NumeroEmpleado = cita.NumeroEmpleado
                        });
                    }
                    else
                    {
                        // An employee sees their own appointments as "Cita". Anyone else's
                        // appointment becomes an orange-red "Reservado" slot with no recurrence,
                        // which blocks taps on that exact start.
                        if (cita.NumeroEmpleado == App.DPreferencias.NumeroEmpleado)
                        {
                            appointments.Add(new AppointmentExt()
                            {
                                Title = "Cita",
                                Detail = cita.Nota,
                                StartDate = cita.Inicio,
                                EndDate = cita.Inicio.AddMinutes(cita.Duracion),
                                Color = cita.Estatus == EstatusCita.Activo ? Color.Green : cita.Estatus == EstatusCita.Espera ? Color.DarkGoldenrod : Color.Red,
                                Estatus = cita.Estatus,
                                NumeroEmpleado = cita.NumeroEmpleado
                            });
                        }
                        else
                        {
                            restHours.Add(
                                new BreakSlot()
                                {
                                    IsReadOnly = true,
                                    StartDate = cita.Inicio,
                                    EndDate = cita.Inicio.AddMinutes(cita.Duracion),
                                    Title = "Reservado",
                                    Fondo = Color.OrangeRed
                                });
                        }
                    }
                }

                // Both collections are replaced together only after every slot has been built.
                RestHours = new ObservableCollection<BreakSlot>(restHours);
                Appointments = new ObservableCollection<AppointmentExt>(appointments);
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// Reads the "Habiles" parameters for the user and turns each into a Dia. A failure on any
        /// row returns null for the whole week.
        /// </summary>
        private List<Dia> GetDiasSemena(string usuario)
        {
            try
            {
                ParametrosRepository parametros = new ParametrosRepository();
                List<Parametro> dias = parametros.GetDiasHabiles(App.DPreferencias.Planta, "Habiles", usuario);
                List<Dia> semana = new List<Dia>();
                foreach(var dia in dias)
                {
                    // Removing the user key from Codigo leaves the day number, which is then made
                    // zero-based; "2" becomes 1, Monday in DayOfWeek. An unparsable or zero number
                    // stays 0 and maps to Sunday.
                    string diaSemana = dia.Codigo.Replace(usuario, "");
                    int.TryParse(diaSemana, out int semId);
                    if (semId > 0)
                        semId--;

                    // Parametro1 holds the day's hours as start-end; without a '-' the second
                    // index throws and the method returns null.
                    string[] param1 = dia.Parametro1.Split('-');
                    TimeSpan start = GetTimeSpan(param1[0]);
                    TimeSpan end = GetTimeSpan(param1[1]);

                    // Parametro2 lists break times as start-end pairs, all joined by '-'.
                    string[] param2 = dia.Parametro2.Split('-');
                    Dictionary<TimeSpan, TimeSpan> horario = new Dictionary<TimeSpan, TimeSpan>();
                    TimeSpan? ini = null;
                    TimeSpan? fin = null; 
                    // Pairs are stored when the next start arrives. For "1400-1500-1800-1830" it
                    // adds 14:00→15:00 on the third token and 18:00→18:30 after the loop. An odd
                    // token count drops the last start, and a repeated start makes Add throw, so
                    // the method returns null.
                    foreach (string hora in param2)
                    {
                        if (ini == null)
                            ini = GetTimeSpan(hora);
                        else
                        {
                            if (fin == null)
                                fin = GetTimeSpan(hora);
                            else
                            {
                                horario.Add(ini.Value, fin.Value);
                                ini = GetTimeSpan(hora);
                                fin = null;
                            }
                        }
                    }

                    if (ini != null && fin != null)
                    {
                        horario.Add(ini.Value, fin.Value);
                    }

                    // Parametro3 equal to 1 marks a working day; any other value makes the day
                    // closed, and the gray slots then cover its whole timeline.
                    semana.Add(new Dia()
                    {
                        DiaSemana = (DayOfWeek)semId,
                        Habil = dia.Parametro3 == 1,
                        Inicio = start,
                        Fin = end,
                        Descansos = horario
                    });
                }

                return semana;
            }
            catch(Exception error)
            {
                Constants.GetError(error);
                return null;
            }
        }

        /// <summary>
        /// Splits an HHmm string into hours (first two characters) and minutes (the rest), so
        /// "0930" gives 9:30. Parts that are not numbers become 0, and a string shorter than two
        /// characters throws, which is reported and returns a zero TimeSpan.
        /// </summary>
        private TimeSpan GetTimeSpan(string sInicio)
        {
            try
            {
                string sHora = sInicio.Substring(0, 2);
                string sMinuto = sInicio.Substring(2);
                int.TryParse(sHora, out int iHora);
                int.TryParse(sMinuto, out int iMinuto);
                return new TimeSpan(iHora, iMinuto, 0);
            }
            catch(Exception error)
            {
                Constants.GetError(error);
                return new TimeSpan();
            }
        }

        /// <summary>
        /// Time-column cells get a fixed gray bold style. Day cells get their colors from the
        /// weekly schedule, today and selection. Any other cell type returns null after the try.
        /// </summary>
        private CalendarCellStyle EvaluateCellStyle(CalendarCell cell)
        {
            try
            {
                if (cell.Type == CalendarCellType.Time)
                {
                    return new CalendarCellStyle()
                    {
                        BackgroundColor = Color.LightGray,
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.DarkBlue
                    };
                }

                var returnStyle = new CalendarCellStyle()
                {
                    BackgroundColor = Color.White,
                    FontSize = 14,
                    FontAttributes = FontAttributes.None,
                    TextColor = Color.Black
                };

                if (cell is CalendarDayCell dayCell)
                {
                    // A current-month day is white when a working Dia exists for its weekday and
                    // gray with white text otherwise; days from other months only get dark gray
                    // text.
                    if (dayCell.IsFromCurrentMonth)
                    {
                        Dia dia = Semana?.FirstOrDefault(s => s.Habil && s.DiaSemana == dayCell.Date.DayOfWeek);
                        if (dia != null)
                        {
                            returnStyle.BackgroundColor = Color.White;
                            returnStyle.TextColor = Color.Black;
                        }
                        else
                        {
                            returnStyle.BackgroundColor = Color.Gray;
                            returnStyle.TextColor = Color.White;
                        }
                    }
                    else
                    {
                        returnStyle.TextColor = Color.DarkGray;
                    }

                    // Applied after the schedule colors, so today's blue bold text and 2-wide
                    // light-blue border override them; a selected day then gets only a different
                    // border color.
                    if (dayCell.IsToday)
                    {
                        returnStyle.TextColor = Color.DarkBlue;
                        returnStyle.FontAttributes = FontAttributes.Bold;
                        returnStyle.BorderColor = Color.LightBlue;
                        returnStyle.BorderThickness = new Thickness(2);
                    }

                    if (dayCell.IsSelected)
                    {
                        returnStyle.BorderColor = Color.FromHex("FF0066CC");
                    }

                    return returnStyle;
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
            return null;
        }

        /// <summary>
        /// In day or multi-day view it returns to the month view. In month view it refreshes the
        /// unread count of a MenuAnteriorVM main page and pops this modal without awaiting it.
        /// </summary>
        private void Regresar()
        {
            try
            {
                if (App.DPreferencias.NumeroEmpleado != 0)
                {
                    if (ViewMode == CalendarViewMode.Month)
                    {
                        // Only the employee branch clears the selected user before leaving.
                        UsuariosSel = null;
                        if (App.Current.MainPage.BindingContext is MenuAnteriorVM viewModel)
                        {
                            viewModel?.ActualizarMensajesSinLeer();
                        }
                        App.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        ViewMode = CalendarViewMode.Month;
                    }
                }
                else
                {
                    if (ViewMode == CalendarViewMode.Month)
                    {
                        if (App.Current.MainPage.BindingContext is MenuAnteriorVM viewModel)
                        {
                            viewModel?.ActualizarMensajesSinLeer();
                        }
                        App.Current.MainPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        ViewMode = CalendarViewMode.Month;
                    }
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// After a "Si" answer it unregisters through the global IRegister service. It then
        /// replaces MainPage with Login(true), which drops the whole current page stack.
        /// </summary>
        private async void Cerrar()
        {
            try
            {
                bool rslt = await App.Current.MainPage.DisplayAlert("Confirmación", "¿Desea cerrar sesión?", "Si", "No");
                if (rslt)
                {
                    Xamarin.Forms.DependencyService.Get<IRegister>(DependencyFetchTarget.GlobalInstance).UnRegistrar();
                    App.Current.MainPage = new Login(true);
                }
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
    }
}
