/*
 * Loads a date range of readings into a private list, colours each reading and counts the totals
 * once per load. The shown collection is then derived from that list by the two pickers without
 * asking the service again. Changing either date reloads from the service; changing a picker only
 * filters again; pull to refresh reloads the same range. Font sizes and row height scale with the
 * screen area once, in the constructor.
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
    /// View model for the temperature screen: the time clock's readings between two dates (asked
    /// of the service as filtro "yyyyMMdd|yyyyMMdd"), shown by temperature (Todas/Normal/Alta) and
    /// mask (Ambos/Con/Sin, Mascarilla "Si"/"No"), with the period's totals.
    /// </summary>
    public class TemperaturasVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// From this temperature (°C) up a reading is Alta.
        /// </summary>
        public const double TemperaturaAlta = 37.5;

        /// <summary>
        /// Each read builds a new ImageSource; its stream is created from the stored preference
        /// bytes when the image loads.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        public Command RegresarCommand { get; set; }
        public Command RefreshCommand { get; set; }

        /// <summary>
        /// lecturas starts empty, so Filtrar has a list to work on even before the first load.
        /// </summary>
        private List<MonitoreoTemperatura> lecturas = new List<MonitoreoTemperatura>();
        private string titulo = "Temperaturas";
        /// <summary>
        /// Both picker indexes start at 0, which means Todas and Ambos.
        /// </summary>
        private int selectedTipo;
        private int selectedMascarilla;
        private DateTime deFecha;
        private DateTime aFecha;
        private bool mMascarilla;
        private GridLength hMascarilla = GridLength.Star;
        private double fuenteLetra;
        private double fuenteLetra2;
        private double height;
        private bool isRefreshing;
        private ObservableCollection<MonitoreoTemperatura> temperaturas;
        private int tNormal;
        private int sMascarilla;
        private int tAlta;
        private int total;

        public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged("Titulo"); } }
        /// <summary>
        /// The equality check means that choosing the same index again neither notifies nor filters
        /// again.
        /// </summary>
        public int SelectedTipo { get => selectedTipo; set { if (selectedTipo == value) return; selectedTipo = value; OnPropertyChanged("SelectedTipo"); Filtrar(); } }
        public int SelectedMascarilla { get => selectedMascarilla; set { if (selectedMascarilla == value) return; selectedMascarilla = value; OnPropertyChanged("SelectedMascarilla"); Filtrar(); } }
        /// <summary>
        /// Each date setter reloads from the service. The constructor writes the fields directly so
        /// that both dates take their value before a single load.
        /// </summary>
        public DateTime DeFecha { get => deFecha; set { if (deFecha == value) return; deFecha = value; OnPropertyChanged("DeFecha"); Actualizar(); } }
        public DateTime AFecha { get => aFecha; set { if (aFecha == value) return; aFecha = value; OnPropertyChanged("AFecha"); Actualizar(); } }
        public bool MMascarilla { get => mMascarilla; set { mMascarilla = value; OnPropertyChanged("MMascarilla"); } }
        public GridLength HMascarilla { get => hMascarilla; set { hMascarilla = value; OnPropertyChanged("HMascarilla"); } }
        public double FuenteLetra { get => fuenteLetra; set { fuenteLetra = value; OnPropertyChanged("FuenteLetra"); } }
        public double FuenteLetra2 { get => fuenteLetra2; set { fuenteLetra2 = value; OnPropertyChanged("FuenteLetra2"); } }
        public double Height { get => height; set { height = value; OnPropertyChanged("Height"); } }
        public bool IsRefreshing { get => isRefreshing; set { isRefreshing = value; OnPropertyChanged("IsRefreshing"); } }
        public ObservableCollection<MonitoreoTemperatura> Temperaturas { get => temperaturas; set { temperaturas = value; OnPropertyChanged("Temperaturas"); } }
        public int TNormal { get => tNormal; set { tNormal = value; OnPropertyChanged("TNormal"); } }
        public int SMascarilla { get => sMascarilla; set { sMascarilla = value; OnPropertyChanged("SMascarilla"); } }
        public int TAlta { get => tAlta; set { tAlta = value; OnPropertyChanged("TAlta"); } }
        public int Total { get => total; set { total = value; OnPropertyChanged("Total"); } }

        public TemperaturasVM(Temperaturas page)
        {
            try
            {
                // UOpcion records this screen in the saved preferences before any later step can
                // fail.
                App.DPreferencias.UOpcion = "TemperaturasVM";
                Constants.GuardarPreferencias();
                RegresarCommand = new Command(Regresar);
                RefreshCommand = new Command(Refrescar);
                var parametros = new ParametrosRepository();
                var pMenu = parametros.GetParametro(App.DPreferencias.Planta, "Menu", "Temperatura");
                if (pMenu != null && pMenu.Codigo != null)
                    Titulo = pMenu.Descripcion;
                // Screen area over 288000, clamped to 0.75–1.6. For example, 480×600 gives 1.0, so
                // fonts are 14 and 16 and the row height is 110. A screen of 720×1280 gives 3.2,
                // which is clamped to 1.6 and yields 22.4, 25.6 and 176.
                var zoom = (App.ScreenHeight * App.ScreenWidth) / 288000;
                if (zoom < 0.75) zoom = 0.75;
                if (zoom > 1.6) zoom = 1.6;
                FuenteLetra = zoom * 14;
                FuenteLetra2 = zoom * 16;
                Height = zoom * 110;
                // Today's readings first; changing either date asks again.
                deFecha = aFecha = App.Now.Date;
                Actualizar();
            }
            catch (Exception error)
            {
                // On failure the error goes to Constants.GetError, and the view model keeps
                // whatever was set before the exception.
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// A reading of exactly 37.5 counts as Alta; 37.4 counts as Normal.
        /// </summary>
        private static EstatusTemperatura Estatus(MonitoreoTemperatura lectura) => lectura.Temperatura >= TemperaturaAlta ? EstatusTemperatura.Alta : EstatusTemperatura.Normal;
        /// <summary>
        /// The value is trimmed and case is ignored, so " si " and "SI" both count as with mask.
        /// </summary>
        private static bool ConMascarilla(MonitoreoTemperatura lectura) => string.Equals(lectura.Mascarilla?.Trim(), "Si", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Any other non-blank value, such as "No", counts as without mask. A null or blank value
        /// counts as neither, so such readings appear only under Ambos.
        /// </summary>
        private static bool SinMascarilla(MonitoreoTemperatura lectura) => !string.IsNullOrWhiteSpace(lectura.Mascarilla) && !ConMascarilla(lectura);

        /// <summary>
        /// Reads the period again; the totals count every reading of the period, whatever the
        /// filters. The mask filter and totals show only when some reading tells the mask.
        /// </summary>
        private void Actualizar()
        {
            try
            {
                var repository = new RelojRepositor();
                // A null result becomes an empty list, so the counts and the filter still run and
                // show zeros.
                lecturas = repository.Obtener($"{DeFecha:yyyyMMdd}|{AFecha:yyyyMMdd}") ?? new List<MonitoreoTemperatura>();
                foreach (var lectura in lecturas)
                    lectura.ColorFondo = Estatus(lectura) == EstatusTemperatura.Alta ? Color.FromRgb(228, 99, 62) : Color.FromRgb(81, 199, 225);
                // MMascarilla becomes true as soon as any reading has a non-blank mask value;
                // otherwise the mask row collapses to zero height.
                MMascarilla = lecturas.Any(i => !string.IsNullOrWhiteSpace(i.Mascarilla));
                HMascarilla = MMascarilla ? GridLength.Star : new GridLength(0);
                // Every reading is either Normal or Alta, so TNormal + TAlta equals Total. For
                // example, 10 readings with 2 at or above 37.5, 3 marked "No" and 4 blank give
                // TNormal 8, TAlta 2, SMascarilla 3 and Total 10.
                TNormal = lecturas.Count(i => Estatus(i) == EstatusTemperatura.Normal);
                TAlta = lecturas.Count(i => Estatus(i) == EstatusTemperatura.Alta);
                SMascarilla = lecturas.Count(SinMascarilla);
                Total = lecturas.Count;
                // Filtrar runs last so the shown list uses the new readings with the current
                // picker choices.
                Filtrar();
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }

        /// <summary>
        /// SelectedTipo: 0 Todas, 1 Normal, 2 Alta; SelectedMascarilla: 0 Ambos, 1 Con, 2 Sin.
        /// Newest reading first.
        /// </summary>
        private void Filtrar()
        {
            // Filters chain lazily and run once when the collection is built, so Alta plus Sin
            // keeps only readings that match both. An index outside 0–2, such as -1, matches no
            // branch and acts like Todas or Ambos.
            IEnumerable<MonitoreoTemperatura> lista = lecturas;
            if (SelectedTipo == 1)
                lista = lista.Where(i => Estatus(i) == EstatusTemperatura.Normal);
            if (SelectedTipo == 2)
                lista = lista.Where(i => Estatus(i) == EstatusTemperatura.Alta);
            if (SelectedMascarilla == 1)
                lista = lista.Where(ConMascarilla);
            if (SelectedMascarilla == 2)
                lista = lista.Where(SinMascarilla);
            // A new ObservableCollection replaces the old one, so the view rebinds to the whole
            // list instead of receiving item changes.
            Temperaturas = new ObservableCollection<MonitoreoTemperatura>(lista.OrderByDescending(i => i.Fecha));
        }

        private void Refrescar()
        {
            // Actualizar runs synchronously and catches its own exceptions, so a failed load still
            // goes on to clear IsRefreshing and stop the indicator.
            IsRefreshing = true;
            Actualizar();
            IsRefreshing = false;
        }

        private void Regresar()
        {
            try
            {
                // PopModalAsync is not awaited, so the catch sees only exceptions thrown before
                // the task is returned.
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception error)
            {
                Constants.GetError(error);
            }
        }
    }
}
