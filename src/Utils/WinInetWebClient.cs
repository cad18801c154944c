/*
 * Implements IWebClient over WinInet calls. The constructor opens one session handle that uses the
 * system proxy configuration, and Dispose closes it. Each request goes through DoRequest.
 * DoRequest opens a connection and a request handle, sends the Headers collection and an optional
 * UTF-16 body, and copies the response in 8 KiB chunks into whatever stream the caller passes. The
 * string methods read that stream back, DownloadFile writes it to disk, and DownloadFileAsync runs
 * DownloadFile on a background thread. Headers persists between calls, so a Content-Type set by a
 * string method is also sent by later downloads.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
  internal class WinInetWebClient : IWebClient
  {
    /// <summary>
    /// This is 8192 bytes, both the unmanaged read buffer and the largest chunk copied per
    /// InternetReadFile call.
    /// </summary>
    private const uint BUFFER_SIZE = 1024 * 8;

    /// <summary>
    /// This session handle is owned by this instance and used by every request; Dispose releases
    /// it.
    /// </summary>
    private readonly IntPtr _hInternet;

    // https://msdn.microsoft.com/en-us/library/windows/desktop/aa385096(v=vs.85).aspx
    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr InternetOpen(string userAgent, [MarshalAs(UnmanagedType.U4)] AccessType accessType, string proxy, string proxyBypass, [MarshalAs(UnmanagedType.U4)] Flags flags);

    // https://msdn.microsoft.com/en-us/library/windows/desktop/aa384350(v=vs.85).aspx
    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool InternetCloseHandle(IntPtr hInternet);

    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr InternetConnect(IntPtr hInternet, string serverName, ushort serverPort, string userName, string password, Service service, Flags flags, IntPtr context);

    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr HttpOpenRequest(IntPtr hConnect, string verb, string objectName, string version, string referrer, ref string acceptTypes, Flags flags, IntPtr context);

    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool HttpSendRequest(IntPtr hRequest, string headers, uint headersLength, IntPtr data, uint dataLenght);

    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool InternetReadFile(IntPtr hFile, IntPtr buffer, uint bufferSize, ref uint bytesRead);

    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool InternetSetOption(IntPtr hInternet, Options option, IntPtr buffer, uint bufferLength);

    public WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();

    public WinInetWebClient()
    {
      // The user agent is empty. PRECONFIG makes WinInet take its proxy settings from the system
      // configuration.
      _hInternet = InternetOpen("", AccessType.INTERNET_OPEN_TYPE_PRECONFIG, null, null, 0);
      if (_hInternet == IntPtr.Zero) throw new Win32Exception();
    }

    public void Dispose()
    {
      // Closing a null handle is skipped, but a failed close throws from Dispose.
      if (_hInternet != IntPtr.Zero && !InternetCloseHandle(_hInternet)) throw new Win32Exception();
    }

    [CanBeNull]
    public string UploadString([NotNull] string address, string data)
    {
      // The same MemoryStream receives the response and is then read back through the reader.
      using (MemoryStream dataStream = new MemoryStream())
      using (StreamReader outputStream = new StreamReader(dataStream))
      {
        Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-16";
        DoRequest(address, "POST", dataStream, data);
        // DoRequest leaves the position at the end of the response, so without this seek ReadToEnd
        // would return "".
        dataStream.Seek(0, SeekOrigin.Begin);

        return outputStream.ReadToEnd();
      }
    }

    [CanBeNull]
    public string DownloadString([NotNull] string address)
    {
      using (MemoryStream outputStream = new MemoryStream())
      {
        Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-16";
        DoRequest(address, "GET", outputStream);

        // The response body is decoded as UTF-8, which ASCII is a part of.
        return Encoding.UTF8.GetString(outputStream.ToArray());
      }
    }

    public void DownloadFile([NotNull] string address, [NotNull] string fileName)
    {
      // The explicit check fails before the file is created or any request is sent.
      if (fileName == null) throw new ArgumentNullException(nameof(fileName));
      // FileMode.Create truncates an existing file, so a request that fails partway leaves a
      // partial file behind.
      using (FileStream outputStream = new FileStream(fileName, FileMode.Create))
      {
        DoRequest(address, "GET", outputStream);
      }
    }

    public event DownloadProgressChangedEventHandler DownloadProgressChanged;

    public event AsyncCompletedEventHandler DownloadFileCompleted;

    public void DownloadFileAsync([NotNull] Uri address, [NotNull] string fileName)
    {
      // Any exception from the download is passed as AsyncCompletedEventArgs.Error, and Cancelled
      // is always false. The event fires on this worker thread, not on the caller's.
      new System.Threading.Thread(() =>
      {
        Exception error = null;
        try
        {
          DownloadFile(address.ToString(), fileName);
        }
        catch (Exception exception)
        {
          error = exception;
        }
        DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null));
      }) { IsBackground = true }.Start();
    }

    private void DoRequest([NotNull] string address, string verb, [NotNull] Stream outputStream, [CanBeNull] string data = null)
    {
      // An invalid address throws here, before any handle or buffer is allocated.
      Uri uri = new Uri(address);
      bool useSSL = uri.Scheme.Equals("https",StringComparison.InvariantCultureIgnoreCase);

      IntPtr hInternetConnect = IntPtr.Zero;
      IntPtr hOpenRequest = IntPtr.Zero;
      IntPtr writeDataPtr = IntPtr.Zero;
      IntPtr readDataPtr = IntPtr.Zero;
      // A default GCHandle has IsAllocated false, so the finally block skips freeing it if
      // allocation never happened.
      GCHandle timeout = default(GCHandle);

      try
      {
        // The 10000 ms value is pinned so that its address stays valid during the native call, and
        // its length is 4 bytes. The option is set on the shared session handle, so it also
        // applies to later requests.
        timeout = GCHandle.Alloc(10000u, GCHandleType.Pinned);
        if (!InternetSetOption(_hInternet, Options.INTERNET_OPTION_CONNECT_TIMEOUT, timeout.AddrOfPinnedObject(), sizeof(uint))) throw new Win32Exception();

        // The port comes from the Uri, for example 443 for https or 80 for http. HTTP service is
        // used for both schemes, and TLS is chosen only by the flag passed to HttpOpenRequest.
        hInternetConnect = InternetConnect(_hInternet, uri.DnsSafeHost, (ushort)uri.Port, null, null, Service.INTERNET_SERVICE_HTTP, 0, IntPtr.Zero);
        if (hInternetConnect == IntPtr.Zero) throw new Win32Exception();

        string acceptTypes = null;
        hOpenRequest = HttpOpenRequest(hInternetConnect, verb, uri.PathAndQuery, null, null, ref acceptTypes, useSSL ? Flags.INTERNET_FLAG_SECURE : 0, IntPtr.Zero);
        if (hOpenRequest == IntPtr.Zero) throw new Win32Exception();

        int dataLength = 0;
        if (data != null)
        {
          // The body is sent as UTF-16 bytes, two per char, as the Content-Type header says.
          writeDataPtr = Marshal.StringToHGlobalUni(data);
          // StringToHGlobalUni also writes a terminating null, which this length leaves out. For
          // example, "{}" is sent as 4 bytes.
          dataLength = data.Length * 2;
        }

        string headers = "";
        // Each header becomes "Key: value\r\n". The length passed below is in characters, which
        // matches the Unicode import.
        foreach (string key in Headers.Keys) headers += key + ": " + Headers[key] + "\r\n";

        if (!HttpSendRequest(hOpenRequest, headers, (uint)headers.Length, writeDataPtr, (uint) dataLength)) throw new Win32Exception();

        // WinInet fills this unmanaged buffer, and each chunk is copied into the managed array
        // before being written to outputStream.
        readDataPtr = Marshal.AllocHGlobal((int)BUFFER_SIZE);
        byte[] buffer = new byte[BUFFER_SIZE];
        uint bytesRead;
        do
        {
          bytesRead = 0;

          if (!InternetReadFile(hOpenRequest, readDataPtr, BUFFER_SIZE, ref bytesRead)) throw new Win32Exception();

          Marshal.Copy(readDataPtr, buffer, 0, (int)bytesRead);
          outputStream.Write(buffer, 0, (int)bytesRead);

          // A call that reads zero bytes marks the end of the response; a failed call throws above.
          if (bytesRead == 0) break;
        }
        while (true);
      }
      finally
      {
        // The finally block releases resources in reverse order of allocation and also runs when a
        // call throws. Each release is guarded, so partly set-up requests are cleaned up.
        if (readDataPtr != IntPtr.Zero) Marshal.FreeHGlobal(readDataPtr);
        if (writeDataPtr != IntPtr.Zero) Marshal.FreeHGlobal(writeDataPtr);
        if (hOpenRequest != IntPtr.Zero) InternetCloseHandle(hOpenRequest);
        if (hInternetConnect != IntPtr.Zero) InternetCloseHandle(hInternetConnect);
        if (timeout.IsAllocated) timeout.Free();
      }
    }

    /// <summary>
    /// These numeric values are passed straight to WinInet, so they must equal its constants.
    /// </summary>
    private enum AccessType : uint
    {
      INTERNET_OPEN_TYPE_DIRECT = 1,
      INTERNET_OPEN_TYPE_PRECONFIG = 0,
      INTERNET_OPEN_TYPE_PRECONFIG_WITH_NO_AUTOPROXY = 4,
      INTERNET_OPEN_TYPE_PROXY = 3,
    }

    private enum Options : uint
    {
      INTERNET_OPTION_CONNECT_TIMEOUT = 2,
      INTERNET_OPTION_SEND_TIMEOUT = 5,
      INTERNET_OPTION_RECEIVE_TIMEOUT = 6,
    }

    private enum Service : uint
    {
      INTERNET_SERVICE_FTP = 1,
      INTERNET_SERVICE_GOPHER = 2,
      INTERNET_SERVICE_HTTP = 3,
    }

    [Flags]
    private enum Flags : uint
    {
      INTERNET_FLAG_SECURE = 0x00800000,  // Use PCT/SSL if applicable (HTTP) 
      INTERNET_FLAG_OFFLINE = 0x01000000,  // Simply uses IE cache instead of actually pinging the page. 
      INTERNET_FLAG_FROM_CACHE = 0x01000000,  // More descriptive alias for case above 
      INTERNET_FLAG_ASYNC = 0x10000000,  // this request is asynchronous (where supported) 
    }
  }
}
