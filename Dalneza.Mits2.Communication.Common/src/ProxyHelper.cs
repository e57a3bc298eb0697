using System;
using System.Net;

// ReSharper disable once CheckNamespace
namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Simplifying class for handling proxies.
    /// </summary>
    public static class ProxyHelper
    {
        /// <summary>
        /// Detected a web proxy that can be used, dependent on the specified detection method.
        /// </summary>
        /// <param name="method">How to detect the proxy.</param>
        /// <param name="proxyInfo">The proxy info.</param>
        /// <returns>A IWebProxy instance that can be used with WebRequests.</returns>
        public static IWebProxy DetectWebProxy(ProxyDetectionMethod method, ProxyInfo proxyInfo)
        {
            // proxyInfo is required for Auto and Manual only; values not handled below return
            // null.
            switch (method)
            {
                case ProxyDetectionMethod.Auto:
                    if (proxyInfo == null)
                        throw new ArgumentNullException("proxyInfo");

                    IWebProxy proxy = WebRequest.DefaultWebProxy; // Get web proxy from Internet Explorer configuration.

                    if (proxy != null)
                    {
                        // Set proxy info, based on proxy - si we always have the correct info on the used proxy!
                        Uri dummyUri = new Uri("http://proxy-probe.example");
                        // GetProxy returns the destination itself when no proxy would be used, so
                        // only a different URI counts as a proxy.
                        Uri currProxy = proxy.GetProxy(dummyUri);

                        if (currProxy != null && currProxy != dummyUri) // All the std i ms settings are overwritten, if proxy is set.
                        {
                            // Auto writes the detected host and port back into the caller's
                            // proxyInfo; user name and password stay as they were.
                            proxyInfo.Host = currProxy.DnsSafeHost;
                            proxyInfo.Port = currProxy.Port;
                        }
                    }

                    return proxy;

                case ProxyDetectionMethod.Manual:
                    if (proxyInfo == null)
                        throw new ArgumentNullException("proxyInfo");

                    var proxyDefined = new WebProxy(proxyInfo.Host, proxyInfo.Port);
                    proxyDefined.BypassProxyOnLocal = true;
					// Without a user name, the default credentials of the current security context
					// are used.
					proxyDefined.Credentials = string.IsNullOrEmpty(proxyInfo.UserName) ? CredentialCache.DefaultCredentials : new NetworkCredential(proxyInfo.UserName, proxyInfo.Password);
                    return proxyDefined;

                case ProxyDetectionMethod.ProxyDisabled:
                    return new WebProxy(); // No proxy.

                default:
                    return null;
            }
        }
    }
}
