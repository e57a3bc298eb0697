/*
 * Decides whether a server's TLS certificate is acceptable, starting from the SslPolicyErrors the
 * platform reports and clearing only specific errors: all of them when the settings say to ignore
 * certificate errors, a name mismatch when the certificate's CN ends with the configured target
 * domain, and chain errors caused only by offline or unknown revocation status. It also picks the
 * certificate target host from a host name and extracts the CN from a subject.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Dalneza.Mits2.Communication.Internal
{
	internal static class TlsHelper
	{
		private const string TlsTargetDomain = ".tradingvendor.example";
		private const string LiveTlsCertificateTarget = "mitslive.tradingvendor.example";
		private const string SimulationTlsCertificateTarget = "mitssimul.tradingvendor.example";

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "chain")]
		public static bool ValidateTlsCertificate(ConnectionSettings settings, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors, bool expectNameMismatch)
		{
			bool isValid = false;
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				isValid = true;
			}
			else
			{
				// An expected name mismatch on its own is not logged.
				if (!((sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch) && expectNameMismatch))
				{
					Logger.Log.WarnFormat("TLS certificate policy errors. '{0}' - {1}", certificate.Subject, sslPolicyErrors);
				}

				// Continue with custom policy validation for whitelisted errors.
				SslPolicyErrors actualErrors = sslPolicyErrors;

				// A missing certificate leaves actualErrors non-empty, so the certificate is
				// rejected even when the settings say to ignore certificate errors.
				if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
				{
					// Not much we can do in this case.
					Logger.Log.Error("TLS certificate for server is not available.");
				}
				else if (settings.IgnoreTlsCertificateErrors)
				{
					actualErrors = SslPolicyErrors.None;
				}
				else
				{
					// Name mismatch is ok for certificates issued to the target domain.
					if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
					{
						if (IgnoreCertificateNameMismatch(certificate, settings.Host))
						{
							actualErrors &= ~SslPolicyErrors.RemoteCertificateNameMismatch;
						}
						else
						{
							Logger.Log.ErrorFormat("TLS certificate name mismatch. Certificate: '{0}'", certificate.Subject);
						}
					}

					// Chain errors are ok as long as only incomplete revocation checks are at fault.
					if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
					{
						X509ChainStatusFlags statusFlags = X509ChainStatusFlags.NoError;
						StringBuilder sb = new StringBuilder();

						// Collect the chain status flags.
						if (chain != null && chain.ChainStatus != null)
						{
							foreach (X509ChainStatus status in chain.ChainStatus)
							{
								statusFlags |= status.Status;
								sb.AppendFormat(CultureInfo.InvariantCulture, "  {0} - '{1}'", status.Status, status.StatusInformation);
							}

							string text = sb.ToString();
							Logger.Log.Warn("TLS certificate chain errors: " + System.Environment.NewLine + text);
						}

						// Check whether any fatal errors other than revocation errors have occurred (i.e. ignore revocation errors).
						const X509ChainStatusFlags errorMask = X509ChainStatusFlags.OfflineRevocation | X509ChainStatusFlags.RevocationStatusUnknown;
						// Example: statuses OfflineRevocation and RevocationStatusUnknown mask to
						// zero, so the chain error is cleared; adding NotTimeValid leaves a bit
						// set and the chain error stays.
						if ((statusFlags & ~errorMask) == 0)
						{
							actualErrors &= ~SslPolicyErrors.RemoteCertificateChainErrors;
						}
					}
				}

				// Worked case: NameMismatch plus ChainErrors, a CN inside the target domain and
				// only RevocationStatusUnknown in the chain clear both bits, and the certificate
				// is accepted.
				if (actualErrors == SslPolicyErrors.None) isValid = true;
			}

			return isValid;
		}

		/// <summary>
		/// Indicates if name mismatch errors in the server certificate can be ignored.
		/// </summary>
		public static bool IgnoreCertificateNameMismatch(X509Certificate certificate, string hostName)
		{
			bool result = false;

			// Only the subject's CN is compared, as a case-insensitive suffix, so the name must
			// end with the target domain including its leading dot.
			string name = GetCertificateTargetName(certificate.Subject);

			// Certificates issued to the target domain are accepted for any host.
			if (!string.IsNullOrEmpty(name) && name.EndsWith(TlsTargetDomain, System.StringComparison.OrdinalIgnoreCase))
			{
				result = true;
			}

			return result;
		}

		public static string GetTlsTargetHost(string hostName)
		{
			string target = hostName ?? "";

			// Only the first label of the host name is checked: a label containing simul, in any
			// case, selects the simulation target, and everything else, including null or empty
			// names, selects the live target. Example: SIMUL02.a.b gives simulation, while
			// app.simul.b gives live.
			int offset = target.IndexOf(".", System.StringComparison.Ordinal);
			string name = (offset > 0) ? target.Substring(0, offset) : target;
			string host = LiveTlsCertificateTarget;
			if (name.IndexOf("simul", System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				host = SimulationTlsCertificateTarget;
			}

			return host;
		}

		/// <summary>
		/// Example: "CN=srv.a.b, O=X" becomes "srv.a.b", the text after CN= up to the next comma; a
		/// subject with no CN= comes back trimmed but otherwise whole, and null or empty input is
		/// returned unchanged.
		/// </summary>
		public static string GetCertificateTargetName(string distinguishedName)
		{
			string name = distinguishedName;
			if (!string.IsNullOrEmpty(name))
			{
				int offset = name.IndexOf("CN=", System.StringComparison.Ordinal);
				if (offset >= 0)
				{
					name = name.Substring(offset);
					int end = name.IndexOf(",", System.StringComparison.Ordinal);
					if (end < 0) end = name.Length;
					if (end >= 3)
					{
						name = name.Substring(3, end - 3);
					}
				}

				name = name.Trim();
			}

			return name;
		}
	}
}
