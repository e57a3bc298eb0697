/*
 * Builds language entries from data rows, trimming code and description, and gathers them in a
 * list that can be sealed into a read-only copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Language code and description
	/// </summary>
	[DebuggerDisplay("{LanguageCode}")]
	public sealed class LanguageInfo
	{
		public LanguageInfo(IDataRow row)
		{
			// The empty default and the null check mean LanguageCode is never null, and
			// surrounding spaces are removed.
			string languageCode = DataHelper.SafeGetValue(row, "LanguageCode", "");
			LanguageCode = (languageCode != null) ? languageCode.Trim() : "";

			// Same defaulting and trimming; for example " English " becomes "English".
			string description = DataHelper.SafeGetValue(row, "Description", "");
			Description = (description != null) ? description.Trim() : "";
		}

		public string LanguageCode
		{
			get;
			// Set only in the constructor, so an entry does not change after creation.
			private set;
		}
		public string Description
		{
			get;
			private set;
		}
	}

	//======================================================================
	/// <summary>
	/// Read only collection for Dalneza.Mits2.Communication.Clients.LanguageInfo
	/// </summary>
	public sealed class LanguageInfoList : ListBase<LanguageInfo>
	{
		public LanguageInfoList()
		{
		}

		public LanguageInfoList(int capacity) : base(capacity)
		{
		}

		public LanguageInfoList(IEnumerable<LanguageInfo> source) : base(source)
		{
		}

		public LanguageInfoList AsReadOnly()
		{
			if (IsReadOnly)
			{
				return this;
			}
			LanguageInfoList result = new LanguageInfoList(this);
			result.MakeReadOnly();
			return result;
		}
	}
}
