using System;
using System.Net;

namespace Quaretix.Installer.Utils
{
    /// <summary>
    /// Extends IDisposable, so whoever creates an instance must dispose it after use.
    /// </summary>
    internal interface IWebClient : IDisposable
    {
        string UploadString(string address, string data);

        string DownloadString(string address);

        void DownloadFile(string address, string fileName);

        WebHeaderCollection Headers { get; set; }
    }
}
