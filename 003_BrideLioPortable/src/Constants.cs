namespace BrideLio.Portable
{
    /// <summary>
    /// Shared settings and helpers of the app. So far only what the data layer calls.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The local database of the preferences; App opens it at start.
        /// </summary>
        public static DDatabase BaseDatos { get; set; }

        /// <summary>
        /// Stores App.DPreferencias: the first save inserts the row and gives it its ID, later
        /// saves update it.
        /// </summary>
        public static void GuardarPreferencias()
        {
            BaseDatos.SaveItemAsync(App.DPreferencias).Wait();
        }
    }
}
