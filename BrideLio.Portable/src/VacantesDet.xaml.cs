/*
 * Binds the page to a VacantesDetVM and runs that model's callback when the back button is
 * pressed, before default back handling.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    public partial class VacantesDet : ContentPage
    {
        public Action CallBack { get; set; }

        public VacantesDet(VacantesDetVM vacantesDetVM)
        {
            InitializeComponent();            

            BindingContext = vacantesDetVM;
            // Captured once here, so later reassigning the view model's CallBack won't change what
            // the page runs.
            CallBack = vacantesDetVM.CallBack;
        }

        protected override bool OnBackButtonPressed()
        {
            // If no callback is set, this is skipped and back navigation proceeds as usual.
            CallBack?.Invoke();

            return base.OnBackButtonPressed();
        }
    }
}
