/*
 * Contract for file work: saving a stream under a name asynchronously, reading image bytes,
 * resolving a local path, reporting a version, and a void DownloadFile paired with an
 * OnFileDownloaded event carrying DownloadEventArgs.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace BrideLio.Portable
{
    public interface IFileHelper
    {
        Task<string> SaveFileToDisk(Stream stream, string fileName);

        byte[] GetImageFromFile(string fileName);

        string GetLocalFilePath(string fileName);

        string GetVersion();

        void DownloadFile(string url, string folder, string fileName, string tipo);
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
