using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication
{
	[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
	public sealed class MsgLoginResponse2 : MsgStream
	{
		#region Exported classes

		private class AuthenticationSignatureData
		{
			private String UserLogin { get; set; }
			public int UserId { private get; set; }
			public int ClientId { private get; set; }

			public byte[] Sign(string keyContainerName, byte[] challenge, bool testMode, out AuthenticationSignatureType signatureType)
			{
				var dataToSign = GetAuthenticationDataToSign(UserLogin, UserId, ClientId, challenge);
				if (testMode)
				{
					return CryptoHelper.GetTestModeSignedHash(dataToSign, out signatureType, false);
				}
				return CryptoHelper.GetSignedHash(keyContainerName, dataToSign, out signatureType, false);
			}

			private static byte[] GetAuthenticationDataToSign(string userLogin, int userId, int clientId, byte[] challenge)
			{
				// Without a login name the user id stands in, for example "UserID=42".
				if (String.IsNullOrEmpty(userLogin))
				{
					userLogin = String.Format("UserID={0}", userId);
				}

				// Construct a byte array that contains the login identifier (pref. login name)
				// of the user, the user id, the client id (in this order) and the random
				// challenge bytes.
				byte[] data = Encoding.Unicode.GetBytes(userLogin);
				// The layout is the UTF-16 login, the 4-byte user id, the 4-byte client id, then
				// the challenge; for "ab" with an 8-byte challenge that is 4 + 4 + 4 + 8 = 20
				// bytes.
				int length = data.Length + System.Runtime.InteropServices.Marshal.SizeOf(userId) +
							 System.Runtime.InteropServices.Marshal.SizeOf(clientId) + challenge.Length;
				byte[] dataToSign = new byte[length];

				int offset = 0;

				// login
				Array.Copy(data, 0, dataToSign, offset, data.Length);
				offset += data.Length;

				// user id
				data = BitConverter.GetBytes(userId);
				Array.Copy(data, 0, dataToSign, offset, data.Length);
				offset += data.Length;

				// client id
				data = BitConverter.GetBytes(clientId);
				Array.Copy(data, 0, dataToSign, offset, data.Length);
				offset += data.Length;

				// challenge
				data = challenge;
				Array.Copy(data, 0, dataToSign, offset, data.Length);
				offset += data.Length;
				Debug.Assert(offset == dataToSign.Length);

				return dataToSign;
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// Constructor for login response
		/// </summary>
		///
		/// <param name="keyContainerName">
		///  The client's identity (as contained in the certificate).
		/// </param>
		///
		/// <param name="testMode">
		///  Specifies whether to use a test certificate or not.
		/// </param>
		///
		/// <param name="challenge">
		///  The challenge contents or <c>null</c> if no challenge was received
		///  (e.g. when using password authentication).
		/// </param>
		///
		public MsgLoginResponse2(string keyContainerName, AuthenticationVersion authenticationVersion, byte[] challenge, bool testMode, int clientId, int userId)
		{
			// Test mode always counts as having a key pair, so signing can happen without a stored
			// certificate.
			bool mitsAtsCertificateExists = testMode || CryptoHelper.UserKeyPairExists(keyContainerName);
			WriteBoolean(mitsAtsCertificateExists);
			WriteByte((byte) authenticationVersion);

			// With no key pair or an empty challenge, a zero signature type and a zero length are
			// written and no signature bytes follow.
			bool isChallengeValid = mitsAtsCertificateExists && challenge != null && challenge.Length > 0;
			if (!isChallengeValid)
			{
				// write zero length
				WriteByte(0);
				WriteInt16(0);
				return;
			}
			AuthenticationSignatureType signatureType;
			var authenticationData = new AuthenticationSignatureData
			{
				ClientId = clientId,
				UserId = userId
			};
			byte[] signedHash = authenticationData.Sign(keyContainerName, challenge, testMode, out signatureType);
			WriteByte((byte)signatureType);
			// The length prefix is 16-bit, so a signature longer than 32767 bytes would not fit.
			WriteInt16((short) signedHash.Length);
			WriteByteArray(signedHash);
		}
		#endregion
	}
}
