// Stands in for Xamarin.Essentials FileSystem: $BRIDELIO_DATA (or the user's local data/BrideLio) and a cache folder in it.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("BRIDELIO_DATA");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrideLio");
                return Directory.CreateDirectory(root).FullName;
            }
        }

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }
}
