// Stand-in for Android.Content, Android.Net, Android.OS and Android.Runtime (Mono.Android): what 002 calls.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>
        {
            { NotificationService, new Android.App.NotificationManager() },
        };

        /// <summary>The folder given by $BRIDELIO_DATA, or BrideLio under the user's local data.</summary>
        public static string DataRoot =>
            System.Environment.GetEnvironmentVariable("BRIDELIO_DATA") is string dir && dir.Length > 0
                ? dir
                : System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "BrideLio");

        /// <summary>The app's external files folder (or its sub-folder of the given type), created if missing.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            var path = System.IO.Path.Combine(DataRoot, "external", type ?? "");
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            // Any name other than "notification" gives null in this stub, whereas Android returns
            // a manager for each system service it knows, such as "connectivity".
            return services.TryGetValue(name, out var service) ? service : null;
        }
    }

    [System.Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewDocument = 0x80000,
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public string Action { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4,
        FullSensor = 10,
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        internal Uri(string text)
        {
            this.text = text;
        }

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        S = 31,
        Tiramisu = 33,
    }

    /// <summary>This host's identity in the shape of the device's build fields.</summary>
    public static class Build
    {
        /// <summary>
        /// A fixed text in this stub, unlike Android, which reports the device maker's brand.
        /// </summary>
        public static string Brand => "dotnet";
        public static string Display => RuntimeInformation.OSDescription;
        public static string Device => System.Environment.MachineName;

        public static class VERSION
        {
            /// <summary>
            /// Always API level 33 in this stub, while Android reports the running device's level,
            /// so every SDK check here takes the Tiramisu branch.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }

    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids here are the constants compiled into Resource; there is no table to update them from.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

// 002 imports these two namespaces (PushCancelService.cs) without using any of their members.
namespace Android.Util
{
    static class NamespaceMarker
    {
    }
}

namespace Android.Graphics
{
    static class NamespaceMarker
    {
    }
}
