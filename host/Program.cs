// The start: does what the Android head's MainActivity does (platform, services, web service address), then
// runs the app and prints each page it shows; FormsHost prints every alert.
using System;
using System.Linq;
using BrideLio.Droid;
using BrideLio.Portable;
using Xamarin.Forms;

FormsHost.Forms.Init();
Xamarin.Essentials.Platform.Init(new Android.App.Activity(), null);

DependencyService.Register<ICloseApplication, CloseApplication>();
DependencyService.Register<IFileHelper, FileHelper>();
DependencyService.Register<IPushCancel, PushCancelService>();
DependencyService.Register<IRegister, RegisterService>();
DependencyService.Register<IRotacion, RotacionService>();

Conexion.BaseAddressOrg = Conexion.BaseAddress = Environment.GetEnvironmentVariable("BRIDELIO_SERVER") ?? "http://127.0.0.1:5080/";

var app = new App();
app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(app.MainPage); };
app.ModalPushed += (s, e) => Show(e.Modal);
Show(app.MainPage);
app.SendStart();

static void Show(Page page)
{
    Console.WriteLine($"== {page.GetType().Name} ({page.BindingContext?.GetType().Name})");
    Print(page, "  ");
}

// The texts and choices on the page, as a user reads them.
static void Print(Element element, string indent)
{
    string text = element switch
    {
        Label label when label.IsVisible && !string.IsNullOrWhiteSpace(label.Text) => label.Text,
        Button button when button.IsVisible && !string.IsNullOrWhiteSpace(button.Text) => $"[{button.Text}]",
        Picker picker when picker.IsVisible && picker.Items.Count > 0 => $"{picker.Title}: {string.Join(", ", picker.Items)}",
        _ => null
    };
    if (text != null) Console.WriteLine(indent + text);
    foreach (Element child in ((IElementController)element).LogicalChildren)
        Print(child, indent);
}
