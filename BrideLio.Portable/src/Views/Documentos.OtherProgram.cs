/*
 * Backs a documents page built on a Telerik data grid. The constructor sets the grid's Spanish
 * localization, its string filter and a two-level sort, and ResumeDocuments loads the rows from
 * consultarSeek. Selecting a row either hands the document to Sav or updates its local record and
 * opens the file. Tapping a "Documentos" cell either changes the button image or opens a web URL
 * for pdf and pptx. ApertutarDoc checks with the REST service that a document exists, downloads
 * its bytes and passes them to GuardarDocumento, which writes the file, inserts or updates its
 * database row and launches it through openFile. EscaparSql and CombinarEnCarpeta shape the SQL
 * text and file paths built here.
 */
using BrideLio.Portable.Clases;
using BrideLio.Portable.Clases.PopDiveta;
using BrideLio.Portable.CustonRender;
using BrideLio.Portable.DataBase;
using BrideLio.Portable.ViewModel.Documentos;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common.Data;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Documentos : ContentPage {
        public Documentos() {
            InitializeComponent();
            // The template buttons bind to "BindingContext.OpenCommand" and
            // "BindingContext.BorrarCommand" with this page as the source, so those commands are
            // looked up on the object assigned here.
            BindingContext = new ViewModel.PeoplenetIndexViewModel();
            this.hamburgerMenu.IsPresented = false;
            DataGridTraduccionDocumentos.Localization = new GridEspannolLocalization();
            // Swaps the grid's filter selector for string columns, so filtering a text column goes
            // through StringSearch instead of the grid's default.
            DataGridTraduccionDocumentos.ColumnDataOperations.FilterFunctionSelectors[typeof(string)] = new StringSearch();
            
            // The key check avoids a KeyNotFoundException on first use, and the unboxing cast only
            // succeeds if the stored value is an int.
            if (Application.Current.Properties.ContainsKey("IdEmpresaUsuarioSeleccionado"))
                cvDatosusuario.StartScrollX = (int)Application.Current.Properties["IdEmpresaUsuarioSeleccionado"];
            // Sort descriptors apply in the order they are added: rows sort by Nombre A to Z, and
            // rows with the same name show the newest FechaSubido first.
            DataGridTraduccionDocumentos.SortDescriptors.Add(new PropertySortDescriptor { PropertyName = "Nombre", SortOrder = SortOrder.Ascending });
            DataGridTraduccionDocumentos.SortDescriptors.Add(new PropertySortDescriptor { PropertyName = "FechaSubido", SortOrder = SortOrder.Descending });
        }

        // Plantilla del botón para abrir el documento de la fila.
        private DataTemplate PlantillaVerDocumento => new DataTemplate(() => CrearBotonPlantilla("BindingContext.OpenCommand", "IsVisibleVer", "PopVistas.png"));

        // Plantilla del botón para borrar el documento de la fila.
        private DataTemplate PlantillaBorrarDocumento => new DataTemplate(() => CrearBotonPlantilla("BindingContext.BorrarCommand", "IsVisibleBorrar", "Borrar.png"));

        /// <summary>
        /// Builds one 27x27 transparent image button for a grid cell. Three bindings connect it:
        /// the command comes from the page, the parameter is the row item, and the visibility comes
        /// from a flag on the row.
        /// </summary>
        private ImageButton CrearBotonPlantilla(string rutaComando, string rutaVisible, string imagen) {
            ImageButton boton = new ImageButton {
                StyleId = "Mas",
                Margin = new Thickness(3, 3, 3, 3),
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                HeightRequest = 27,
                WidthRequest = 27,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = imagen
            };
            // With source set to this, the path is resolved against the page rather than the row
            // item, which is how every row reaches the same page-level command.
            boton.SetBinding(ImageButton.CommandProperty, new Binding(rutaComando, source: this));
            // The "." path binds the row's own item as the parameter, so the command receives the
            // document that was tapped.
            boton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            // No source is given, so the path resolves against the row item. For example, a row
            // whose IsVisibleBorrar is false hides its delete button.
            boton.SetBinding(VisualElement.IsVisibleProperty, new Binding(rutaVisible));
            return boton;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal. For
        /// example, it's becomes it''s. A null value stays null.
        /// </summary>
        private static string EscaparSql(string valor) {
            return valor?.Replace("'", "''");
        }

        /// <summary>
        /// Joins the folder and file name, resolves both to full paths and requires the result to
        /// start with the folder. For example, a name of "../x.pdf" resolves outside the folder and
        /// throws UnauthorizedAccessException. A null or empty folder is treated as the current
        /// directory.
        /// </summary>
        private static string CombinarEnCarpeta(string carpeta, string archivo) {
            string ruta = Path.Combine(carpeta ?? string.Empty, archivo);
            string baseCompleta = Path.GetFullPath(string.IsNullOrEmpty(carpeta) ? "." : carpeta);
            // The trailing separator keeps a sibling folder such as "docs2" from passing the
            // prefix check for "docs". The ordinal comparison is case-sensitive.
            string prefijo = baseCompleta.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseCompleta : baseCompleta + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(ruta).StartsWith(prefijo, StringComparison.Ordinal))
                throw new UnauthorizedAccessException("Nombre de documento no válido: " + archivo);
            return ruta;
        }

        /// <summary>
        /// Only the first newly added Documentoseek counts, so a selection change that adds no such
        /// item returns at once.
        /// </summary>
        private void OnTap(object sender, DataGridSelectionChangedEventArgs e) {
            Documentoseek model = e.AddedItems?.OfType<Documentoseek>().FirstOrDefault();
            if (model == null)
                return;
            String sDocs = model.Link;
            String extencion = model.TipoDocumento;
            String nombreDoc = model.Nombre;
            // The id is read by reflection from SelectedItem rather than from model. A missing
            // IdDocumento property or a null value throws here.
            string nombreKey = this.DataGridTraduccionDocumentos.SelectedItem.GetType().GetProperty("IdDocumento").GetValue(this.DataGridTraduccionDocumentos.SelectedItem, null).ToString();
            // The escaped id replaces "@id" in the query text. The "as" cast yields null for a
            // non-list result, and the "?." below turns that into no record.
            List<Documento> registro_datos = App.Dbpeoplenet.EjecutarConsultaSQL(RegistrosAppMovil.DataBase.SELECT_DOCUMENTOS_ID.Replace("@id", EscaparSql(nombreKey)), typeof(Documento)) as List<Documento>;
            Documento datos_documentos = registro_datos?.FirstOrDefault();

            // When no local record exists for this id the document goes through Sav. Otherwise the
            // record is updated and the file is opened from its link.
            if (datos_documentos == null || string.IsNullOrEmpty(datos_documentos.IdDocumento)) {
                new Sav(null).Comprimir(sDocs, extencion, null);
            }
            else {
                // Each value gets a trailing space before it replaces its placeholder. The
                // document name fills both @2 and @3.
                App.Dbpeoplenet.EjecutarConsultaSQL(RegistrosAppMovil.DataBase.UPDATE_DOCUMENTO.Replace("@0", EscaparSql(sDocs) + ' ').Replace("@1", "" + EscaparSql(extencion) + ' ').Replace("@2", EscaparSql(nombreDoc) + ' ').Replace("@3", "" + EscaparSql(nombreDoc) + ' '), typeof(Documentos));
                openFile(sDocs, nombreDoc + '.' + extencion);
            }
            // PopModalAsync is not awaited, so the selection is cleared and the background reset
            // before the modal finishes closing.
            Navigation.PopModalAsync(true);
            DataGridTraduccionDocumentos.SelectedItems.Clear();
            App.Current.MainPage.BackgroundColor = Util.Util.ColorHeaderPagina();
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it or catch its exceptions. The download
        /// only starts after the existence check reports no error.
        /// </summary>
        public async void ApertutarDoc(string idusuario, string auth, string idDocumento, string isAdmin, string tokenWS, int IdEmpresaUsuarioSeleccionado, int IdEmpresaUsuarioLogeo, string nombre, string extencion, string numDoc, bool actualizar) {
            bool existeDoc = false;
            // task.Result rethrows a faulted call as an AggregateException inside the
            // continuation. existeDoc becomes true only when a response arrives with no
            // ErrorDescription.
            await RestEmployees.ExisteArchivo(idusuario, auth, idDocumento, isAdmin, tokenWS, IdEmpresaUsuarioSeleccionado, IdEmpresaUsuarioLogeo).ContinueWith(delegate (Task<ObtenerDocumentoResponse> task) {
                var result = task.Result;
                existeDoc = result != null && result.ErrorDescription == null;
            });

            if (existeDoc) {
                // The delegate is async, so ContinueWith returns a Task<Task>. Awaiting it ends
                // when the delegate reaches its first await, not when GuardarDocumento or the
                // alert completes.
                await RestEmployees.GetDocumentos(idusuario, auth, idDocumento, isAdmin, tokenWS, IdEmpresaUsuarioSeleccionado, IdEmpresaUsuarioLogeo, extencion).ContinueWith(async delegate (Task<ObtenerDocumentoResponse> task) {
                    var result = task.Result;
                    if (result.ErrorDescription == null) {
                        // Payloads of three bytes or fewer count as inconsistent. For example,
                        // length 3 shows the alert and length 4 is saved.
                        if (result.DocumentByte.Length > 3) {
                            await GuardarDocumento(result.DocumentByte, extencion, nombre, idusuario, auth, idDocumento, actualizar);
                        }
                        else {
                            await App.Current.MainPage.DisplayAlert("Error", "Información inconsistente", "OK");
                        }
                    }
                    else {
                        await App.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                    }
                });
            }
            else {
                await App.Current.MainPage.DisplayAlert("Información", "¡Documento inválido! \nPor favor pida al administrador que triplique el numero de documento añadiéndole un cero a la izquierda (0)", "OK");
            }
        }

        /// <summary>
        /// Saves the downloaded bytes as nombre.extencion in the app's files folder. It then adds
        /// or updates the local record and opens the file.
        /// </summary>
        public async Task GuardarDocumento(byte[] db, string extencion, String nombre, string idusuario, String auth, String idDocumento, Boolean actualizar) {
            try {
                // nosotros guardamos los documentos con el siguiente formado numerodocumento.extencion;
                string path_docs = Util.Util.PathFolderFiles();
                string filename = nombre + "." + extencion;
                string fullFileName = CombinarEnCarpeta(path_docs, filename);
                // FileMode.Create overwrites any earlier file with the same name.
                FileStream objfilestream = new FileStream(fullFileName, FileMode.Create, FileAccess.Write);
                objfilestream.Write(db, 0, db.Length);
                objfilestream.Close();
                Documento datosDocumento = null;
                // A record is only built when idDocumento has a value. Without one, the error
                // alert is shown but the file is still opened at the end.
                if (!string.IsNullOrEmpty(idDocumento)) {
                    datosDocumento = new Documento {
                        Link = fullFileName,
                        Extencion = extencion,
                        Nombre = nombre,
                        IdDocumento = idDocumento
                    };
                }

                if (datosDocumento is null) {
                    await Application.Current.MainPage.DisplayAlert("Información", "Oops! Ocurrio un error", "OK");
                }
                else {
                    // Se consulta en la lista si el mismo registro ya existe.
                    Documento datosDocumentos = (App.Dbpeoplenet.EjecutarConsultaSQL(string.Format(RegistrosAppMovil.DataBase.SELECT_DOCUMENTOS_HOME,
                        EscaparSql((string)Application.Current.Properties["EmpleadoSeleccionado"]),
                        EscaparSql((string)Application.Current.Properties["EmpresaUsuarioSeleccionado"]),
                        EscaparSql(datosDocumento.Nombre),
                        EscaparSql(datosDocumento.Link)), typeof(Documento)) as List<Documento>)?.FirstOrDefault();
                    // A match means the document is already in the recent list, so only the alert
                    // is shown and the database is left alone.
                    if (datosDocumentos != null)
                        await Application.Current.MainPage.DisplayAlert("Información", "El documento ya se encuentra en la lista de ultimos documentos que abriste", "OK");

                    else {
                        // Looking up the id decides between inserting a new row and updating the
                        // existing one.
                        var documento = (App.Dbpeoplenet.EjecutarConsultaSQL(string.Format(RegistrosAppMovil.DataBase.SELECT_DOCUMENTOS_ID, EscaparSql(datosDocumento.IdDocumento)), typeof(Documento)) as List<Documento>)?.FirstOrDefault();
                        if (documento == null) {
                            App.Dbpeoplenet.EjecutarConsultaSQL(RegistrosAppMovil.DataBase.INSERT_DOCUMENTO.Replace("@0", EscaparSql(fullFileName) + ' ').Replace("@1", EscaparSql(extencion) + ' ').Replace("@2", EscaparSql(nombre) + ' ').Replace("@3", EscaparSql(datosDocumento.IdDocumento) + ' '), typeof(Documentos));
                        }
                        else {
                            App.Dbpeoplenet.EjecutarConsultaSQL(RegistrosAppMovil.DataBase.UPDATE_DOCUMENTO.Replace("@0", EscaparSql(fullFileName) + ' ').Replace("@1", EscaparSql(extencion) + ' ').Replace("@2", EscaparSql(nombre) + ' ').Replace("@3", EscaparSql(nombre) + ' '), typeof(Documentos));
                        }
                    }
                }
                // Runs whether or not a record was written, so the saved file opens in every case
                // that reaches here.
                openFile(fullFileName, filename);
            }
            catch (Exception e) {
                // Any failure, including a name rejected by CombinarEnCarpeta, is tracked and
                // shown with the full exception text.
                CrossTrack.TrackError(e);
                await App.Current.MainPage.DisplayAlert("Error", e.ToString(), "OK");
            }
        }

        /// <summary>
        /// Writes and records the file the same way as GuardarDocumento, but never opens it.
        /// Failures are only tracked and logged.
        /// </summary>
        public async Task GuardarDocumentoPendientes(byte[] db, string extencion, String nombre, string idusuario, String auth, String idDocumento, Boolean actualizar) {
            try {
                // nosotros guardamos los documentos con el siguiente formado numerodocumento.extencion;
                string path_docs = Util.Util.PathFolderFiles();
                string filename = nombre + "." + extencion;
                string fullFileName = CombinarEnCarpeta(path_docs, filename);
                FileStream objfilestream = new FileStream(fullFileName, FileMode.Create, FileAccess.Write);
                objfilestream.Write(db, 0, db.Length);
                objfilestream.Close();
                Documento datosDocumento = null;
                if (!string.IsNullOrEmpty(idDocumento)) {
                    datosDocumento = new Documento {
                        Link = fullFileName,
                        Extencion = extencion,
                        Nombre = nombre,
                        IdDocumento = idDocumento
                    };
                }

                // With an empty idDocumento the file is written and nothing else happens. The
                // recent-list query here is filled by replacing @0 with the name and @1 with the
                // link.
                if (datosDocumento != null) {
                    // Se consulta en la lista si el mismo registro ya existe.
                    Documento datosDocumentos = (App.Dbpeoplenet.EjecutarConsultaSQL(RegistrosAppMovil.DataBase.SELECT_DOCUMENTOS_HOME
                           .Replace("@0", EscaparSql(datosDocumento.Nombre))
                           .Replace("@1", EscaparSql(datosDocumento.Link)), typeof(Documento)) as List<Documento>)?.FirstOrDefault();
                    if (datosDocumentos != null)
                        await Application.Current.MainPage.DisplayAlert("Información", "El documento ya se encuentra en la lista de ultimos documentos que abriste", "OK");
                    else {
                        var documento = (App.Dbpeoplenet.EjecutarConsultaSQL(string.Format(RegistrosAppMovil.DataBase.SELECT_DOCUMENTOS_ID, EscaparSql(datosDocumento.IdDocumento)), typeof(Documento)) as List<Documento>)?.FirstOrDefault();
                        if (documento == null) {
                            App.Dbpeoplenet.EjecutarConsultaSQL(RegistrosAppMovil.DataBase.INSERT_DOCUMENTO.Replace("@0", EscaparSql(fullFileName) + ' ').Replace("@1", EscaparSql(extencion) + ' ').Replace("@2", EscaparSql(nombre) + ' ').Replace("@3", EscaparSql(datosDocumento.IdDocumento) + ' '), typeof(Documentos));
                        }
                        else {
                            App.Dbpeoplenet.EjecutarConsultaSQL(RegistrosAppMovil.DataBase.UPDATE_DOCUMENTO.Replace("@0", EscaparSql(fullFileName) + ' ').Replace("@1", EscaparSql(extencion) + ' ').Replace("@2", EscaparSql(nombre) + ' ').Replace("@3", EscaparSql(nombre) + ' '), typeof(Documentos));
                        }
                    }
                }
            }
            catch (Exception e) {
                // The exception is swallowed after logging, so the returned task completes
                // normally and callers see no failure.
                CrossTrack.TrackError(e);
                Debug.WriteLine("OTRO ERROR ES::" + e);
            }
        }

        /// <summary>
        /// Runs as async void and does nothing unless doIHaveWritePermission returns true. Launcher
        /// hands the path to whichever app the platform chooses. If the launch fails, for example
        /// because no app can open the file type, the error is tracked and the user is told.
        /// </summary>
        public async void openFile(string ruta, string filename) {
            if (await Utilidades.doIHaveWritePermission()) {
                try {
                    await Launcher.OpenAsync(new OpenFileRequest {
                        File = new ReadOnlyFile(ruta)
                    });
                }
                catch (Exception ex) {
                    CrossTrack.TrackError(ex);
                    await DisplayAlert("Información", "¡No existe aplicación para visualizar este archivo!", "Aceptar");
                    Debug.WriteLine("ERROR::" + ex);
                }
            }
        }

        /// <summary>
        /// Redraws the grid from its current ItemsSource without reloading any data.
        /// </summary>
        void Forzar(object sender, System.EventArgs e) {
            DataGridTraduccionDocumentos.RefreshView();
        }

        /// <summary>
        /// Needs IdEmpleado in the application properties. It refreshes the idempleado and
        /// idusuario fields that OnCellTapped puts into its URL, then loads the rows. A null result
        /// leaves the grid's current rows in place.
        /// </summary>
        public async void ResumeDocuments() {
            if (Application.Current.Properties.ContainsKey("IdEmpleado")) {
                hamburgerMenu.IsPresented = false;
                PopPages.Documentos = true;
                idempleado = Util.Util.SelectDatoEmpleadoSeleccionado();
                idusuario = Util.Util.SelectDateUserSeleccionado();
                List<Documentoseek> list_documents = await consultarSeek();
                if (list_documents != null) {
                    DataGridTraduccionDocumentos.ItemsSource = list_documents;
                }
            }
            else {
                System.Diagnostics.Debug.WriteLine("No existe la propiedad IdEmpleado");
            }
        }
        /// <summary>
        /// Debounces the warning by using the "Alert" property as the time of the last call. The
        /// first call stores now, gets a span of 0 and returns false. For example, calls at 0, 300
        /// and 900 ms give false, false and true. Every call stores its own time, even a suppressed
        /// one, so calls spaced less than 500 ms apart keep suppressing the alert.
        /// </summary>
        public async Task<bool> Alert() {
            DateTime dt1 = DateTime.Now; TimeSpan timerSpan;
            if ((App.Current.Properties.ContainsKey("Alert") == false)) {
                App.Current.Properties["Alert"] = dt1;
            }
            DateTime dt2 = (DateTime)App.Current.Properties["Alert"];
            timerSpan = dt1 - dt2;
            App.Current.Properties["Alert"] = dt1;
            if ((timerSpan.TotalMilliseconds >= 500)) {
                await App.Current.MainPage.DisplayAlert(Functions.AppResources.Informacion_alert_title, Functions.AppResources.Advertencia_documentos, Functions.AppResources.Aceptar_alert_button);
                this.hamburgerMenu.IsPresented = false;
                return true;
            }
            return false;
        }

        // Llamamos a la función IrInicio de MainPage para personalizar el header
        public void IrInicio() {
            // Sets the flag before handing off. The cast throws if the current MainPage is not a
            // MainPage.
            PopPages.Documentos = true;
            MainPage cpm = (MainPage)App.Current.MainPage;
            cpm.IrInicio();
        }

        /// <summary>
        /// Only reacts to the "Documentos" column. It expects the sender to be a Grid whose first
        /// child is the row's ImageButton, and it reads the row's fields by reflection.
        /// </summary>
        void OnCellTapped(object sender, DataGridCellTappedEventArgs e) {

            if (e.Cell.Column.Header.ToString() == "Documentos") {
                Grid grid = (Grid)sender;
                ImageButton imageButton = (ImageButton)grid.Children[0];
                string nombreDoc = imageButton.BindingContext.GetType().GetProperty("Nombre").GetValue(imageButton.BindingContext, null) as string;
                string extDoc = imageButton.BindingContext.GetType().GetProperty("TipoDocumento").GetValue(imageButton.BindingContext, null) as string;
                // Contains is a substring check. For example, a name of "informe.pdf" with type
                // "pdf" only switches the image. Other types that are neither pdf nor pptx do
                // nothing.
                if (nombreDoc.Contains(extDoc)) {
                    imageButton.Source = ImageSource.FromFile("PopVistas.png");
                }
                else if (extDoc.Equals("pdf") || extDoc.Equals("pptx")) {
                    // Throws if URI_DOCUMENTO_SEEK is missing from the application properties.
                    string URI_DOCUMENTO_SEEK = (string)App.Current.Properties["URI_DOCUMENTO_SEEK"];
                    string linkDoc = imageButton.BindingContext.GetType().GetProperty("Link").GetValue(imageButton.BindingContext, null) as string;
                    // Name and link are encoded before being concatenated into the query string.
                    Uri uri = new Uri(URI_DOCUMENTO_SEEK + "?auth=" + idusuario + "&IdUsuario=" + idusuario + "&Nombre=" + Uri.EscapeDataString(nombreDoc + "." + extDoc) + "&ruta=" + Uri.EscapeDataString(linkDoc ?? string.Empty) + "&id=" + idempleado + "&extencion=" + extDoc);
                    // Hands the built URI to the platform, which opens it outside the app.
                    Device.OpenUri(uri);
                }
            }
        }
    }
}
