// The start: runs the app as the Android head does and prints each page it shows; FormsHost prints every alert.
using System;
using BrideLio.Host;
using Xamarin.Forms;

var app = Arranque.Iniciar();
app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(app.MainPage); };
app.ModalPushed += (s, e) => Show(e.Modal);
Show(app.MainPage);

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
