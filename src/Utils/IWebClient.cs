using System;
using System.ComponentModel;
using System.Net;

namespace Quaretix.Installer.Utils
{
    /// <summary>
    /// Contract for the web client used for downloads. It follows the WebClient members of the same
    /// names, so tests can pass in a fake client. It is disposable, so whoever creates it must
    /// dispose it.
    /// </summary>
    interface IWebClient : IDisposable
    {
        string UploadString(string address, string data);
        string DownloadString(string address);
        void DownloadFile(string address, string fileName);

        WebHeaderCollection Headers { get; set; }

        /// <summary>
        /// Raised only by DownloadFileAsync; the blocking calls above report no progress.
        /// </summary>
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
        /// <summary>
        /// Signals that DownloadFileAsync has finished, either successfully or with an error.
        /// </summary>
        event AsyncCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        /// Downloads the specified file and used the fileName to name it.
        /// </summary>
        void DownloadFileAsync(Uri address, string fileName);
    }
}
