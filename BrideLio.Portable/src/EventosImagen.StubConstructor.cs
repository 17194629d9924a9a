using System.Data.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using BrideLio.Portable.Properties;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Xamarin.CommunityToolkit.UI.Views;
using Newtonsoft.Json;
using System.ComponentModel.Design;
using Telerik.XamarinForms.ConversationalUI;
using Telerik.XamarinForms.DataGrid.Commands;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventosImagen : ContentPage
    {
        /// <summary>
        /// Code-behind for the page declared in EventosImagen.Stub.xaml; the carousel is marked public
        /// there, so other classes can set its items from outside this page.
        /// </summary>
        public EventosImagen()
        {
            // Must run before any access to imagenesCarousel, because that field stays null until
            // the XAML is loaded here.
            InitializeComponent();
        }
    }
}
