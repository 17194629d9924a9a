/*
 * Drives the Documentos page of the running app against the in-process portal server, then checks
 * both the view model and the rows the server stores. A test logs in the employee and may seed a
 * document row, plus its file in the Imagenes table, through Enviado. It then opens the page
 * through the menu tile, taps a row's button or runs a command, and waits for the stored Estatus
 * or the alerts to change. The statuses traced here are 0 requested, 1 sent, 3 seen and 4
 * downloaded. The Portal fixture is shared by the tests of the class, so a row one test adds stays
 * for the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Windows.Input;
using BrideLio.Portable;
using BrideLio.Portable.ViewModel;
using BrideLio.Portable.Views;
using BrideLio.Tests.DataLayer;
using HrPortal;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.Jobs
{
    // The employee's documents, from the menu's Documentos tile: requesting one, viewing, downloading and
    // deleting what HR sent.
    [Collection(EstadoGlobal.Nombre)]
    public class DocumentosTests : IClassFixture<Portal>
    {
        /// <summary>
        /// A minimal PDF. Viewed and downloaded files are compared byte for byte against it.
        /// </summary>
        private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n");
        private readonly Portal portal;

        public DocumentosTests(Portal portal)
        {
            this.portal = portal;
        }

        private Documentos Abrir()
        {
            // Login must finish first, because Mostrar reads the menu view model from the main
            // page that login leaves.
            Entrar();
            return Mostrar();
        }

        private void Entrar()
        {
            var app = Arrancar(portal.Servidor.BaseAddress);
            Pantalla.Entrar(app.MainPage, "Monterrey", "jperez", "Bride2024!");
        }

        private static Documentos Mostrar()
        {
            // Reads Application.Current rather than a stored app, so it works after Entrar has
            // started the app.
            var app = Application.Current;
            ((MenuAnteriorVM)app.MainPage.BindingContext).ConfOpcion11.Comando.Execute(null);
            // The tile's command opens the page modally. Waiting for one modal page keeps the
            // Single below from failing while the push is still under way.
            Esperar(() => app.MainPage.Navigation.ModalStack.Count == 1);
            return (Documentos)app.MainPage.Navigation.ModalStack.Single();
        }

        // A document HR sent a minute ago (with its file in the container "documentos", unless archivo is false).
        private DateTime Enviado(string clave, int estatus, bool archivo = true)
        {
            DateTime fecha = App.Now.AddMinutes(-1);
            // Drops the fraction of a second, so 10:15:42.7 becomes 10:15:42, because the "s"
            // format stores whole seconds. Without this the stored date would differ from the
            // returned one, and Fila, the Clave/Fecha lookups in the list and the key built in the
            // last test would not match.
            fecha = fecha.AddTicks(-(fecha.Ticks % TimeSpan.TicksPerSecond));
            // The time in the name keeps rows with the same key from different tests apart. For
            // example, RECIBO at 10:15:42 gets RECIBO-101542.pdf, which serves as both Nombre and
            // Url.
            string url = $"{clave}-{fecha:HHmmss}.pdf";
            portal.Servidor.Almacen.Tabla("Documentos").Add(new JsonObject { ["Planta"] = "MTY", ["Numero"] = 1001, ["Clave"] = clave, ["Nombre"] = url, ["Estatus"] = estatus, ["Fecha"] = fecha.ToString("s"), ["Url"] = url });
            if (archivo)
                portal.Servidor.Almacen.Tabla("Imagenes").Add(new JsonObject { ["Contenedor"] = "documentos", ["Url"] = url, ["Imagen"] = Convert.ToBase64String(Pdf) });
            return fecha;
        }

        /// <summary>
        /// Matches on key and parsed date together. The deletion test expects null here once the
        /// row is gone.
        /// </summary>
        private JsonObject Fila(string clave, DateTime fecha) => portal.Fila("Documentos", d => (string)d["Clave"] == clave && Almacen.Fecha(d["Fecha"]) == fecha);

        // The grid's button of that row bound to that command, tapped.
        private static void TocarFila(Page pagina, Documento fila, Func<DocumentosVM, ICommand> comando)
        {
            // A grid row may use an ImageButton or a Button. Any other view gives null, so it
            // never matches.
            ICommand Comando(View v) => (v as ImageButton)?.Command ?? (v as Button)?.Command;
            // Single fails unless exactly one view is bound to the row with that command, so a
            // missing or doubled button fails the test here.
            var boton = Todos<View>(pagina).Single(v => v.BindingContext == fila && Comando(v) == comando((DocumentosVM)pagina.BindingContext));
            // The row is passed as the parameter, as the grid's binding would pass it.
            Comando(boton).Execute(fila);
        }

        [Fact]
        public void RequestingADocumentAddsItAsRequestedWithItsTypesName()
        {
            var pagina = Abrir();
            var vm = (DocumentosVM)pagina.BindingContext;
            Todos<Button>(pagina).First(b => b.Command == vm.AgregarCommand).Command.Execute(null);
            // Adding shows the request form.
            Assert.True(vm.IsVisibleModificar);
            Picker tipos = Todos<Picker>(pagina).Single();
            Assert.Equal(new[] { "Constancia laboral", "Recibo de nomina" }, tipos.Items);

            // Index 0 is Constancia laboral.
            tipos.SelectedIndex = 0;
            Todos<Editor>(pagina).Single().Text = "Para tramite de visa";
            Todos<Button>(pagina).Single(b => b.Command == vm.SeleccionarModCommand).Command.Execute(null);

            // The form hides once the request has been sent.
            Esperar(() => !vm.IsVisibleModificar);
            var nuevo = portal.Fila("Documentos", d => (string)d["Comentario"] == "Para tramite de visa");
            // Status 0 marks a request. Numero yields a double, hence 0.0.
            Assert.Equal(("CONST", 0.0), ((string)nuevo["Clave"], Almacen.Numero(nuevo["Estatus"])));
            // The new request comes first in the list.
            Assert.Equal("Constancia laboral", vm.Datos.First().Descripcion);
            Assert.Equal(EstatusDocumento.Solicitado, vm.Datos.First().Estatus);
            Assert.Contains("¿Quiere enviar la solicitud del documento?", Alertas());
        }

        [Fact]
        public void ViewingASentDocumentShowsItAndMarksItSeenThenDownloadedFromTheViewer()
        {
            var pagina = Abrir();
            var vm = (DocumentosVM)pagina.BindingContext;
            // This row is preloaded in the portal's data, not created by Enviado.
            var fila = vm.Datos.Single(d => d.Url == "recibo-abril-2025.pdf");
            Assert.True(fila.IsVisibleVer);

            TocarFila(pagina, fila, v => v.OpenCommand);

            // Opening the document moves its status to 3 (seen).
            Esperar(() => Almacen.Numero(Fila("RECIBO", fila.Fecha)["Estatus"]) == 3);
            Assert.True(vm.IsVisiblePDF);
            string ruta = WebUtility.UrlDecode(vm.Url.Substring(vm.Url.IndexOf("file=file:///") + "file=file:///".Length));
            Assert.Equal(Pdf, File.ReadAllBytes(ruta));
            Todos<Button>(pagina).Single(b => b.Command == vm.DescargarOpenCommand).Command.Execute(null);
            // Downloading from the viewer moves the status to 4.
            Esperar(() => Almacen.Numero(Fila("RECIBO", fila.Fecha)["Estatus"]) == 4);
            // Back hides only the viewer, and the Documentos page stays as the single modal page.
            vm.RegresarCommand.Execute(null);
            Assert.False(vm.IsVisiblePDF);
            Assert.Single(Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void DownloadingASeenDocumentSavesItAndMarksItDownloaded()
        {
            Entrar();
            // Seeded before Mostrar so the list loaded on opening includes it. Status 3 means it
            // is already seen.
            DateTime fecha = Enviado("RECIBO", 3);
            var pagina = Mostrar();
            var fila = ((DocumentosVM)pagina.BindingContext).Datos.Single(d => d.Clave == "RECIBO" && d.Fecha == fecha);

            TocarFila(pagina, fila, v => v.DownloadCommand);

            Esperar(() => Almacen.Numero(Fila("RECIBO", fecha)["Estatus"]) == 4);
            // Downloads are looked for under the folder named by BRIDELIO_DATA, in any subfolder,
            // by the row's Nombre and by content.
            string carpeta = Environment.GetEnvironmentVariable("BRIDELIO_DATA");
            Esperar(() => Directory.GetFiles(carpeta, fila.Nombre, SearchOption.AllDirectories).Any(f => File.ReadAllBytes(f).SequenceEqual(Pdf)));
            Assert.Contains("¿Desea descargar el documento?", Alertas());
        }

        [Fact]
        public void DeletingADocumentRemovesItAndItsFile()
        {
            Entrar();
            // A downloaded document (status 4). Deleting it must remove both the row and its
            // Imagenes entry.
            DateTime fecha = Enviado("CARTA", 4);
            var pagina = Mostrar();
            var vm = (DocumentosVM)pagina.BindingContext;
            var fila = vm.Datos.Single(d => d.Clave == "CARTA");

            TocarFila(pagina, fila, v => v.BorrarCommand);

            // The list drops the row first, then the store is checked.
            Esperar(() => vm.Datos.All(d => d.Clave != "CARTA"));
            Assert.Null(Fila("CARTA", fecha));
            Assert.DoesNotContain(portal.Servidor.Almacen.Filas("Imagenes"), i => (string)i["Url"] == fila.Url);
            Assert.Contains("¿Desea borrar el documento?", Alertas());
        }

        [Fact]
        public void AnOldRequestCannotBeDeleted()
        {
            var pagina = Abrir();
            // The preloaded request with key RECIBO, whose delete button is hidden.
            var fila = ((DocumentosVM)pagina.BindingContext).Datos.Single(d => d.Clave == "RECIBO" && d.Estatus == EstatusDocumento.Solicitado);
            Assert.False(fila.IsVisibleBorrar);

            ((DocumentosVM)pagina.BindingContext).BorrarCommand.Execute(fila);

            // Running the command directly, past the hidden button, still ends in the refusal
            // alert, and the row stays.
            Esperar(() => Alertas().Contains("No se puede borrar, tiempo excedido."));
            Assert.NotNull(Fila("RECIBO", fila.Fecha));
        }

        [Fact]
        public void ATypeAlreadyRequestedCannotBeRequestedAgain()
        {
            var pagina = Abrir();
            var vm = (DocumentosVM)pagina.BindingContext;
            vm.AgregarCommand.Execute(null);
            // Index 1 is Recibo de nomina, a type the employee already has a request for.
            Todos<Picker>(pagina).Single().SelectedIndex = 1;
            // Counted before sending, so the refusal can be checked as no new row.
            int antes = portal.Servidor.Almacen.Filas("Documentos").Count();

            vm.SeleccionarModCommand.Execute(null);

            Esperar(() => Alertas().Contains("Ya tiene una solicitud de ese tipo de documento, no se puede solicitar otro."));
            Assert.Equal(antes, portal.Servidor.Almacen.Filas("Documentos").Count());
        }

        [Fact]
        public void ADocumentWhoseFileIsMissingIsReportedAndStaysSent()
        {
            Entrar();
            // Status 1 (sent), with no file stored under its Url.
            DateTime fecha = Enviado("FALTA", 1, archivo: false);
            var pagina = Mostrar();
            var vm = (DocumentosVM)pagina.BindingContext;

            vm.OpenCommand.Execute(vm.Datos.Single(d => d.Clave == "FALTA"));

            Esperar(() => Alertas().Contains("No se encontro el documento, favor de informar a RH."));
            Assert.False(vm.IsVisiblePDF);
            // When the file cannot be found, the status stays at 1 instead of becoming seen.
            Assert.Equal(1, Almacen.Numero(Fila("FALTA", fecha)["Estatus"]));
        }

        [Fact]
        public void OpenedWithADocumentsKeyThePageShowsThatDocument()
        {
            Entrar();
            DateTime fecha = Enviado("AVISO", 1);

            // Opened with a key, as nothing in the project opens it (a notification would).
            Application.Current.MainPage.Navigation.PushModalAsync(new Documentos("AVISO", fecha.ToString("ddMMyyHHmmss")));
            var vm = (DocumentosVM)Application.Current.MainPage.Navigation.ModalStack.Single().BindingContext;

            // The viewer shows straight from the constructor, and the change to status 3 is
            // awaited afterwards.
            Assert.True(vm.IsVisiblePDF);
            Assert.Equal("AVISO", vm.SelectedDocumento.Clave);
            Esperar(() => Almacen.Numero(Fila("AVISO", fecha)["Estatus"]) == 3);
        }
    }
}
