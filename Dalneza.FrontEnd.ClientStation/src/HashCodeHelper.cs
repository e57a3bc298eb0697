/*
 * Computes MD5 or SHA-1 digests of a file's bytes or of a string's UTF-16 bytes, returned as raw
 * bytes or as an uppercase hex string. Files and strings are wrapped in streams that share one
 * hashing step, and the string-returning forms hex-format the byte forms.
 */
using System;
using System.Configuration.Assemblies;
using System.IO;
using System.Security.Cryptography;

namespace Dalneza.FrontEnd.ClientStation {
	public static class HashCodeHelper {
		public static byte[] HashBytesFromFile(string fileName, AssemblyHashAlgorithm hashType= AssemblyHashAlgorithm.SHA1) {
			// FileShare.Read lets other readers keep the file open while it is hashed.
			using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				var data = HashBytesFromStream(fileStream, hashType);
				return data;
			}
		}

		public static string HashStringFromFile(string fileName, AssemblyHashAlgorithm hashType = AssemblyHashAlgorithm.SHA1) {
			var data = HashBytesFromFile(fileName, hashType);
			var formattedHash = StringFromBytes(data);
			return formattedHash;
		}

		public static byte[] HashBytesFromString(string source, AssemblyHashAlgorithm hashType = AssemblyHashAlgorithm.SHA1) {
			// Encoding.Unicode is UTF-16 little-endian, so "A" hashes the two bytes 0x41 0x00.
			using (var stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(source))) {
				var data = HashBytesFromStream(stream, hashType);
				return data;
			}
		}

		public static string HashStringFromString(string source, AssemblyHashAlgorithm hashType = AssemblyHashAlgorithm.SHA1) {
			var data = HashBytesFromString(source, hashType);
			var formattedHash = StringFromBytes(data);
			return formattedHash;
		}

		private static byte[] HashBytesFromStream(Stream stream, AssemblyHashAlgorithm hashType) {
			HashAlgorithm algorithm;
			switch (hashType) {
				case AssemblyHashAlgorithm.MD5:
					algorithm = new MD5CryptoServiceProvider();
					break;
				case AssemblyHashAlgorithm.SHA1:
					algorithm = new SHA1CryptoServiceProvider();
					break;
				// Any other AssemblyHashAlgorithm value, including None, is rejected.
				default:
					throw new ArgumentException("Not a supported hash algorithm", "hashType");
			}

			var byteHash = algorithm.ComputeHash(stream);
			return byteHash;
		}

		private static string StringFromBytes(byte[] byteHash) {
			// BitConverter yields "0A-FF"; dropping the hyphens gives "0AFF".
			var formattedHash = BitConverter.ToString(byteHash).Replace("-", "");
			return formattedHash;
		}
	}
}
