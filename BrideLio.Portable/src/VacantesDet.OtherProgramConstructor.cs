/*
 * Builds the VacantesDet page around a caller-supplied PostulateViewModel, which serves as both
 * its binding source and a stored field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrideLio.ViewModels;
using BrideLio.Services;
using BrideLio.Data;
using BrideLio.Models;
using Xamarin.Forms.Internals;
using BrideLio.Helper;

namespace BrideLio.Portable
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    [Preserve(AllMembers = true)]
    public partial class VacantesDet : ContentPage
    {
        /// <summary>
        /// Same instance as BindingContext, assigned only at the end of this constructor.
        /// </summary>
        private PostulateViewModel _postulateViewModel;

        public VacantesDet(PostulateViewModel postulateViewModel)
        {
            InitializeComponent();
            // Runs before the view model is stored, so during this call _postulateViewModel is
            // still null.
            RefrshDrafts();
            BindingContext = _postulateViewModel = postulateViewModel;
        }
    }
}
