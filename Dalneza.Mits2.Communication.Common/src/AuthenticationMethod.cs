/*
 * Names authentication methods using only two distinct values, 0 and 2; every other member is an
 * alias of one of them, so aliases compare equal.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	[Serializable]
	[SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
	public enum AuthenticationMethod : byte
	{
		/// <summary>
		/// UserCredentials rejects None; byte storage limits values to 0–255.
		/// </summary>
		None = 0,
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
		SsoToken = 2,
		NotSet = None,
		/// <summary>
		/// The aliases from here down all equal 2, so turning one into text may print any of their
		/// names.
		/// </summary>
		AccessToken = SsoToken,
		MitsOnly = SsoToken,
		Pki = SsoToken,
		Sso = SsoToken,
		SingleSignOn = SsoToken,
		CommunicationSecurityVerificationCode = SsoToken,
	}
}
