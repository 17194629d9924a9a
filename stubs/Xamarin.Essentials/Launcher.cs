// Stands in for Xamarin.Essentials Launcher: records each address or file it is asked to open.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static List<string> Opened { get; } = new List<string>();

        /// <summary>
        /// This always gives true, unlike Xamarin.Essentials, which asks the platform whether any
        /// app handles the URI.
        /// </summary>
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public static Task<bool> OpenAsync(Uri uri) => Record(uri.ToString());

        public static Task<bool> OpenAsync(OpenFileRequest request) => Record(request.File.FullPath);

        static Task<bool> Record(string target)
        {
            lock (Opened)
                Opened.Add(target);
            return Task.FromResult(true);
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}
