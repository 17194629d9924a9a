// Stand-in for Plugin.Media (not served here): the "camera" is a picture file a caller names; without one there is no camera.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
    }

    public enum CameraDevice
    {
        Rear,
        Front,
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool? AllowCropping { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public class MediaImplementation
    {
        /// <summary>The picture the camera takes next; null means this device has no camera.</summary>
        public string PhotoPath { get; set; }

        /// <summary>The options of the last photo taken.</summary>
        public StoreCameraMediaOptions LastOptions { get; private set; }

        public bool IsCameraAvailable => PhotoPath != null;

        public bool IsTakePhotoSupported => PhotoPath != null;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            LastOptions = options;
            return Task.FromResult(PhotoPath == null ? null : new MediaFile(PhotoPath));
        }
    }

    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
