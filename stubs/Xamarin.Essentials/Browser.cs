// Stands in for Xamarin.Essentials Browser: records each address it is asked to open.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static List<string> Opened { get; } = new List<string>();

        public static Task<bool> OpenAsync(string uri)
        {
            lock (Opened)
                Opened.Add(uri);
            return Task.FromResult(true);
        }
    }
}
