// An example host of the LansaNo library: a few log records, LogPage in a NavigationPage, the detail of a
// tapped row, then AboutPage opened modally and closed. Prints each page as host/Program.cs does.
using System;
using LansaNo.Xamarin.Essentials.Controls;
using LansaNo.Xamarin.Essentials.Logging;
using LansaNo.Xamarin.Essentials.Pages;
using Xamarin.Forms;

FormsHost.Forms.Init();
AWLogger.Write(new AWLogRecord { LogTime = DateTime.Now, LogLevel = AWLogLevel.INFO, Message = "Example started" });
AWLogger.Write(new AWLogRecord { LogTime = DateTime.Now, LogLevel = AWLogLevel.INFO, Message = "Settings loaded" });
AWLogger.Error(new InvalidOperationException("No connection to the server"));

var app = new Application { MainPage = new NavigationPage(new LogPage()) };
var nav = (NavigationPage)app.MainPage;
nav.Pushed += (s, e) => Show(e.Page);
app.ModalPushed += (s, e) => Show(e.Modal);
app.ModalPopped += (s, e) => Console.WriteLine($"== {e.Modal.GetType().Name} closed");
Show(nav.CurrentPage);

// A tap on the last row (the error) opens its detail.
var list = nav.CurrentPage.FindByName<ListView>("MainListeView");
list.NotifyRowTapped(list.TemplatedItems.Count - 1, list.TemplatedItems[list.TemplatedItems.Count - 1]);

var about = new AboutPage { AppName = "LansaNo example" };
await app.MainPage.Navigation.PushModalAsync(about);
about.CloseCommand.Execute(null);

static void Show(Page page)
{
    Console.WriteLine($"== {page.GetType().Name} ({page.BindingContext?.GetType().Name})");
    Print(page, "  ");
}

// The texts, icons and choices on the page, as a user reads them; a list shows its templated rows and its footer.
static void Print(Element element, string indent)
{
    string text = element switch
    {
        AWIcon icon when icon.IsVisible => $"({icon.Icon})",
        Label label when label.IsVisible && !string.IsNullOrWhiteSpace(label.Text) => label.Text,
        Editor editor when editor.IsVisible && !string.IsNullOrWhiteSpace(editor.Text) => editor.Text,
        Button button when button.IsVisible && !string.IsNullOrWhiteSpace(button.Text) => $"[{button.Text}]",
        Picker picker when picker.IsVisible && picker.Items.Count > 0 => $"{picker.Title}: {string.Join(", ", picker.Items)}",
        DatePicker date when date.IsVisible => $"{date.Date:yyyy-MM-dd} ({date.MinimumDate:yyyy-MM-dd} to {date.MaximumDate:yyyy-MM-dd})",
        _ => null
    };
    if (text != null) Console.WriteLine(indent + text);
    foreach (Element child in ((IElementController)element).LogicalChildren)
        Print(child, indent);
    if (element is ListView list)
    {
        foreach (Cell row in list.TemplatedItems)
            Print(row, indent + "  ");
        if (list.FooterElement != null) Print(list.FooterElement, indent);
    }
}
