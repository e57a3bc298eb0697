using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Dalneza.Mits2.Communication.Internal
{
	/// <summary>
	/// The user's RSA key pair, kept in a named key container, and the signatures made with it
	/// (SHA1 hash signed with RSA). In test mode a test key pair signs instead of the user's.
	/// </summary>
	internal static class CryptoHelper
	{
		private const int KeySize = 2048;
		private const int StrongKeySize = 1024;

		private static RSACryptoServiceProvider s_testModeKey;

		/// <summary>
		/// Replaces the key pair in the container with a new one; returns its public key blob.
		/// </summary>
		public static void GenerateNewKeyPair(string keyContainerName, out byte[] publicKey)
		{
			if (UserKeyPairExists(keyContainerName))
				DeleteKeyPair(keyContainerName);
			try
			{
				using (var rsa = new RSACryptoServiceProvider(KeySize, CreateParameters(keyContainerName, false)))
				{
					rsa.PersistKeyInCsp = true;
					publicKey = rsa.ExportCspBlob(false);
				}
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoCouldNotCreateNewKeyPair, ex);
			}
		}

		/// <summary>
		/// Writes the key pair to a file, encrypted with a key derived from the pin and the login.
		/// </summary>
		public static void SaveKeyPair(string keyContainerName, string login, string pinCode, string pathFile)
		{
			byte[] keyPair;
			try
			{
				using (var rsa = OpenKeyPair(keyContainerName))
					keyPair = rsa.ExportCspBlob(true);
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoFailedToExportPrivateKey, ex);
			}

			using (var aes = CreateFileCipher(login, pinCode))
			{
				aes.GenerateIV();
				byte[] encrypted = aes.CreateEncryptor().TransformFinalBlock(keyPair, 0, keyPair.Length);
				try
				{
					using (var file = File.Create(pathFile))
					{
						file.Write(aes.IV, 0, aes.IV.Length);
						file.Write(encrypted, 0, encrypted.Length);
					}
				}
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
				{
					throw new CryptoException(ErrorHelper.Format(Strings.FailedToWriteToFile1, pathFile), ex);
				}
			}
		}

		/// <summary>
		/// Reads a key pair written by <see cref="SaveKeyPair"/> into the container.
		/// </summary>
		public static void RestoreKeyPair(string keyContainerName, string login, string pinCode, string pathFile)
		{
			byte[] content;
			try
			{
				content = File.ReadAllBytes(pathFile);
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				throw new CryptoException(ErrorHelper.Format(Strings.FailedToReadFromFile1, pathFile), ex);
			}

			try
			{
				using (var aes = CreateFileCipher(login, pinCode))
				{
					int ivLength = aes.BlockSize / 8;
					var iv = new byte[ivLength];
					Array.Copy(content, iv, ivLength);
					aes.IV = iv;
					byte[] keyPair = aes.CreateDecryptor().TransformFinalBlock(content, ivLength, content.Length - ivLength);
					using (var rsa = new RSACryptoServiceProvider(CreateParameters(keyContainerName, false)))
					{
						rsa.PersistKeyInCsp = true;
						rsa.ImportCspBlob(keyPair);
					}
				}
			}
			catch (Exception ex) when (ex is CryptographicException || ex is ArgumentException)
			{
				throw new CryptoException(Strings.CryptoCouldNotImportPrivateKeyCheckPin, ex);
			}
		}

		public static void DeleteKeyPair(string keyContainerName)
		{
			try
			{
				using (var rsa = OpenKeyPair(keyContainerName))
				{
					rsa.PersistKeyInCsp = false;
					rsa.Clear();
				}
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoKeyContainerUnknown, ex);
			}
		}

		/// <summary>
		/// Returns true when the user's key has at least 1024 bits.
		/// </summary>
		public static bool DetectStrongKey(string keyContainerName)
		{
			try
			{
				using (var rsa = OpenKeyPair(keyContainerName))
					return rsa.KeySize >= StrongKeySize;
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoCouldNotGetKeyPair, ex);
			}
		}

		public static bool UserKeyPairExists(string keyContainerName)
		{
			if (String.IsNullOrEmpty(keyContainerName))
				return false;
			try
			{
				OpenKeyPair(keyContainerName).Dispose();
				return true;
			}
			catch (CryptographicException)
			{
				return false;
			}
		}

		public static void GenerateSessionKey(out byte[] sessionKey)
		{
			sessionKey = new byte[16];
			try
			{
				using (var random = new RNGCryptoServiceProvider())
					random.GetBytes(sessionKey);
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoErrorFailedToGenerateSessionKey, ex);
			}
		}

		/// <summary>
		/// Signs the SHA1 hash of the data with the user's private key.
		/// </summary>
		/// <param name="littleEndian">true to return the signature in CryptoAPI (little-endian) byte order.</param>
		public static byte[] GetSignedHash(string keyContainerName, byte[] data, out AuthenticationSignatureType signatureType, bool littleEndian)
		{
			try
			{
				using (var rsa = OpenKeyPair(keyContainerName))
					return Sign(rsa, data, out signatureType, littleEndian);
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoErrorFailedToSignData, ex);
			}
		}

		/// <summary>
		/// Signs like <see cref="GetSignedHash"/> with the test mode key pair.
		/// </summary>
		public static byte[] GetTestModeSignedHash(byte[] data, out AuthenticationSignatureType signatureType, bool littleEndian)
		{
			try
			{
				return Sign(s_testModeKey ?? (s_testModeKey = new RSACryptoServiceProvider(StrongKeySize)), data, out signatureType, littleEndian);
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoErrorFailedToSignData, ex);
			}
		}

		/// <summary>
		/// Makes the key pair (RSA key value XML) the test mode key and stores it in the container.
		/// A text that holds no key pair is logged and leaves the current test key.
		/// </summary>
		public static void LoadTestModeKeyPair(string keyContainerName, string keyPair)
		{
			var rsa = new RSACryptoServiceProvider();
			try
			{
				rsa.FromXmlString(keyPair);
			}
			catch (Exception ex) when (ex is CryptographicException || ex is System.Security.XmlSyntaxException)
			{
				Logger.Log.Warn("Test mode key pair could not be loaded.", ex);
				rsa.Dispose();
				return;
			}
			s_testModeKey = rsa;

			if (String.IsNullOrEmpty(keyContainerName))
				return;
			try
			{
				using (var stored = new RSACryptoServiceProvider(CreateParameters(keyContainerName, false)))
				{
					stored.PersistKeyInCsp = true;
					stored.ImportCspBlob(rsa.ExportCspBlob(true));
				}
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(Strings.CryptoCouldNotImportPrivateKey, ex);
			}
		}

		private static byte[] Sign(RSACryptoServiceProvider rsa, byte[] data, out AuthenticationSignatureType signatureType, bool littleEndian)
		{
			byte[] signature;
			using (var sha1 = new SHA1CryptoServiceProvider())
				signature = rsa.SignData(data, sha1);
			if (littleEndian)
				Array.Reverse(signature);
			signatureType = AuthenticationSignatureType.RSASignedSHA1Hash;
			return signature;
		}

		private static RSACryptoServiceProvider OpenKeyPair(string keyContainerName)
		{
			return new RSACryptoServiceProvider(CreateParameters(keyContainerName, true));
		}

		private static CspParameters CreateParameters(string keyContainerName, bool existingKey)
		{
			var parameters = new CspParameters { KeyContainerName = keyContainerName };
			if (existingKey)
				parameters.Flags = CspProviderFlags.UseExistingKey;
			return parameters;
		}

		private static Aes CreateFileCipher(string login, string pinCode)
		{
			byte[] salt;
			using (var sha1 = new SHA1CryptoServiceProvider())
				salt = sha1.ComputeHash(Encoding.Unicode.GetBytes(login ?? ""));
			var aes = new AesManaged();
			using (var derive = new Rfc2898DeriveBytes(pinCode ?? "", salt))
				aes.Key = derive.GetBytes(aes.KeySize / 8);
			return aes;
		}

		/// <summary>
		/// CryptoAPI (advapi32) functions that release the handles of the Safe*Handle classes.
		/// </summary>
		internal static class NativeMethods
		{
			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool CryptReleaseContext(IntPtr hProv, int dwFlags);

			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool CryptDestroyKey(IntPtr hKey);

			[DllImport("advapi32.dll", SetLastError = true)]
			[return: MarshalAs(UnmanagedType.Bool)]
			public static extern bool CryptDestroyHash(IntPtr hHash);
		}
	}
}
