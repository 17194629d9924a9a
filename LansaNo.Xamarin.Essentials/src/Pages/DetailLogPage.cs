/*
 * Displays a single log record on a page bound to that record, with a title-bar back button that
 * pops the page off the navigation stack.
 */
using Xamarin.Forms;

using LansaNo.Xamarin.Essentials.Logging;
using LansaNo.Xamarin.Essentials.Controls;
using Xamarin.Forms.Xaml;

namespace LansaNo.Xamarin.Essentials.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailLogPage : ContentPage
    {
        public DetailLogPage(AWLogRecord LogEntry)
        {
			InitializeComponent();
            // Bindings in the page's markup resolve against this record.
            BindingContext = LogEntry;
            AWTitleView.BackButtonCommand = new Command(LogBack);
        }

        public void LogBack()
        {
            Navigation.PopAsync();
        }
	}
}
