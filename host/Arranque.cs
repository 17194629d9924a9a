// What the Android head's MainActivity does before it loads the app: the platform, the Android services and
// the web service's address.
using System;
using BrideLio.Droid;
using BrideLio.Portable;
using Xamarin.Forms;

namespace BrideLio.Host
{
    public static class Arranque
    {
        /// <summary>
        /// Starts the app against the web service at servidor (BRIDELIO_SERVER, else this machine's port 5080).
        /// </summary>
        public static App Iniciar(string servidor = null)
        {
            FormsHost.Forms.Init();
            Xamarin.Essentials.Platform.Init(new Android.App.Activity(), null);

            DependencyService.Register<ICloseApplication, CloseApplication>();
            DependencyService.Register<IFileHelper, FileHelper>();
            DependencyService.Register<IPushCancel, PushCancelService>();
            DependencyService.Register<IRegister, RegisterService>();
            DependencyService.Register<IRotacion, RotacionService>();

            Conexion.BaseAddressOrg = Conexion.BaseAddress = servidor ?? Environment.GetEnvironmentVariable("BRIDELIO_SERVER") ?? "http://127.0.0.1:5080/";

            var app = new App();
            app.SendStart();
            return app;
        }
    }
}
