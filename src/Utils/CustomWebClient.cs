/*
 * Subclasses WebClient so each HTTP request it makes gets a 5-second timeout, no keep-alive and
 * proxy credentials for its address, and can optionally skip the automatic proxy. The explicit
 * IWebClient members just forward to the inherited WebClient methods.
 */
using System;
using System.ComponentModel;
using System.Net;
using Quaretix.Installer.Extensions;

// ReSharper disable once CheckNamespace
namespace Quaretix.Installer.Utils
{
	/// <summary>
	/// A simple extension of WebClient.
	/// We need this to be able to modify the requests (timeout, keep-alive, proxy credentials).
	/// </summary>
	[DesignerCategory("")]
	internal class CustomWebClient : WebClient, IWebClient
	{
		private readonly bool _overrideDnsLookup;

		public CustomWebClient(bool overrideDnsLookup = false)
		{
			_overrideDnsLookup = overrideDnsLookup;

			// Clearing Proxy sends requests directly instead of through the system-detected proxy.
			if (Bootstrap.Utils.CommandLineArgs.DisableAutomaticProxy)
			{
				Proxy = null;
			}
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			var webRequest = base.GetWebRequest(address);
			// Requests that are not HTTP, such as file URIs, are returned from the base class
			// unchanged.
			var request = webRequest as HttpWebRequest;
			if (request != null)
			{
				request.Timeout = 5000;
				request.KeepAlive = false;

				request.SetProxyCredentials(address);
			}

			return webRequest;
		}

		#region Explicit IWebClient implementation

		string IWebClient.UploadString(string address, string data)
		{
			return UploadString(address, data);
		}

		string IWebClient.DownloadString(string address)
		{
			return DownloadString(address);
		}

		void IWebClient.DownloadFile(string address, string fileName)
		{
			DownloadFile(address, fileName);
		}

		WebHeaderCollection IWebClient.Headers
		{
			get { return Headers; }
			set { Headers = value; }
		}

		#endregion
	}
}
