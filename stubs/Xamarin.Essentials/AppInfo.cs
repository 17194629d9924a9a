// Stands in for Xamarin.Essentials AppInfo: name and version of the running program.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static AssemblyName Entry => Assembly.GetEntryAssembly()?.GetName();

        static Version Version => Entry?.Version ?? new Version(1, 0, 0, 0);

        public static string Name => Entry?.Name ?? "BrideLio";

        public static string VersionString => Version.ToString(3);

        public static string BuildString => Version.Revision.ToString();
    }
}
