/*
 * Helpers the job tests share: starting the app as the program does, logging in through the login
 * page's own controls, finding elements by walking the logical tree, tapping by text, reading the
 * dialogs the host recorded, and polling until a condition holds. Arrancar comes first in each
 * test. It gives the app a fresh data folder and clears the recorded dialogs, so Alertas later
 * returns only what this run showed. Dialogs are read and cleared under the same lock on
 * Forms.Dialogs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BrideLio.Host;
using BrideLio.Portable;
using FormsHost;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace BrideLio.Tests.Jobs
{
    // The app as a user meets it: started as the program starts it, against HrPortal, in a data folder of
    // its own; what a user types into the page and taps.
    public static class Pantalla
    {
        public static App Arrancar(string servidor)
        {
            // Each start gets a folder under the temp path named by a new GUID, so files from
            // earlier starts are never seen.
            Environment.SetEnvironmentVariable("BRIDELIO_DATA", Path.Combine(Path.GetTempPath(), "bridelio-app-" + Guid.NewGuid().ToString("N")));
            // The list is locked because the app may add dialogs from other threads; Alertas takes
            // the same lock.
            lock (Forms.Dialogs)
                Forms.Dialogs.Clear();
            return Arranque.Iniciar(servidor);
        }

        public static void Entrar(Page login, string planta, string usuario, string password)
        {
            Picker plantas = Todos<Picker>(login).Single();
            // Single throws if the plant name is missing or appears twice.
            plantas.SelectedItem = plantas.ItemsSource.Cast<Planta>().Single(p => p.Nombre == planta);
            RadEntry[] entradas = Todos<RadEntry>(login).ToArray();
            // Entries are taken in tree order: the first is the user name and the second the
            // password.
            entradas[0].Text = usuario;
            entradas[1].Text = password;
            Tocar(login, "Iniciar sesion");
        }

        public static IEnumerable<T> Todos<T>(Element elemento)
        {
            // Depth first in pre-order: each child is yielded before its own descendants, and the
            // starting element is never tested. For page > grid > button, asking for Button yields
            // the button only.
            foreach (Element hijo in ((IElementController)elemento).LogicalChildren)
            {
                if (hijo is T encontrado)
                    yield return encontrado;
                foreach (T nieto in Todos<T>(hijo))
                    yield return nieto;
            }
        }

        // A button, or a label that has a tap gesture, by its text.
        public static void Tocar(Page pagina, string texto)
        {
            // Buttons are tried first. Without a match, the first label with that text is used
            // with its first tap recognizer; First throws when neither exists.
            Button boton = Todos<Button>(pagina).FirstOrDefault(b => b.Text == texto);
            if (boton != null)
            {
                boton.Command.Execute(boton.CommandParameter);
                return;
            }
            TapGestureRecognizer toque = Todos<Label>(pagina).First(l => l.Text == texto).GestureRecognizers.OfType<TapGestureRecognizer>().First();
            toque.Command.Execute(toque.CommandParameter);
        }

        public static string[] Alertas()
        {
            lock (Forms.Dialogs)
                return Forms.Dialogs.Select(d => d.Message).ToArray();
        }

        public static void Esperar(Func<bool> hecho)
        {
            // The condition is checked before any sleep, so one that already holds returns at
            // once. Otherwise it is rechecked every 20 ms for up to 20 seconds.
            var reloj = Stopwatch.StartNew();
            while (!hecho())
            {
                if (reloj.Elapsed > TimeSpan.FromSeconds(20))
                    throw new TimeoutException("The page did not get there.");
                Thread.Sleep(20);
            }
        }
    }
}
