/*
 * View model for a screen where the current employee lists, reads, writes, edits and deletes
 * suggestions or complaints for their plant, bound to the page through properties and Commands.
 * The constructor reads display parameters, loads the list through Actualizar and derives font
 * sizes and a title margin from the screen size. The visibility flags switch the page between list
 * mode and detail mode. Tap stores the chosen record's ID in Id, which EnviarSugerencia and
 * EliminarSugerencia then use. Id 0 means EnviarSugerencia adds a new record instead of modifying
 * one.
 */
using LansaNo.Xamarin.Essentials.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
namespace BrideLio.Portable
{
    /// <summary>
    /// Every setter raises OnPropertyChanged with its own property name, so bindings refresh after
    /// each assignment; setters that also change another property raise both notifications.
    /// </summary>
    public class SugerenciasVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Starts true, so the page opens in list mode; Tap and AbrirSugerencia set it false, and
        /// sending, deleting or Regresar set it true again.
        /// </summary>
        private bool isVisibleLista = true;
        public bool IsVisibleLista
        {
            get => isVisibleLista;
            set
            {
                isVisibleLista = value;
                OnPropertyChanged(nameof(IsVisibleLista));
            }
        }
        private ObservableCollection<Sugerencia> sugerencias;
        public ObservableCollection<Sugerencia> Sugerencias
        {
            get => sugerencias;
            set
            {
                sugerencias = value;
                OnPropertyChanged(nameof(Sugerencias));
            }
        }

        private bool isVisibleEnviar;
        public bool IsVisibleEnviar
        {
            get => isVisibleEnviar;
            set
            {
                isVisibleEnviar = value;
                // The three button flags share one rule for HBotones: showing any button gives the
                // row 0.085 star, and hiding one collapses it to 0 star only when all three are
                // hidden. The check reads this flag's field, which already holds the new value, so
                // hiding the last visible button collapses the row.
                if (value)
                    HBotones = new GridLength(0.085, GridUnitType.Star);
                else
                {
                    if (!IsVisibleAbrirSugerencia && !IsVisibleModificar && !isVisibleEnviar)
                        HBotones = new GridLength(0d, GridUnitType.Star);
                }

                OnPropertyChanged(nameof(IsVisibleEnviar));
            }
        }
        private bool isReadOnlyEditor = true;
        public bool IsReadOnlyEditor
        {
            get => isReadOnlyEditor;
            set
            {
                isReadOnlyEditor = value;
                OnPropertyChanged(nameof(IsReadOnlyEditor));
            }
        }
        private bool isVisibleModificar;
        public bool IsVisibleModificar
        {
            get => isVisibleModificar;
            set
            {
                isVisibleModificar = value;
                if (value)
                    HBotones = new GridLength(0.085, GridUnitType.Star);
                else
                {
                    if (!IsVisibleAbrirSugerencia && !IsVisibleModificar && !isVisibleEnviar)
                        HBotones = new GridLength(0d, GridUnitType.Star);
                }
                OnPropertyChanged(nameof(IsVisibleModificar));
            }
        }
        private bool isVisibleAbrirSugerencia = true;
        public bool IsVisibleAbrirSugerencia
        {
            get => isVisibleAbrirSugerencia;
            set
            {
                isVisibleAbrirSugerencia = value;
                if (value)
                    HBotones = new GridLength(0.085, GridUnitType.Star);
                else
                {
                    if (!IsVisibleAbrirSugerencia && !IsVisibleModificar && !isVisibleEnviar)
                        HBotones = new GridLength(0d, GridUnitType.Star);
                }
                OnPropertyChanged(nameof(IsVisibleAbrirSugerencia));
            }
        }
        public Command RegresarCommand { get; set; }
        public Command CerrarCommand { get; set; }
        public Command AbrirSugerenciaCommand { get; set; }
        public Command EnviarSugerenciaCommand { get; set; }
        public Command ModificarSugerenciaCommand { get; set; }
        public Command EliminarSugerenciaCommand { get; set; }
        public Command TapCommand { get; set; }
        private string comentario;
        public string Comentario
        {
            get => comentario;
            set
            {
                comentario = value;
                OnPropertyChanged(nameof(Comentario));
            }
        }
        private string respuesta;

        public string Respuesta
        {
            get => respuesta;
            set
            {
                respuesta = value;
                OnPropertyChanged(nameof(Respuesta));
            }
        }

        /// <summary>
        /// Separate from HBotones; Tap and AbrirSugerencia set it, switching between a 0.1 star and
        /// an Auto height.
        /// </summary>
        private GridLength heightBotones;

        public GridLength HeightBotones
        {
            get { return heightBotones; }
            set
            {
                heightBotones = value;
                OnPropertyChanged(nameof(HeightBotones));
            }
        }
        /// <summary>
        /// Each read builds a new ImageSource over a fresh MemoryStream of the stored logo bytes,
        /// so every binding evaluation creates its own stream.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => (new System.IO.MemoryStream(App.DPreferencias.LogoBlanco)));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => (new System.IO.MemoryStream(App.DPreferencias.Regresar)));

        public string Titulo
        {
            get
            {
                return titulo;
            }
            set
            {
                titulo = value;
                OnPropertyChanged(nameof(Titulo));
            }
        }
        /// <summary>
        /// ID of the record shown in detail mode; 0 while composing a new one, which makes
        /// EnviarSugerencia call Agregar instead of Modificar.
        /// </summary>
        private int Id { get; set; }
        /// <summary>
        /// Edit and delete window in minutes after FechaCaptura, reloaded by GetMinutos before Tap
        /// and EliminarSugerencia use it.
        /// </summary>
        private int MinutosBorrar { get; set; }
        private double sizeBody;

        public double SizeBody
        {
            get
            {
                return sizeBody;
            }

            set
            {
                sizeBody = value;
                OnPropertyChanged(nameof(SizeBody));
            }
        }

        private double sizeSmall;

        public double SizeSmall
        {
            get
            {
                return sizeSmall;
            }

            set
            {
                sizeSmall = value;
                OnPropertyChanged(nameof(SizeSmall));
            }
        }

        private double sizeTitle;

        public double SizeTitle
        {
            get
            {
                return sizeTitle;
            }

            set
            {
                sizeTitle = value;
                OnPropertyChanged(nameof(SizeTitle));
            }
        }
        private double sizeSubtitle;

        public double SizeSubtitle
        {
            get
            {
                return sizeSubtitle;
            }

            set
            {
                sizeSubtitle = value;
                OnPropertyChanged(nameof(SizeSubtitle));
            }
        }
        private double fSize33;

        public double FSize33
        {
            get
            {
                return fSize33;
            }

            set
            {
                fSize33 = value;
                OnPropertyChanged(nameof(FSize33));
            }
        }

        private Xamarin.Forms.Thickness margenTitulo;

        public Xamarin.Forms.Thickness MargenTitulo
        {
            get
            {
                return margenTitulo;
            }

            set
            {
                margenTitulo = value;
                OnPropertyChanged(nameof(MargenTitulo));
            }
        }

        private string titulo = "Sugerencias";
        /// <summary>
        /// Falls back to "Avatar.png" when the stored avatar name is null, empty or whitespace.
        /// </summary>
        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        public string Avatar
        {
            get => avatar;
            set
            {
                avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        /// <summary>
        /// Default footer height; the constructor replaces it with the "Sugerencia/Opciones"
        /// Parametro3 value when that value is at least 0.01.
        /// </summary>
        private Xamarin.Forms.GridLength hFooter = new Xamarin.Forms.GridLength(0.52, GridUnitType.Star);

        public Xamarin.Forms.GridLength HFooter
        {
            get => hFooter;
            set
            {
                hFooter = value;
                OnPropertyChanged(nameof(HFooter));
            }
        }

        private Xamarin.Forms.GridLength hBotones = new Xamarin.Forms.GridLength(0.085, GridUnitType.Star);

        public Xamarin.Forms.GridLength HBotones
        {
            get => hBotones;
            set
            {
                hBotones = value;
                OnPropertyChanged(nameof(HBotones));
            }
        }

        /// <summary>
        /// Set to 1 star when the tapped record has a reply and to 0 star otherwise, which hides
        /// that row.
        /// </summary>
        private Xamarin.Forms.GridLength hRespuesta = new Xamarin.Forms.GridLength(1, GridUnitType.Star);

        public Xamarin.Forms.GridLength HRespuesta
        {
            get => hRespuesta;
            set
            {
                hRespuesta = value;
                OnPropertyChanged(nameof(HRespuesta));
            }
        }

        private bool oSugerencia = true;

        public bool OSugerencia
        {
            get => oSugerencia;
            // Only a true value changes PlaceHolder; setting false leaves the text chosen by the
            // other option in place.
            set
            {
                oSugerencia = value;
                if (oSugerencia)
                    PlaceHolder = "Capture su sugerencia";
                OnPropertyChanged(nameof(OSugerencia));
            }
        }

        private bool oQueja;

        public bool OQueja
        {
            get => oQueja;
            set
            {
                oQueja = value;
                if (oQueja)
                    PlaceHolder = "Capture su queja";
                OnPropertyChanged(nameof(OQueja));
            }
        }

        private bool isVisibleOpciones;
        public bool IsVisibleOpciones
        {
            get => isVisibleOpciones;
            set
            {
                isVisibleOpciones = value;
                OnPropertyChanged(nameof(IsVisibleOpciones));
            }
        }

        private bool isVisibleRespuesta;
        public bool IsVisibleRespuesta
        {
            get => isVisibleRespuesta;
            set
            {
                isVisibleRespuesta = value;
                OnPropertyChanged(nameof(IsVisibleRespuesta));
            }
        }

        private string placeHolder;

        public string PlaceHolder
        {
            get => placeHolder;
            set
            {
                placeHolder = value;
                OnPropertyChanged(nameof(PlaceHolder));
            }
        }
        /// <summary>
        /// Every step runs inside one try, so an exception logged through GetError leaves the steps
        /// after it undone, including the Command assignments.
        /// </summary>
        public SugerenciasVM(Sugerencias sugerencias)
        {
            try
            {
                // Records this screen as the last opened option and saves the preferences before
                // any data is loaded.
                App.DPreferencias.UOpcion = "SugerenciasVM";
                Constants.GuardarPreferencias();
                ParametrosRepository repository = new ParametrosRepository();
                Parametro opcion = repository.GetParametro(App.DPreferencias.Planta, "Menu", "Sugerencias");
                // The default title "Sugerencias" is kept when the menu parameter is missing or
                // its Codigo is null; FSize33 below depends on which title ends up set.
                if (opcion != null && opcion.Codigo != null) Titulo = opcion.Descripcion;
                IsVisibleOpciones = false;
                Parametro opciones = repository.GetParametro(App.DPreferencias.Planta, "Sugerencia", "Opciones");
                if (opciones != null && !string.IsNullOrWhiteSpace(opciones.Codigo))
                {
                    // The option selectors are shown only when Parametro1 is exactly "S"; a
                    // missing parameter leaves them hidden.
                    IsVisibleOpciones = opciones.Parametro1 == "S";
                    if (opciones.Parametro3 >= 0.01)
                        HFooter = new Xamarin.Forms.GridLength(opciones.Parametro3, GridUnitType.Star);
                }
                Actualizar();
                RegresarCommand = new Command(Regresar);
                CerrarCommand = new Command(Cerrar);
                AbrirSugerenciaCommand = new Command(AbrirSugerencia);
                EnviarSugerenciaCommand = new Command(EnviarSugerencia);
                ModificarSugerenciaCommand = new Command(ModicarSugerencia);
                EliminarSugerenciaCommand = new Command(EliminarSugerencia);
                TapCommand = new Command(Tap);
                // Two scale factors clamped to 0.75..1.6. Example: a 640 by 360 screen gives div1
                // = 230400 / 288000 = 0.8 and div2 = 360 / 360 = 1, so SizeBody = 11.2, SizeTitle
                // = 14.4 and margen = 42.
                var div1 = (App.ScreenHeight * App.ScreenWidth) / 288000;
                var div2 = (App.ScreenWidth / 360);
                if (div1 < 0.75) div1 = 0.75;
                if (div1 > 1.6) div1 = 1.6;
                if (div2 < 0.75) div2 = 0.75;
                if (div2 > 1.6) div2 = 1.6;
                int margen = Convert.ToInt32(div2 * 42);
                SizeBody = div1 * 14;
                SizeSmall = div1 * 11.5;
                SizeTitle = div1 * 18;
                SizeSubtitle = div1 * 13;
                // A custom title from parameters gets the smaller multiplier 18 instead of 22.
                FSize33 = Titulo == "Sugerencias" ? div1 * 22 : div1 * 18;
                // The negative left and positive right margin of equal size shift the title by
                // margen toward the left.
                MargenTitulo = new Xamarin.Forms.Thickness(margen * (-1), 0, margen, 0);
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }

        /// <summary>
        /// Sets MinutosBorrar from the "sugerencia/minutos" parameter, defaulting to 5 when the
        /// parameter is missing or has an empty Codigo.
        /// </summary>
        private void GetMinutos()
        {
            try
            {
                ParametrosRepository repository = new ParametrosRepository();
                Parametro parametro = repository.GetParametro(App.DPreferencias.Planta, "sugerencia", "minutos");
                MinutosBorrar = 5;
                if (parametro != null && !string.IsNullOrEmpty(parametro.Codigo))
                {
                    // Parametro3 is converted to an int here, so a fractional value does not reach
                    // MinutosBorrar.
                    MinutosBorrar = Convert.ToInt32(parametro.Parametro3);
                }
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }

        /// <summary>
        /// Reloads the employee's records, numbers them from 1, assigns colours and replaces
        /// Sugerencias with a new collection, which raises one change notification for the whole
        /// list.
        /// </summary>
        private void Actualizar()
        {
            try
            {
                ParametrosRepository repository = new ParametrosRepository();
                List<Parametro> colores = repository.GetParametro(App.DPreferencias.Planta, "ColorN");
                // Only "ColorN" parameters whose Codigo parses as an int are used for item
                // colours.
                colores = colores.Where(i =>
                {
                    int iv;
                    return int.TryParse(i.Codigo, out iv);
                }).ToList();
                SugerenciasRepository sugerenciasRepository = new SugerenciasRepository();
                var lista = sugerenciasRepository.GetSugerencias(App.DPreferencias.Planta, App.DPreferencias.NumeroEmpleado);
                var i = 1;
                var j = 0;
                foreach (var item in lista)
                {
                    item.No = i++;
                    try
                    {
                        // Colours are handed out round-robin: with 3 colours and 5 items the items
                        // get colours 0, 1, 2, 0, 1. If the list is empty the indexer throws, the
                        // empty catch swallows it, and items keep their default TColor values.
                        var color = colores[j++];
                        item.TColor = color.Parametro1.ToColor();
                        item.TColor2 = color.Parametro2.ToColor();
                        if (!(j < colores.Count)) j = 0;
                    }
                    catch { }
                    // Row backgrounds alternate by number: even No gets ColorTema19, odd gets
                    // ColorTema20.
                    item.BColor = item.No % 2 == 0 ? (Color)App.Diccionario["ColorTema19"] : (Color)App.Diccionario["ColorTema20"];
                    // TRespuesta is set to "R" only for records with a non-blank reply; the others
                    // keep their existing value.
                    if (!string.IsNullOrWhiteSpace(item.Respuesta)) item.TRespuesta = "R";
                }
                Sugerencias = new ObservableCollection<Sugerencia>(lista);
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }
        /// <summary>
        /// Handles a tap on a list item: finds it by ID in the loaded list, copies its text into
        /// the editor fields and switches to read-only detail mode.
        /// </summary>
        private void Tap(object id)
        {
            try
            {
                GetMinutos();
                // A null parameter or an ID not in the current list leaves the screen unchanged,
                // although GetMinutos has already run.
                if (id == null) return;
                var item = Sugerencias.FirstOrDefault(i => i.ID == Convert.ToInt32(id));
                if (item == null) return;
                Id = item.ID;
                Comentario = item.Comentario;
                Respuesta = item.Respuesta;
                IsVisibleRespuesta = !string.IsNullOrWhiteSpace(Respuesta);
                if (IsVisibleRespuesta)
                    HRespuesta = new Xamarin.Forms.GridLength(1, GridUnitType.Star);
                else
                    HRespuesta = new Xamarin.Forms.GridLength(0, GridUnitType.Star);
                // Only sets the matching option to true without clearing the other; a record of
                // type Otra changes neither.
                switch (item.Tipo)
                {
                    case TipoSugerencia.Sugerencia:
                        OSugerencia = true;
                        break;
                    case TipoSugerencia.Queja:
                        OQueja = true;
                        break;
                    case TipoSugerencia.Otra:
                        break;
                }
                IsVisibleLista = false;
                // The hides run in order, so HBotones may collapse to 0 at the Enviar step and
                // then grow back to 0.085 when IsVisibleModificar is set true.
                IsVisibleAbrirSugerencia = false;
                IsVisibleEnviar = false;
                IsReadOnlyEditor = true;
                // Editing is offered while capture time plus MinutosBorrar is not earlier than
                // now. Example: captured at 10:00 with 5 minutes, a tap at 10:04 gives 10:05 >=
                // 10:04, so the button shows; a tap at 10:06 hides it.
                var fecha = item.FechaCaptura.AddMinutes(MinutosBorrar);
                IsVisibleModificar = fecha >= App.Now;
                if (IsVisibleModificar) HeightBotones = new GridLength(0.1, GridUnitType.Star);
                else HeightBotones = new GridLength(1, GridUnitType.Auto);
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }

        /// <summary>
        /// Switches to an empty, writable editor for a new suggestion and focuses the Editor passed
        /// as the command parameter.
        /// </summary>
        private void AbrirSugerencia(object editor)
        {
            try
            {
                IsVisibleLista = false;
                IsVisibleAbrirSugerencia = false;
                IsVisibleEnviar = true;
                IsVisibleModificar = false;
                IsReadOnlyEditor = false;
                Comentario = string.Empty;
                OSugerencia = true;
                OQueja = false;
                HeightBotones = new GridLength(0.1, GridUnitType.Star);
                // Resetting Id makes the next send add a record instead of modifying the last
                // tapped one.
                Id = 0;
                ((Editor)editor).Focus();
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }

        /// <summary>
        /// Validates the text, asks for confirmation, then adds or modifies through
        /// SugerenciasRepository, reloads the list and returns to list mode.
        /// </summary>
        private async void EnviarSugerencia(object editor)
        {
            try
            {
                ((Editor)editor)?.Unfocus();
                // Blank or whitespace text shows an alert, refocuses the editor and stops before
                // anything is saved.
                if (string.IsNullOrWhiteSpace(Comentario))
                {
                    await Application.Current.MainPage.DisplayAlert("Alto", "Favor de ingresar sugerencia.", "ok");
                    ((Editor)editor)?.Focus();
                    return;
                }
                // Any state where OSugerencia is false is treated as a complaint, in the wording
                // and in Tipo.
                var descrip = OSugerencia ? "sugerencia" : "queja";
                var titulo = OSugerencia ? "Sugerencia" : "Queja";
                var rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", $"¿Está  seguro de enviar la {descrip}?", "Si", "No");
                if (rslt)
                {
                    SugerenciasRepository repository = new SugerenciasRepository();
                    // Id 0 means a new record, which is filled with employee, area, department and
                    // position from the stored preferences.
                    if (Id == 0)
                    {
                        Sugerencia sugerencia = new Sugerencia
                        {
                            Area = App.DPreferencias.Area,
                            Categoria = App.DPreferencias.Categoria,
                            Comentario = Comentario,
                            Departamento = App.DPreferencias.Depto,
                            FechaCaptura = new DateTimeOffset(App.Now).DateTime,
                            ID = 0,
                            NumeroEmpleado = Convert.ToInt32(App.DPreferencias.NumeroEmpleado),
                            Planta = App.DPreferencias.Planta,
                            Puesto = App.DPreferencias.Puesto,
                            Tipo = OSugerencia ? TipoSugerencia.Sugerencia : TipoSugerencia.Queja,
                        };
                        repository.Agregar(sugerencia);
                        sugerencia = null;
                    }
                    else
                    {
                        // An update sends only Planta, ID, a new FechaCaptura, the comment and the
                        // type.
                        Sugerencia sugerencia = new Sugerencia
                        {
                            Planta = App.DPreferencias.Planta,
                            ID = Id,
                            FechaCaptura = new DateTimeOffset(App.Now).DateTime,
                            Comentario = this.Comentario,
                            Tipo = OSugerencia ? TipoSugerencia.Sugerencia : TipoSugerencia.Queja,
                        };
                        repository.Modificar(sugerencia);
                        Id = 0;
                        sugerencia = null;
                    }
                    await Application.Current.MainPage.DisplayAlert("Información", $"{titulo} enviada.", "ok");
                    // Reloads from the repository so the list shows the saved change; answering No
                    // to the confirmation leaves the editor as it was.
                    Actualizar();
                    IsVisibleLista = true;
                    IsVisibleAbrirSugerencia = true;
                    IsVisibleEnviar = false;
                    repository = null;
                }
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }

        /// <summary>
        /// Makes the shown record editable by showing the send button and hiding the edit and new
        /// buttons; the Editor parameter may be null.
        /// </summary>
        private void ModicarSugerencia(object editor)
        {
            IsReadOnlyEditor = false;
            IsVisibleEnviar = true;
            IsVisibleModificar = false;
            IsVisibleAbrirSugerencia = false;
            ((Editor)editor)?.Focus();
        }

        /// <summary>
        /// Deletes the record selected by Tap, after rechecking the time window with freshly read
        /// minutes.
        /// </summary>
        private async void EliminarSugerencia()
        {
            try
            {
                GetMinutos();
                Sugerencia sugerencia = Sugerencias.FirstOrDefault(i => i.ID == Id);
                // Uses the Id set by the last Tap; the record is looked up again in the current
                // list.
                DateTime PBorrar = sugerencia.FechaCaptura.AddMinutes(MinutosBorrar);
                // Unlike Tap, which still offers editing and deleting at exactly capture time plus
                // MinutosBorrar, deleting is refused at that instant.
                if (PBorrar <= App.Now)
                {
                    await Application.Current.MainPage.DisplayAlert("Información", $"No se puede eliminar sugerencia " +
                        $"solo se permite {MinutosBorrar} minutos después de enviar", "ok");
                    return;
                }
                // Only a confirmed delete calls the repository and returns to list mode.
                var rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea eliminar sugerencia?", "Si", "No");
                if (rslt)
                {
                    SugerenciasRepository repository = new SugerenciasRepository();
                    repository.Eliminar(sugerencia.Planta, sugerencia.ID);
                    Actualizar();
                    IsVisibleLista = true;
                    IsVisibleModificar = false;
                    IsVisibleAbrirSugerencia = true;
                }
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }
        /// <summary>
        /// Acts as a back action: in list mode it closes this modal page, and in detail mode it
        /// returns to the list instead.
        /// </summary>
        public void Regresar()
        {
            try
            {
                // PopModalAsync is not awaited, so errors it raises later are not caught by the
                // catch below.
                if (IsVisibleLista)
                    Application.Current.MainPage.Navigation.PopModalAsync();
                else
                {
                    IsVisibleAbrirSugerencia = true;
                    IsVisibleLista = true;
                    IsVisibleModificar = false;
                    IsVisibleEnviar = false;
                }
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }
        /// <summary>
        /// After the user confirms, it unregisters through the IRegister dependency service and
        /// replaces the main page with a Login page.
        /// </summary>
        private async void Cerrar()
        {
            try
            {
                var rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea cerrar sesión?", "Si", "No");
                if (rslt)
                {
                    DependencyService.Get<IRegister>().UnRegistrar();
                    Application.Current.MainPage = new Login(true);
                }
            }
            catch (Exception error)
            {
                error.GetError();
            }
        }
    }
}
