namespace BrideLio.Portable
{
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using Telerik.XamarinForms.Primitives;
    using Telerik.XamarinForms.DataGrid;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    
    
    ///<summary>
    ///EventosDetail
    ///</summary>
    public partial class EventosDetail : Xamarin.Forms.ContentPage
    {
        private Xamarin.Forms.ContentPage EventosDetailPage;
        public Xamarin.Forms.ListView Lista;

        private void __InitComponentRuntime()
        {
            // The layout must load before the lookups below, because the names only exist in the
            // page's name scope once the XAML has been applied.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(((Xamarin.Forms.ContentPage)(this)), typeof(EventosDetail));
            EventosDetailPage = global::Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.ContentPage>(((Xamarin.Forms.Element)(this)), "EventosDetailPage");
            // Gives null if the layout has no element named "Lista"; an element of another type
            // makes the cast throw.
            Lista = global::Xamarin.Forms.NameScopeExtensions.FindByName<Xamarin.Forms.ListView>(((Xamarin.Forms.Element)(this)), "Lista");
        }
    }
}
