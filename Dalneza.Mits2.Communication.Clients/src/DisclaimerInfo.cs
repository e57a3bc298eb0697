/*
 * Builds one disclaimer record from a server data row, or leaves an empty one for callers to fill
 * through the settable properties. The row constructor reads each property from the column named
 * in the nested DisclaimerDataColumns class and supplies a fallback for each read. ToString gives
 * a short summary that reports the title and body lengths instead of their text.
 */
using System;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;
using static Dalneza.Mits2.Communication.Logger;

namespace Dalneza.Mits2.Communication.Clients
{
	public class DisclaimerInfo : IDisclaimerInfo
	{
		#region Constructors
		/// <summary>
		/// Leaves every property at its type default, so DisclaimerId is 0 here rather than the -1
		/// that the row constructor falls back to, and the nullable properties stay null.
		/// </summary>
		public DisclaimerInfo()
		{}

		public DisclaimerInfo(IDataRow row)
		{
			// A null row is rejected up front so that no partially filled record is built.
			if (row == null)
				throw new ArgumentNullException(nameof(row));

			DisclaimerId = row.SafeGetValue<int>(DisclaimerDataColumns.DisclaimerId, -1);
			// RowId orders the rows of one disclaimer whose body arrives split across several
			// rows; DisclaimerSystem appends the bodies of rows above 0 to the row with RowId 0,
			// so a row that falls back to 0 is treated as the head row.
			RowId = row.SafeGetValue<int>(DisclaimerDataColumns.RowId, 0);
			// The enum reads fall back to Undefined, so after this constructor LegalInstruments
			// and InstrumentSubTypeMask hold a value, even though their properties are nullable.
			DisclaimerType = row.SafeGetEnumValue<DisclaimerTypes>(DisclaimerDataColumns.DisclaimerTypeId, DisclaimerTypes.Undefined);
			DisclaimerKey = row.SafeGetValue<string>(DisclaimerDataColumns.DisclaimerKey);
			LegalInstruments = row.SafeGetEnumValue<InstrumentTypes>(DisclaimerDataColumns.LegalInstruments, InstrumentTypes.Undefined);
			InstrumentSubTypeMask = row.SafeGetEnumValue<InstrumentSubTypeMask>(DisclaimerDataColumns.InstrumentSubTypeMask, Communication.Enums.InstrumentSubTypeMask.Undefined);
			// The server may send either ShowAllways (original misspelled name) or ShowAlways (corrected name).
			// Reading ShowAlways overrides the legacy misspelled value when present.
			ShowAlways = row.SafeGetValue<bool>(DisclaimerDataColumns.ShowAllways_MISSPELLED, false);
			// These two reads must stay in this order, because the corrected column takes the
			// misspelled column's result as its fallback; swapping them would let the legacy value
			// win.
			ShowAlways = row.SafeGetValue<bool>(DisclaimerDataColumns.ShowAlways, ShowAlways);
			ShowCount = row.SafeGetValue<int>(DisclaimerDataColumns.ShowCount, 0);
			Counted = row.SafeGetValue<int>(DisclaimerDataColumns.Counted, 0);
			// A null fallback keeps a missing sequence number apart from 0; DisclaimerSystem sorts
			// null sequence numbers after all others.
			SequenceNo = row.SafeGetValue<int?>(DisclaimerDataColumns.SequenceNo, null);
			ExposureIncreaseOnly = row.SafeGetValue<bool?>(DisclaimerDataColumns.ExposureIncreaseOnly, null);
			MiFIDConfiguration = row.SafeGetEnumValue<Enums.DisclaimerMiFidConfiguration>(DisclaimerDataColumns.MiFIDConfiguration, Enums.DisclaimerMiFidConfiguration.Nothing);
			LanguageCode = row.SafeGetValue<string>(DisclaimerDataColumns.LanguageCode);
			Title = row.SafeGetValue<string>(DisclaimerDataColumns.Title);
			Body = row.SafeGetValue<string>(DisclaimerDataColumns.Body);
			Version = row.SafeGetValue<int>(DisclaimerDataColumns.Version, 0);
			Revision = row.SafeGetValue<int>(DisclaimerDataColumns.Revision, 0);
		}
		#endregion Constructors

		#region Public properties
		public int DisclaimerId { get; set; }
		public int RowId { get; set; }
		public DisclaimerTypes DisclaimerType { get; set; }
		public string DisclaimerKey { get; set; }
		public InstrumentTypes? LegalInstruments { get; set; }
		public InstrumentSubTypeMask? InstrumentSubTypeMask { get; set; }
		public bool ShowAlways { get; set; }
		public bool? ExposureIncreaseOnly { get; set; }
		public int? SequenceNo { get; set; }
		public Enums.DisclaimerMiFidConfiguration? MiFIDConfiguration { get; set; }
		public int? ShowCount { get; set; }
		public int? Counted { get; set; }
		public string LanguageCode { get; set; }
		public string Title { get; set; }
		public string Body { get; set; }
		public int Version { get; set; }
		public int Revision { get; set; }
		#endregion Public properties

		#region Public methods
		public override string ToString()
		{
			// Null-conditional lengths format as empty text, so a disclaimer with no title and a
			// 12-character body prints "title/body lengths=/12".
			return string.Format("id={0}, type={1}, key='{2}', LegalInstruments={3}, title/body lengths={4}/{5}",
								DisclaimerId, DisclaimerType, DisclaimerKey, LegalInstruments, Title?.Length, Body?.Length);
		}
		#endregion Public methods

		internal static class DisclaimerDataColumns
		{
			public const string DisclaimerId = "DisclaimerId";
			public const string RowId = "RowId";
			public const string DisclaimerTypeId = "DisclaimerTypeId";
			public const string DisclaimerKey = "DisclaimerKey";
			public const string LegalInstruments = "LegalInstruments";
			public const string InstrumentSubTypeMask = "InstrumentSubTypeMask";
			/// <summary>
			/// Original column name, kept for backward compatibility with servers that send the misspelled name.
			/// </summary>
			public const string ShowAllways_MISSPELLED = "ShowAllways";
			/// <summary>
			/// Corrected column name. When present, it overrides <see cref="ShowAllways_MISSPELLED"/>.
			/// </summary>
			public const string ShowAlways = "ShowAlways";
			public const string ShowCount = "ShowCount";
			public const string Counted = "Counted";
			public const string SequenceNo = "SequenceNo";
			public const string ExposureIncreaseOnly = "ExposureIncreaseOnly";
			/// <summary>
			/// The property is MiFIDConfiguration, but the column it is read from is named "MiFID".
			/// </summary>
			public const string MiFIDConfiguration = "MiFID";
			public const string LanguageCode = "LanguageCode";
			public const string Title = "Title";
			public const string Body = "Body";
			public const string Version = "Version";
			public const string Revision = "Revision";
		}
	}
}
