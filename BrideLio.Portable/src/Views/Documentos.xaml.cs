/*
 * Builds a view model from the id and extra values, binds the page to it, and routes the hardware
 * back button to that view model's Regresar method.
 */
using System;
using Xamarin.Forms;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Common;
using BrideLio.Portable.ViewModel;

namespace BrideLio.Portable.Views
{
    public partial class Documentos : ContentPage
    {
        public Action CallBack { get; set; }

        public Documentos(string id, string extra)
        {
            InitializeComponent();
            DocumentosVM DocumentosVM = new DocumentosVM(id, extra);
            CallBack = new Action(DocumentosVM.Regresar);
            this.BindingContext = DocumentosVM;
        }

        protected override bool OnBackButtonPressed()
        {
            CallBack?.Invoke();
            // Returning true marks the back press as handled, so Xamarin.Forms skips its default
            // back navigation and only the callback runs.
            return true;
        }

    }
}
