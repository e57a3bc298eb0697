using System;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Contains the settings used to establish a connection with the server.
	/// </summary>
	public sealed class ConnectionSettings
	{
		/// <summary>
		/// Backing field of the obsolete Proxy property.
		/// </summary>
		ProxyInfo _proxy;

		/// <summary>
		/// Gets and sets which type of connection to use.
		/// </summary>
		public ConnectionType ConnectionType { get; set; }

		/// <summary>
		/// Gets or sets the host name of the connection server.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Gets or sets the port number of the connection server.
		/// </summary>
		/// <remarks>
		/// Setting this to 0 will let the system choose default value to use.
		/// </remarks>
		public int Port { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether TLS certificate errors should be ignored.
		/// </summary>
		/// <remarks>
		/// Makes only sense using direct TLS connections ("tls://").<br/>
		/// Typically used during development when using self-signed certificates.
		/// </remarks>
		public bool IgnoreTlsCertificateErrors { get; set; }

		/// <summary>
		/// Private and obsolete, so only the copy constructor uses it. Setting it also replaces
		/// HttpProxy, so both then refer to the same instance.
		/// </summary>
		[Obsolete("Use TcpProxy or HttpProxy instead.")]
		ProxyInfo Proxy
		{
			get { return _proxy; }
			set
			{
				_proxy = value;
				HttpProxy = value;
			}
		}

		/// <summary>
		/// Gets or sets how to resolve HTTP proxy settings of the proxy server to use - if any.
		/// </summary>
		public ProxyDetectionMethod HttpProxyDetectionMethod { get; set; }

		/// <summary>
		/// Gets or sets the connection details of the HTTP proxy server to use.
		/// </summary>
		/// <remarks>
		/// Only used with HTTPS or TLS connections, with using the 
		/// <see cref="ConnectionType.Tls"/> connection type. Ignored otherwise.
		/// </remarks>
		public ProxyInfo HttpProxy { get; set; }

		/// <summary>
		/// Gets or sets whether to use a proxy server when connecting to the server or <b>not</b>.
		/// </summary>
		/// <remarks>
		/// Proxy server settings are stored in <see cref="Proxy"/>.
		/// </remarks>
		[Obsolete("Use TcpProxyDetectionMethod or HttpProxyDetectionMethod instead.")]
		public bool UseProxyServer
		{
			// True only for Manual. False covers both Auto and ProxyDisabled, and setting false
			// always picks Auto, never ProxyDisabled.
			get { return HttpProxyDetectionMethod == ProxyDetectionMethod.Manual; }
			set
			{
				if (value)
					HttpProxyDetectionMethod = ProxyDetectionMethod.Manual;
				else
					HttpProxyDetectionMethod = ProxyDetectionMethod.Auto;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether the application should shut down, if we fail to log in.
        /// </summary>
        public bool CloseApplicationOnLoginFailed { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionSettings"/> class.
		/// </summary>
		public ConnectionSettings()
		{
			// Host starts empty, not null. Port stays 0 so the default port is chosen, and
			// HttpProxy starts as an empty ProxyInfo rather than null.
			Host = "";
			HttpProxyDetectionMethod = ProxyDetectionMethod.Auto;
			HttpProxy = new ProxyInfo();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionSettings"/> class
		/// by copying the property values from the source instance.
		/// </summary>
		/// <param name="source">The instance to copy from.</param>
		public ConnectionSettings(ConnectionSettings source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			Host = source.Host;
			Port = source.Port;
			// This sets the detection method, but the source's own value replaces it below, so
			// ProxyDisabled survives the copy.
			UseProxyServer = source.UseProxyServer;
			Proxy = source.Proxy != null ? new ProxyInfo(source.Proxy) : new ProxyInfo();
			IgnoreTlsCertificateErrors = source.IgnoreTlsCertificateErrors;
			ConnectionType = source.ConnectionType;
			// Must follow the Proxy assignment, which overwrites HttpProxy; copying afterwards
			// gives HttpProxy its own instance.
			HttpProxy = source.HttpProxy != null ? new ProxyInfo(source.HttpProxy) : new ProxyInfo();
			HttpProxyDetectionMethod = source.HttpProxyDetectionMethod;
			CloseApplicationOnLoginFailed = source.CloseApplicationOnLoginFailed;
		}
	}
}
