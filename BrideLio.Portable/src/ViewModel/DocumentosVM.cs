/*
 * Backs a page that lists the employee's documents for the current plant and lets the user request
 * new ones, view them as PDF, download them and delete them. The constructor reads the title and
 * the delete window (TiempoBorrar, 30 minutes by default) from parameters, loads the list with
 * ActualizarDocumentos, wires the commands, scales sizes to the screen and, when given a key and a
 * timestamp, opens the matching document. ActualizarDocumentos decides for each document whether
 * delete and view are offered and which colour its text takes. SeleccionarMod and Borrar reload
 * the list after they change it. Open moves a document's status from Enviado to Visto, and the
 * download commands move it from Visto to Descargado. IsVisiblePDF and IsVisibleModificar switch
 * the PDF viewer and the request form on and off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using System.Net.Http;
using System.Net;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace BrideLio.Portable.ViewModel
{
    public class DocumentosVM : Telerik.XamarinForms.Common.NotifyPropertyChangedBase
    {
        /// <summary>
        /// Builds a new stream over the stored back-button bytes each time the image source asks
        /// for one.
        /// </summary>
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
        //======================COMMAND==========================
        public Command RegresarCommand { get; set; }
        public Command CancelarModCommand { get; set; }
        public Command SeleccionarModCommand { get; set; }       
        public Command OpenCommand { get; set; }
        public Command DownloadCommand { get; set; }
        public Command AgregarCommand { get; set; }
        public Command DescargarOpenCommand { get; set; }
        public Command BorrarCommand { get; set; }
        //======================COMMAND==========================

        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        public string Avatar
        {
            get { return avatar; }
            set
            {
                avatar = value;
                OnPropertyChanged("Avatar");
            }
        }
        private Thickness margenTitulo;
        public Thickness MargenTitulo
        {
            get
            {
                return margenTitulo;
            }
            set
            {
                margenTitulo = value;
                OnPropertyChanged("MargenTitulo");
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
                OnPropertyChanged("FSize33");
            }
        }
        private double sizeTitle;

        public double SizeTitle
        {
            get { return sizeTitle; }
            set { sizeTitle = value; OnPropertyChanged("SizeTitle"); }
        }
        private double size19;

        public double Size19
        {
            get { return size19; }
            set { size19 = value; OnPropertyChanged("Size19"); }
        }
        
        private double size18;

        public double Size18
        {
            get { return size18; }
            set { size18 = value; OnPropertyChanged("Size18"); }
        }

        private double size11;

        public double Size11
        {
            get { return size11; }
            set { size11 = value; OnPropertyChanged("Size11"); }
        }

        private double sizeFecha;

        public double SizeFecha
        {
            get { return sizeFecha; }
            set { sizeFecha = value; OnPropertyChanged("SizeFecha"); }
        }

        private double sizeDesc;

        public double SizeDesc
        {
            get { return sizeDesc; }
            set { sizeDesc = value; OnPropertyChanged("SizeDesc"); }
        }

        private double sizeEstatus;

        public double SizeEstatus
        {
            get { return sizeEstatus; }
            set { sizeEstatus = value; OnPropertyChanged("SizeEstatus"); }
        }

        private string titulo = "Documentos";
        public string Titulo
        {
            get
            {
                return titulo;
            }
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        /// <summary>
        /// Shows the request form. Agregar sets it; CancelarMod clears it, and so does a successful
        /// request.
        /// </summary>
        private bool isVisibleModificar;

        public bool IsVisibleModificar
        {
            get { return isVisibleModificar; }
            set { isVisibleModificar = value; OnPropertyChanged("IsVisibleModificar"); }
        }

        /// <summary>
        /// Documents shown in the list. ActualizarDocumentos replaces the whole collection on every
        /// reload.
        /// </summary>
        private ObservableCollection<Documento> datos;
        public ObservableCollection<Documento> Datos
        {
            get { return datos; }
            set { datos = value; OnPropertyChanged("Datos"); }
        }

        /// <summary>
        /// Document last opened by Open; DescargarOpen works on it.
        /// </summary>
        private Documento selectedDocumento;

        public Documento SelectedDocumento
        {
            get { return selectedDocumento; }
            set { selectedDocumento = value; OnPropertyChanged("SelectedDocumento"); }
        }

        /// <summary>
        /// Active document types offered in the request form, reloaded by Agregar.
        /// </summary>
        private ObservableCollection<TipoDoc> tipoDocs;

        public ObservableCollection<TipoDoc> TipoDocs
        {
            get { return tipoDocs; }
            set { tipoDocs = value; OnPropertyChanged("TipoDocs"); }
        }

        private TipoDoc selectedTipoDoc;

        public TipoDoc SelectedTipoDoc
        {
            get { return selectedTipoDoc; }
            set { selectedTipoDoc = value; OnPropertyChanged("SelectedTipoDoc"); }
        }

        /// <summary>
        /// Text stored with a new request by SeleccionarMod.
        /// </summary>
        private string comentario;
        public string Comentario
        {
            get
            {
                return comentario;
            }
            set
            {
                comentario = value;
                OnPropertyChanged("Comentario");
            }
        }


        private bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        private string url;

        public string Url
        {
            get { return url; }
            set { url = value; OnPropertyChanged("Url"); }
        }
        /// <summary>
        /// True while a document is shown in the viewer. Regresar clears it instead of closing the
        /// page.
        /// </summary>
        private bool isVisiblePDF;

        public bool IsVisiblePDF
        {
            get { return isVisiblePDF; }
            set { isVisiblePDF = value; OnPropertyChanged("IsVisiblePDF"); }
        }

        /// <summary>
        /// Minutes after a document's Fecha during which it can be deleted whatever its status.
        /// </summary>
        private double tiempoBorrar;

        public double TiempoBorrar
        {
            get { return tiempoBorrar; }
            set { tiempoBorrar = value; OnPropertyChanged("TiempoBorrar"); }
        }

        /// <summary>
        /// Star-sized height of the add row, derived from the screen height.
        /// </summary>
        private GridLength heightAgregar;

        public GridLength HeightAgregar
        {
            get { return heightAgregar; }
            set { heightAgregar = value; OnPropertyChanged("HeightAgregar"); }
        }


        public DocumentosVM(string id, string extra)
        {
            try
            {
                IsBusy = true;
                App.DPreferencias.UOpcion = "DocumentosVM";
                Constants.GuardarPreferencias();
                ParametrosRepository parametrosRepository = new ParametrosRepository();
                Parametro parametro = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Menu", "Documentos");
                if (parametro != null && parametro.Codigo != null)
                    Titulo = parametro.Descripcion;

                // The delete window must be set before ActualizarDocumentos, which uses it for
                // IsVisibleBorrar. Parametro3 of the plant's Docs/TmpBorrar parameter overrides
                // the 30-minute default.
                TiempoBorrar = 30;
                Parametro parametroTmpBorrar = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Docs", "TmpBorrar");
                if (parametroTmpBorrar != null && parametroTmpBorrar.Codigo != null)
                    TiempoBorrar = parametroTmpBorrar.Parametro3;
                ActualizarDocumentos();

                RegresarCommand = new Command(Regresar);
                CancelarModCommand = new Command(CancelarMod);
                SeleccionarModCommand = new Command(SeleccionarMod);
                OpenCommand=new Command(Open);
                BorrarCommand= new Command(Borrar);
                DownloadCommand = new Command(Download);
                DescargarOpenCommand = new Command(DescargarOpen);
                AgregarCommand = new Command(Agregar);

                // Scale factors are relative to a 360×800 screen. FactorF and FactorH are clamped
                // to 0.75–1.6; a 360×800 screen gives 1 for all three, so FSize33 is 25 and
                // SizeTitle 24.
                double FactorF = App.ScreenHeight*App.ScreenWidth / 288000;
                double FactorH = App.ScreenWidth / 360;
                double FactorV = App.ScreenHeight / 800;
                if (FactorF < 0.75) FactorF = 0.75;
                if (FactorF > 1.6) FactorF = 1.6;

                if (FactorH < 0.75) FactorH = 0.75;
                if (FactorH > 1.6) FactorH = 1.6;


                // FactorV is not clamped: an 800-high screen gives a weight of 0.5 star, a
                // 1600-high one 1 star.
                HeightAgregar = new GridLength(0.5 * FactorV, GridUnitType.Star);
                // On a 360-wide screen margen is 22, giving a margin of -22 on the left and 22 on
                // the right. The clamp keeps it within 16.5–35.2 before rounding.
                int margen = Convert.ToInt32(FactorH * 22);
                // Text sizes follow the area factor, widths follow the width factor. At FactorF
                // 1.6, Size11 is 16.8; at width 720, FactorH is clamped from 2 to 1.6, making
                // SizeDesc 224.
                FSize33 = FactorF * 25;
                MargenTitulo = new Thickness(margen* -1, 0, margen, 0);
                SizeTitle = FactorF * 24;
                Size19 = FactorF * 19;
                Size18 = FactorF * 18;
                Size11 = FactorF * 10.5;
                SizeFecha = FactorH * 78;
                SizeDesc = FactorH * 140;
                SizeEstatus = FactorH * 50;

                // Opening a document directly needs both values. id must equal its Clave, and
                // extra must equal its Fecha written as day, month, two-digit year, 24-hour hour,
                // minute and second with no separators. Nothing opens if either value is blank or
                // no document matches.
                if (!string.IsNullOrWhiteSpace(id) && !string.IsNullOrWhiteSpace(extra))
                {
                    var f = Datos.FirstOrDefault(i => i.Clave == id && i.Fecha.ToString("ddMMyyHHmmss") == extra);
                    if (f != null)
                        Open(f);
                }
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
        /// <summary>
        /// Loads the plant's document types and keeps only those whose Estatus is Activo.
        /// </summary>
        private void ActualizarTipoDocs()
        {
            TipoDocRepository tipoDocRepository = new TipoDocRepository();
            List<TipoDoc> li = tipoDocRepository.Obtener(App.DPreferencias.Planta);
            li = li.Where(i => i.Estatus == Estatus.Activo).ToList();            
            TipoDocs=new ObservableCollection<TipoDoc>(li);
        }

        /// <summary>
        /// Reloads the employee's documents for the plant and sets flags on each. Delete is offered
        /// while the document is at most TiempoBorrar minutes old, or once it is Visto or
        /// Descargado. For example, with the 30-minute default, a Solicitado entry from 45 minutes
        /// ago cannot be deleted. View needs status Enviado, Visto or Descargado and a non-empty
        /// Url.
        /// </summary>
        private void ActualizarDocumentos()
        {
            DocumentosRepository documentosRepository = new DocumentosRepository();
            List<Documento> li=documentosRepository.Obtener(Convert.ToDecimal(App.DPreferencias.NumeroEmpleado), App.DPreferencias.Planta);
            foreach (Documento doc in li)
            {
                double MinutosDif = (App.Now - doc.Fecha).TotalMinutes;
                doc.IsVisibleBorrar = (MinutosDif <= TiempoBorrar || doc.Estatus == EstatusDocumento.Visto) || doc.Estatus == EstatusDocumento.Descargado;
                doc.IsVisibleVer = (doc.Estatus == EstatusDocumento.Enviado || doc.Estatus == EstatusDocumento.Visto || doc.Estatus == EstatusDocumento.Descargado) &&
                        !string.IsNullOrEmpty(doc.Url);
                // Viewable documents are green and the rest light sea green; Cancelado overrides
                // both with red.
                if (doc.IsVisibleVer)
                    doc.ColorTexto = Color.Green;
                else
                    doc.ColorTexto = Color.LightSeaGreen;

                if (doc.Estatus == EstatusDocumento.Cancelado)
                    doc.ColorTexto = Color.Red;
            }
            Datos = new ObservableCollection<Documento>(li);
        }
        
        /// <summary>
        /// Runs on Android only. It downloads the file at the current url into a new GUID-named
        /// .pdf through the platform file helper, then points Url at the bundled pdf.js viewer with
        /// the saved path as its file parameter. Both steps block until they finish. On other
        /// platforms Url keeps the remote address set by Open.
        /// </summary>
        private void Cargarpdf()
        {
                string path = string.Empty;
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    IFileHelper fileHelper = DependencyService.Get<IFileHelper>();
                    string filename = Guid.NewGuid().ToString();
                    using (var client = new HttpClient())
                    {
                        // Reads the field url, which Open has just set to the document's address.
                        var stream = Task.Run(() => client.GetStreamAsync(url)).Result;
                        path = Task.Run(() => fileHelper.SaveFileToDisk(stream, filename+".pdf")).Result;
                    }
                    // The saved path is URL-encoded so the whole path travels as the single value
                    // of the viewer's file parameter.
                    Url = "file:///android_asset/pdfjs/web/viewer.html?file=file:///" + WebUtility.UrlEncode(path);
                }            
        }


        /// <summary>
        /// Hides the request form without sending anything.
        /// </summary>
        public void CancelarMod()
        {
            try
            {
                IsVisibleModificar = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }

        /// <summary>
        /// Sends a new document request after three checks: a type must be chosen, no Solicitado
        /// request of that type may already exist, and the user must confirm. The new record is
        /// Solicitado with an empty Url.
        /// </summary>
        public async void SeleccionarMod()
        {
            try
            {
                if (SelectedTipoDoc == null)
                {
                    await Application.Current.MainPage.DisplayAlert("Alto", "Seleccione un tipo de documento para continuar.", "Ok");
                    return;
                }

                // Only pending requests block a new one; documents of the same type in any other
                // status do not.
                Documento existe=Datos.FirstOrDefault(i => i.Clave == SelectedTipoDoc?.Clave && i.Estatus == EstatusDocumento.Solicitado);
                if (existe != null)
                {
                    await Application.Current.MainPage.DisplayAlert("Alto", "Ya tiene una solicitud de ese tipo de documento, no se puede solicitar otro.", "Ok");
                    return;
                }

                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Quiere enviar la solicitud del documento?", "Si", "No");            
                if (rslt)
                {
                    IsBusy = true;
                    DocumentosRepository documentosRepository = new DocumentosRepository();                    
                    // Fecha keeps App.Now's clock time down to whole seconds; fractions of a
                    // second are dropped.
                    DateTime ahora = new DateTimeOffset(App.Now).DateTime;
                    documentosRepository.Agregar(new Documento() { 
                        Planta = App.DPreferencias.Planta, 
                        Numero = Convert.ToDecimal(App.DPreferencias.NumeroEmpleado), 
                        Clave = SelectedTipoDoc?.Clave, 
                        Comentario= Comentario, 
                        Estatus=EstatusDocumento.Solicitado, 
                        Fecha =new DateTime(ahora.Year, ahora.Month, ahora.Day, ahora.Hour, ahora.Minute, ahora.Second),
                        Url=string.Empty                        
                    });
                    IsVisibleModificar = false;
                    // Reloading brings in the new request with its flags set.
                    ActualizarDocumentos();
                    IsBusy = false;
                }
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
        /// <summary>
        /// Recomputes the delete rule from ActualizarDocumentos at the moment of the tap, since
        /// time may have passed since the list was loaded. Once the window has passed, it refuses
        /// for documents that are not Visto or Descargado.
        /// </summary>
        public async void Borrar(object obj)
        {
            try
            {
                // An argument that is not a Documento throws here, and the catch below reports it.
                Documento documento = (Documento)obj;
                if (documento == null)
                    return;
                double MinutosDif = (App.Now - documento.Fecha).TotalMinutes;
                documento.IsVisibleBorrar = (MinutosDif <= TiempoBorrar || documento.Estatus == EstatusDocumento.Visto) || documento.Estatus == EstatusDocumento.Descargado;
                if (!documento.IsVisibleBorrar)
                {
                    await Application.Current.MainPage.DisplayAlert("Confirmación", "No se puede borrar, tiempo excedido.", "Ok");
                    return;
                }
                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea borrar el documento?", "Si", "No");
                if (rslt)
                {
                    IsBusy = true;
                    DocumentosRepository documentosRepository = new DocumentosRepository();
                    // The record is removed first. The file in the web service's "documentos" store is
                    // removed afterwards, only when Url names one that exists there.
                    documentosRepository.Eliminar(documento);
                    // se elimina archivo
                    ImgRepository imgRepository = new ImgRepository();
                    string nombreArchivo = documento.Url;
                    if (!string.IsNullOrEmpty(documento.Url) && imgRepository.ExisteArchivo("documentos", nombreArchivo))
                    {
                        imgRepository.EliminarArchivo("documentos", nombreArchivo);
                    }
                    ActualizarDocumentos();
                    IsBusy = false;
                }
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
        /// <summary>
        /// Opens a document in the viewer. It checks that the file exists in the "documentos"
        /// store, sets Url to its address, shows the PDF panel and, on Android, switches to the
        /// local viewer through Cargarpdf. An Enviado document becomes Visto and is saved. The
        /// constructor also calls this for documents opened by key and timestamp.
        /// </summary>
        public async void Open(object obj)
        {
            try
            {
                Documento documento=(Documento)obj;
                if (documento == null)
                    return;
                IsBusy = true;
                SelectedDocumento = documento;
                ImgRepository imgRepository = new ImgRepository();
                string nombreArchivo = documento.Url;
                // A missing file only shows a message; the list and the status are left unchanged.
                if (!imgRepository.ExisteArchivo("documentos", nombreArchivo))
                {
                    await Application.Current.MainPage.DisplayAlert("Información", "No se encontro el documento, favor de informar a RH.", "Ok");
                    IsBusy = false;
                    return;
                }
                Url = imgRepository.GetUrl("documentos", nombreArchivo);
                IsVisiblePDF = true;
                Cargarpdf();

                if (documento.Estatus == EstatusDocumento.Enviado)
                {
                    DocumentosRepository documentosRepository = new DocumentosRepository();
                    documento.Estatus = EstatusDocumento.Visto;
                    documentosRepository.ModificarEstatus(documento);
                }

                // Delete is offered for the opened document whatever its status, without waiting
                // for a reload.
                documento.IsVisibleBorrar = true;
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }

        /// <summary>
        /// Downloads the tapped document under its Nombre through the platform file helper, after
        /// the user confirms and storage permission is granted. Url is set to the document's
        /// address before the prompt, even if the user declines. A Visto document becomes
        /// Descargado; other statuses are kept.
        /// </summary>
        public async void Download(object obj)
        {
            try
            {
                Documento documento = (Documento)obj;
                if (documento == null)
                    return;
                ImgRepository imgRepository = new ImgRepository();
                string nombre = documento.Nombre;
                Url = imgRepository.GetUrl("documentos", documento.Url);

                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea descargar el documento?", "Si", "No");
                if (rslt)
                {
                    IsBusy = true;
                    // If permission is still missing after asking, only a message is shown.
                    if (await CheckMyPermissionAsync())
                    {
                        IFileHelper fileHelper = DependencyService.Get<IFileHelper>();
                        fileHelper.DownloadFile(Url, "Jaldavan", nombre, "application/pdf");

                        if (documento.Estatus == EstatusDocumento.Visto)
                        {
                            DocumentosRepository documentosRepository = new DocumentosRepository();
                            documento.Estatus = EstatusDocumento.Descargado;
                            documentosRepository.ModificarEstatus(documento);
                        }
                        documento.IsVisibleBorrar = true;
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert("Alto", "No tiene permiso de descargar archivos.", "OK");
                }
                // Reached on both answers, so IsBusy ends false on every path that does not throw.
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
        /// <summary>
        /// Performs the same download as Download, but for SelectedDocumento, the document open in
        /// the viewer. It keeps the address in a local variable, so Url and the viewer are left
        /// unchanged. IsBusy is not raised here.
        /// </summary>
        public async void DescargarOpen()
        {
            try
            {
                if (SelectedDocumento == null)
                    return;

                ImgRepository imgRepository = new ImgRepository();
                string nombre = SelectedDocumento.Nombre;
                string urlDescarga = imgRepository.GetUrl("documentos", SelectedDocumento.Url);

                bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea descargar el documento?", "Si", "No");
                if (rslt)
                {
                    if (await CheckMyPermissionAsync())
                    {
                        IFileHelper fileHelper = DependencyService.Get<IFileHelper>();
                        fileHelper.DownloadFile(urlDescarga, "Jaldavan", nombre, "application/pdf");

                        if (SelectedDocumento.Estatus == EstatusDocumento.Visto)
                        {
                            DocumentosRepository documentosRepository = new DocumentosRepository();
                            SelectedDocumento.Estatus = EstatusDocumento.Descargado;
                            documentosRepository.ModificarEstatus(SelectedDocumento);
                        }
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert("Alto", "No tiene permiso de descargar archivos.", "OK");
                }

            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }


        /// <summary>
        /// Returns true at once when storage permission is already granted. Otherwise it asks for
        /// permission and checks the status again, returning true only if it is now granted. Any
        /// exception counts as not granted.
        /// </summary>
        public async Task<bool> CheckMyPermissionAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();

                    var storeagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                    return storeagePermission == PermissionStatus.Granted;
                }
                return true;
            }
            catch (Exception ex)
            {
                IsBusy = false;

                return false;
            }
        }
        /// <summary>
        /// Opens the request form with a freshly loaded list of active types. Any earlier
        /// SelectedTipoDoc and Comentario stay as they were.
        /// </summary>
        public void Agregar()
        {
            try
            {
                ActualizarTipoDocs();
                IsVisibleModificar = true;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
        /// <summary>
        /// Back first closes the PDF panel; only when the panel is hidden does it close the modal
        /// page.
        /// </summary>
        public void Regresar()
        {
            try
            {
                if (!IsVisiblePDF)
                    Application.Current.MainPage.Navigation.PopModalAsync();
                else
                    IsVisiblePDF = false;
            }
            catch (Exception e)
            {
                IsBusy = false;

                Constants.GetError(e);
            }
        }
    }
}
