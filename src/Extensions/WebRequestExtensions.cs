/*
 * Attaches stored credentials for the request's proxy host, and only when a proxy is actually used
 * for the address.
 */
using System;
using System.Net;
using JetBrains.Annotations;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Extensions
{
  internal static class WebRequestExtensions
  {
    public static void SetProxyCredentials([CanBeNull] this WebRequest request, Uri address)
    {
      if (request?.Proxy == null) return;
      Uri proxyUri = request.Proxy.GetProxy(address);
      // GetProxy returns the address itself when the proxy is bypassed, so in that case no
      // credentials are set.
      if (proxyUri != null && proxyUri != address)
      {
        try
        {
          request.Proxy.Credentials = CredentialManager.GetNetworkCredential(proxyUri.DnsSafeHost);
        }
        catch (Exception exception)
        {
          // A failed lookup is only logged, and the proxy keeps whatever credentials it already
          // had.
          exception.Log();
        }
      }
    }
  }
}
