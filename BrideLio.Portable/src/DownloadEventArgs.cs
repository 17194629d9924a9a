/*
 * Event payload saying whether a download's file was saved; the constructor always sets FileSaved.
 */
using System;

namespace BrideLio.Portable
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved { get; set; } = false;
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
