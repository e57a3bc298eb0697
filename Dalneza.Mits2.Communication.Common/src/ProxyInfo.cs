using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Defines the connection settings for a proxy server.
	/// </summary>
	[DebuggerDisplay("{Host} {Port}")]
	public sealed class ProxyInfo : IEquatable<ProxyInfo>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProxyInfo"/> class.
		/// </summary>
		public ProxyInfo()
		{
			// Strings start empty rather than null, so a new instance formats as empty and equals
			// any other new instance.
			Host = "";
			UserName = "";
			Password = "";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxyInfo"/> class
		/// with the host and port of a web proxy.
		/// </summary>
		/// <param name="proxy">The web proxy.</param>
		public ProxyInfo(System.Net.IWebProxy proxy) : this()
		{
			System.Net.WebProxy webProxy = proxy as System.Net.WebProxy;
			if (webProxy != null && webProxy.Address != null)
			{
				Host = webProxy.Address.Host;
				Port = webProxy.Address.Port;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProxyInfo"/> class
		/// by copying the property values from the source instance.
		/// </summary>
		/// <param name="source">The instance to copy from.</param>
		public ProxyInfo(ProxyInfo source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			Host = source.Host;
			Port = source.Port;
			UserName = source.UserName;
			Password = source.Password;
		}

		/// <summary>
		/// Gets or sets the host name of the proxy server.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Gets or sets the port number of the proxy server.
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// Gets or sets the user name to log in on the proxy server.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the password for <see cref="UserName"/> on the proxy server.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Returns a value indicating whether two instances of <see cref="ProxyInfo"/> have the same value.
		/// </summary>
		/// <param name="left">The first instance.</param>
		/// <param name="right">The second instance.</param>
		/// <returns><see langword="true"/> if left and right are equal; otherwise <see langword="false"/>.</returns>
		public static bool operator ==(ProxyInfo left, ProxyInfo right)
		{
			// object.Equals returns true for two nulls and false for one null, and otherwise calls
			// the Equals override.
			return Equals(left, right);
		}

		/// <summary>
		/// Returns a value indicating whether two instances of <see cref="ProxyInfo"/> have the same value.
		/// </summary>
		/// <param name="left">The first instance.</param>
		/// <param name="right">The second instance.</param>
		/// <returns><see langword="false"/> if left and right are equal; otherwise <see langword="true"/>.</returns>
		public static bool operator !=(ProxyInfo left, ProxyInfo right)
		{
			return ! Equals(left, right);
		}

		/// <summary>
		/// Returns a value indicating if this instance is equal to another object.
		/// </summary>
		/// <param name="obj">An object to compare against.</param>
		/// <returns><see langword="true"/> if <paramref name="obj"/> is an instance of <see cref="ProxyInfo"/>
		/// and has the same values as this instance; otherwise <see langword="false"/>.</returns>
		public override bool Equals(object obj)
		{
			ProxyInfo other = obj as ProxyInfo;
			return Equals(other);
		}

		/// <summary>
		/// Returns a value indicating if this instance is equal to another object.
		/// </summary>
		/// <param name="other">An object to compare against.</param>
		/// <returns><see langword="true"/> if <paramref name="other"/> is an instance of <see cref="ProxyInfo"/>
		/// and has the same values as this instance; otherwise <see langword="false"/>.</returns>
		public bool Equals(ProxyInfo other)
		{
			// This goes through operator ==, which ends in object.Equals; with one side null it
			// returns false without calling back here.
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;

			// Port must match exactly, while host, user name and password ignore case: "Proxy"
			// with "PASS" equals "proxy" with "pass".
			return Port == other.Port &&
				   string.Compare(Host, other.Host, StringComparison.InvariantCultureIgnoreCase) == 0 &&
				   string.Compare(UserName, other.UserName, StringComparison.InvariantCultureIgnoreCase) == 0 &&
				   string.Compare(Password, other.Password, StringComparison.InvariantCultureIgnoreCase) == 0;
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
		public override int GetHashCode()
		{
			// A null field contributes 0; the four values are combined with XOR.
			int hostHash = Host != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Host) : 0;
			int userNameHash = UserName != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(UserName) : 0;
			int pwHash = Password != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(Password) : 0;
			return Port ^ hostHash ^ userNameHash ^ pwHash;
		}

		/// <summary>
		/// Returns a <see cref="string" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="string" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Without a host the result is empty, whatever port or user name is set.
			if (string.IsNullOrEmpty(Host))
				return string.Empty;

			// The password is never printed, and the user name only when set, e.g. "proxy:8080" or
			// "proxy:8080, UserName=u1".
			string user = string.IsNullOrEmpty(UserName) ? string.Empty : ", UserName=" + UserName;
			return string.Format("{0}:{1}{2}", Host, Port, user);
		}
	}
}
