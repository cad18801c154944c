/*
 * Chooses an IWebClient implementation based on how many attempts a caller has made, then forwards
 * every member, events included, to it. Callers keep the counter and pass it by reference on each
 * retry, so the wrapper switches to WinInetWebClient once the attempts reach the limit.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace Quaretix.Installer.Utils
{
	/// <summary>
	/// This class uses CustomWebClient, a simple extension of WebClient.
	/// We need this to be able to modify the request headers (user agent).
	/// Provides transparent instancing of appropriate IWebClient implementation
	/// </summary>
	internal class WebClientWrapper : IWebClient
	{
		private readonly IWebClient _webClient;

		public WebClientWrapper(ref uint retryCounter, uint retryLimit = 2)
		{
			// The counter goes up before the comparison. With the default limit of 2, the first
			// attempt (0 to 1) uses CustomWebClient, and the second (1 to 2) and every later one
			// use WinInetWebClient.
			retryCounter++;
			if (retryCounter < retryLimit)
			{
				_webClient = new CustomWebClient();
			}
			else
			{
				Logger.Log("Too much retries: Using WinInetWebClient");
				_webClient = new WinInetWebClient();
			}
		}

		#region Implementation of IDisposable

		public void Dispose()
		{
			// Disposing the wrapper also disposes whichever client it chose.
			_webClient.Dispose();
		}

		#endregion

		#region Implementation of IWebClient

		public string UploadString(string address, string data)
		{
			return _webClient.UploadString(address, data);
		}

		public string DownloadString(string address)
		{
			return _webClient.DownloadString(address);
		}

		public void DownloadFile(string address, string fileName)
		{
			_webClient.DownloadFile(address, fileName);
		}

		public WebHeaderCollection Headers
		{
			get { return _webClient.Headers; }
			set { _webClient.Headers = value; }
		}

		public event DownloadProgressChangedEventHandler DownloadProgressChanged
		{
			add { _webClient.DownloadProgressChanged += value; }
			remove { _webClient.DownloadProgressChanged -= value; }
		}

		public event AsyncCompletedEventHandler DownloadFileCompleted
		{
			add { _webClient.DownloadFileCompleted += value; }
			remove { _webClient.DownloadFileCompleted -= value; }
		}

		public void DownloadFileAsync(Uri address, string fileName)
		{
			_webClient.DownloadFileAsync(address, fileName);
		}

		#endregion
	}
}
