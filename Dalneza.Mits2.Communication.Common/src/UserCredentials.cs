/*
 * Holds a login id, a token and an authentication method, all set only through the constructor. It
 * rejects an empty login id, an empty token and the None method, and stores the login id
 * upper-cased.
 */
using System;
using System.Globalization;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Encapsulates strong credentials, like Single Sign-on Token for the user.
	/// </summary>
	public sealed class UserCredentials
	{
		public string UserLoginId { get; private set; }
		public string Token { get; private set; }
		public AuthenticationMethod AuthenticationMethod { get; private set; }

		public UserCredentials(string userLoginId, string token, AuthenticationMethod authenticationMethod)
		{
			// Both null and empty values throw ArgumentNullException.
			if (string.IsNullOrEmpty(userLoginId))
				throw new ArgumentNullException("userLoginId", "The argument cannot be null or empty.");
			if (string.IsNullOrEmpty(token))
				throw new ArgumentNullException("token", "The argument cannot be null or empty.");

			if(authenticationMethod == AuthenticationMethod.None)
				throw new ArgumentException("The argument cannot be None", "authenticationMethod");

			// With the invariant culture, "abc" and "ABC" give the same UserLoginId, while the
			// token keeps its case.
			UserLoginId = userLoginId.ToUpper(CultureInfo.InvariantCulture);
			Token = token;
			AuthenticationMethod = authenticationMethod;
		}
	}
}
