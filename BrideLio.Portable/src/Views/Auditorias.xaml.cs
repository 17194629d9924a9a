using BrideLio.Portable.ViewModel;
using System;
using Xamarin.Forms;

namespace BrideLio.Portable.Views
{
    public partial class Auditorias : ContentPage
    {
        public Action CallBack { get; set; }
        public Auditorias(string id, string extra)
        {
            InitializeComponent();

            // The view model takes the named web view directly, so InitializeComponent must run
            // first or Calificaciones is still null here.
            AuditoriasVM vm = new AuditoriasVM(id, extra, Calificaciones);
            CallBack = vm.Regresar;
            BindingContext = vm;

        }

        /// <summary>
        /// Cuando aparece
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IRotacion>().Enable();
        }

        /// <summary>
        /// cuando desaparece
        /// </summary>
        protected override void OnDisappearing()
        {
            // Forces a full collection each time the page leaves the screen.
            GC.Collect(2, GCCollectionMode.Forced);
            base.OnDisappearing();
            DependencyService.Get<IRotacion>().Disable();
        }

        /// <summary>
        /// Cuando se presiona el boton para arras
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the platform from popping the page; navigation happens only
            // through the return action, and nothing at all if it is unset.
            CallBack?.Invoke();//Funcion que se cargo al inicio
            return true;
        }

    }
}
