/*
 * Receives the tab's vacancies and the Id of the tapped one, copies them into Items and sets Index
 * to that vacancy so the swiping view opens on it. Apply requests go to the shared
 * VacantesVM.Aplicar with the vacancy matched by Id, and leaving runs CallBack before the modal
 * page closes. Sizes scale with the screen area, and a plant parameter can set the footer height.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// View model for the vacancy detail page, where the user swipes between the vacancies of the
    /// list's tab and applies to the one shown.
    /// </summary>
    public class VacantesDetVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Each read builds a new ImageSource from the stored back-button bytes.
        /// </summary>
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        private string titulo;
        private ObservableCollection<Vacante> items;
        private int index;
        private double sizeTitle;
        private double sizeSubtitle;
        private double hBoton;
        private double fSize38;
        /// <summary>
        /// The footer takes 0.25 star whenever the plant has no usable FHeight parameter.
        /// </summary>
        private GridLength hFooter = new GridLength(0.25, GridUnitType.Star);
        /// <summary>
        /// The avatar falls back to "Avatar.png" when no avatar name is stored; it is read once,
        /// when the view model is created.
        /// </summary>
        private string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;

        public Command RegresarCommand { get; set; }
        /// <summary>
        /// This command is built in the initializer, so it exists even if the constructor body
        /// fails.
        /// </summary>
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command AplicarCommand { get; set; }

        /// <summary>
        /// Run when the page is left (the list reloads its vacancies).
        /// </summary>
        public Action CallBack { get; set; }

        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged("Titulo"); } }
        public ObservableCollection<Vacante> Items { get => items; set { items = value; OnPropertyChanged("Items"); } }
        public int Index { get => index; set { index = value; OnPropertyChanged("Index"); } }
        public double SizeTitle { get => sizeTitle; set { sizeTitle = value; OnPropertyChanged("SizeTitle"); } }
        public double SizeSubtitle { get => sizeSubtitle; set { sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); } }
        public double HBoton { get => hBoton; set { hBoton = value; OnPropertyChanged("HBoton"); } }
        public double FSize38 { get => fSize38; set { fSize38 = value; OnPropertyChanged("FSize38"); } }
        public GridLength HFooter { get => hFooter; set { hFooter = value; OnPropertyChanged("HFooter"); } }
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged("Avatar"); } }

        public VacantesDetVM(IEnumerable<Vacante> list, int id)
        {
            try
            {
                App.DPreferencias.UOpcion = "VacantesDetVM";
                Constants.GuardarPreferencias();
                RegresarCommand = new Command(Regresar);
                // The card passes the vacancy's Id.
                AplicarCommand = new Command(async vacId => await VacantesVM.Aplicar(Items?.FirstOrDefault(i => Equals(i.Id, vacId))));
                // The given sequence is enumerated once here into a new collection, so later
                // changes to the caller's list do not show.
                Items = new ObservableCollection<Vacante>(list);
                // If no vacancy has that id, Index keeps its default 0 and the view opens on the
                // first vacancy.
                Vacante item = Items.FirstOrDefault(i => i.Id == id);
                if (item != null)
                    Index = Items.IndexOf(item);

                // Same scale as the temperature screen, clamped to 0.75–1.6. At 1.0 the title is
                // 20, the subtitle 15, the button 45 and the large font 38. At 0.75 these become
                // 15, 11.25, 33.75 and 28.5.
                double ratio = App.ScreenHeight * App.ScreenWidth / 288000;
                if (ratio < 0.75) ratio = 0.75;
                if (ratio > 1.6) ratio = 1.6;
                SizeTitle = ratio * 20;
                SizeSubtitle = ratio * 15;
                HBoton = ratio * 45;
                FSize38 = ratio * 38;

                ParametrosRepository repository = new ParametrosRepository();
                // The footer takes CONFIG/FHeight's Parametro3 as stars only when Codigo is not
                // blank and the value is not negative. For example, 0.4 gives 0.4 star, and 0
                // gives the footer no share of the height.
                Parametro parHeight = repository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                if (parHeight != null && !string.IsNullOrWhiteSpace(parHeight.Codigo) && parHeight.Parametro3 >= 0)
                    HFooter = new GridLength(parHeight.Parametro3, GridUnitType.Star);
            }
            catch (Exception error)
            {
                // Errors go to Constants.GetError, and the page still shows what was set before
                // the failure.
                Constants.GetError(error);
            }
        }

        private void Regresar()
        {
            try
            {
                // CallBack runs before the pop. If it throws, the catch skips the pop and the page
                // stays open.
                CallBack?.Invoke();
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
    }
}
