/*
 * Holds one partner's settings: names, URLs, directory, language, feature flags and several
 * enum-typed configurations. Every property has a private setter, so values come only from one of
 * the two constructors and cannot be changed from outside afterwards. The parameterless
 * constructor gives an empty placeholder, and the full constructor copies each argument into the
 * property of the same name.
 */
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
	public class PartnerInfo
	{
		/// <summary>
		/// PlatformId is set to -1 and all string properties to empty strings, so readers never
		/// meet null here; PartnerId stays 0, the booleans stay false and the enum properties keep
		/// their zero value.
		/// </summary>
		public PartnerInfo()
		{
			PlatformId = -1;

			PartnerName = string.Empty;
			BaseUrl = string.Empty;
			BaseUrlSecure = string.Empty;
			HelpUrl = string.Empty;
			DownloadUrl = string.Empty;
			AccountBaseUrl = string.Empty;
			PartnerDirectory = string.Empty;
			ShowAs = string.Empty;
			DefaultLanguageCode = string.Empty;
		}


		/// <summary>
		/// Assigns every argument as given, with no null or range checks, so a null string passed
		/// here is kept as null, unlike in the parameterless constructor.
		/// </summary>
		public PartnerInfo(int partnerId, int platformId, string partnerName, string baseUrl, string baseUrlSecure,
			string helpUrl, string downloadUrl, string accountBaseUrl, string partnerDirectory, string showAs,
			bool wlpDisclaimerFirstTimeOnly, string defaultLanguageCode, MifidConfigurationFlags mifidConfiguration,
			InstrumentTypes partnerLegalInstruments, InstrumentSubTypeMask partnerInstrumentSubTypeMask,
			bool emailNotificationsEnabled, AppropriatenessTest appropriatenessTest,
			ApplicationOptions applicationOptions, EnforcedTradingSafetyFlags enforcedTradingSafetyFlags,
			bool allowAutoTrading, bool allowCopyTrading, AccountSharingType accountSharing, bool allowNettingModeSwitching)
		{
			PartnerId = partnerId;
			PlatformId = platformId;

			PartnerName = partnerName;
			BaseUrl = baseUrl;
			BaseUrlSecure = baseUrlSecure;
			HelpUrl = helpUrl;
			DownloadUrl = downloadUrl;
			AccountBaseUrl = accountBaseUrl;
			PartnerDirectory = partnerDirectory;
			ShowAs = showAs;
			WlpDisclaimerFirstTimeOnly = wlpDisclaimerFirstTimeOnly;
			DefaultLanguageCode = defaultLanguageCode;
			MifidConfiguration = mifidConfiguration;
			PartnerLegalInstruments = partnerLegalInstruments;
			PartnerInstrumentSubTypeMask = partnerInstrumentSubTypeMask;
			EmailNotificationsEnabled = emailNotificationsEnabled;
			AppropriatenessTest = appropriatenessTest;
			ApplicationOptions = applicationOptions;
			EnforcedTradingSafetyFlags = enforcedTradingSafetyFlags;
			AllowAutoTrading = allowAutoTrading;
			AllowCopyTrading = allowCopyTrading;
			AccountSharing = accountSharing;
			AllowNettingModeSwitching = allowNettingModeSwitching;
		}

		/// <summary>
		/// These strings are empty after the parameterless constructor and hold whatever was passed
		/// to the full constructor, null included.
		/// </summary>
		public string BaseUrl { get; private set; }
		public string BaseUrlSecure { get; private set; }
		public string DefaultLanguageCode { get; private set; }
		public string DownloadUrl { get; private set; }
		public string AccountBaseUrl { get; private set; }
		public string HelpUrl { get; private set; }
		public string PartnerDirectory { get; private set; }
		public string PartnerName { get; private set; }
		public string ShowAs { get; private set; }
		public bool WlpDisclaimerFirstTimeOnly { get; private set; }

		public int PartnerId { get; private set; }
		/// <summary>
		/// -1 only comes from the parameterless constructor; the full constructor stores any value
		/// it is given, -1 included.
		/// </summary>
		public int PlatformId { get; private set; }

		public MifidConfigurationFlags MifidConfiguration { get; private set; }

		public InstrumentTypes PartnerLegalInstruments { get; private set; }

		public InstrumentSubTypeMask PartnerInstrumentSubTypeMask { get; private set; }

		public bool EmailNotificationsEnabled { get; private set; }

		public AppropriatenessTest AppropriatenessTest { get; private set; }

		public ApplicationOptions ApplicationOptions { get; private set; }
		public EnforcedTradingSafetyFlags EnforcedTradingSafetyFlags { get; private set; }
		public bool AllowAutoTrading { get; private set; }
		public bool AllowCopyTrading { get; private set; }
		public AccountSharingType AccountSharing { get; private set; }
		public bool AllowNettingModeSwitching { get; private set; }
	}
}
