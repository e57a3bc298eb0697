/*
 * Holds news search criteria and compares them field by field. Null and empty strings count as
 * equal, and so do null and empty instrument lists. LoadQuery and SaveQuery map each field to a
 * key built as prefix$Name. Dates are stored as tick strings, and instruments are stored as a
 * count plus numbered entries.
 */
using Dalneza.FrontEnd.ClientStation;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	public class News2Query : IEquatable<News2Query>
	{
		public string SearchTerms { get; set; }
		public string Sectors { get; set; }
		public string Subjects { get; set; }
		public string Countries { get; set; }
		public string Sources { get; set; }
		public DateTime? FromDate { get; set; }
		public DateTime? ToDate { get; set; }
		public List<InstrumentPersistData> Instruments { get; set; }

		#region Other props
		/// <summary>
		/// A query with neither date bound is treated as live.
		/// </summary>
		public bool IsLive => (FromDate == null && ToDate == null);
		/// <summary>
		/// A query is empty when it equals a default instance: every string null or equal to "", no
		/// dates, and no instruments.
		/// </summary>
		public bool IsEmpty => s_EmptyQuery.Equals(this);
		#endregion

		#region Static
		private static readonly News2Query s_EmptyQuery = new News2Query();

		internal const char Delimiter = ' ';

		private const string PersistKeySearchTerms = "SearchTerms";
		private const string PersistKeySectors = "Sectors";
		private const string PersistKeySubjects = "Subjects";
		private const string PersistKeyCountries = "Countries";
		private const string PersistKeySources = "Sources";
		private const string PersistKeyFromDate = "FromDate";
		private const string PersistKeyToDate = "ToDate";
		private const string PersistKeyInstrumentCount = "InstrumentCount";
		private const string PersistKeyInstrument = "Instrument";

		/// <summary>
		/// Instruments is copied by reference, so the clone and the source share one list, and
		/// changes to its items show in both.
		/// </summary>
		public News2Query Clone()
		{
			News2Query query = new News2Query();
			query.SearchTerms = SearchTerms;
			query.Sectors = Sectors;
			query.Subjects = Subjects;
			query.Countries = Countries;
			query.Sources = Sources;
			query.Instruments = Instruments;
			query.FromDate = FromDate;
			query.ToDate = ToDate;
			return query;
		}

		/// <summary>
		/// Two nulls are equal, a single null is unequal, and otherwise Equals decides.
		/// ReferenceEquals is used so these checks do not recurse into the operator.
		/// </summary>
		public static bool operator ==(News2Query left, News2Query right)
		{
			if (ReferenceEquals(right, null))
			{
				return ReferenceEquals(left, null);
			}
			else
			{
				if (ReferenceEquals(left, null))
				{
					return false;
				}
				else
				{
					return left.Equals(right);
				}
			}
		}
		public static bool operator !=(News2Query left, News2Query right)
		{
			if (ReferenceEquals(right, null))
			{
				return !ReferenceEquals(left, null);
			}
			if (ReferenceEquals(left, null))
			{
				return true;
			}
			return !left.Equals(right);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as News2Query);
		}

		/// <summary>
		/// Strings are compared with null treated as "". Instrument lists must match in count and
		/// order, compared item by item. A null list against a non-empty list, or any mismatch,
		/// falls through to false.
		/// </summary>
		public bool Equals(News2Query other)
		{
			if (other != null)
			{
				if (StringHelper.AreEqual(SearchTerms ?? "", other.SearchTerms ?? ""))
				{
					if (StringHelper.AreEqual(Sectors ?? "", other.Sectors ?? ""))
					{
						if (StringHelper.AreEqual(Subjects ?? "", other.Subjects ?? ""))
						{
							if (StringHelper.AreEqual(Countries ?? "", other.Countries ?? ""))
							{
								if (StringHelper.AreEqual(Sources ?? "", other.Sources ?? ""))
								{
									if (FromDate == other.FromDate)
									{
										if (ToDate == other.ToDate)
										{
											if ((Instruments == null || Instruments.Count == 0)
												&& (other.Instruments == null || other.Instruments.Count == 0))
											{
												return true;
											}
											else if (Instruments != null && other.Instruments != null
												&& Instruments.Count == other.Instruments.Count)
											{
												for (int i = 0; i < Instruments.Count; i++)
												{
													if (!Instruments[i].Equals(other.Instruments[i]))
													{
														return false;
													}
												}
												return true;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Every query returns the same hash, which stays consistent with the loose Equals.
		/// Hash-based collections then place all queries in one bucket and compare with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return 1;
		}

		/// <summary>
		/// With prefix "Q1", keys read include "Q1$Sectors" and "Q1$Instrument0". Absent entries
		/// are skipped, so the list can be shorter than the stored count. A count of 0 leaves
		/// Instruments null. Dates must be invariant-culture tick numbers, or long.Parse throws.
		/// </summary>
		public static News2Query LoadQuery(IPersistedDataGetter data, string persistKeyPrefix)
		{
			News2Query query = new News2Query();
			query.SearchTerms = data.GetValue(persistKeyPrefix + '$' + PersistKeySearchTerms, (string)null);
			query.Sectors = data.GetValue(persistKeyPrefix + '$' + PersistKeySectors, (string)null);
			query.Subjects = data.GetValue(persistKeyPrefix + '$' + PersistKeySubjects, (string)null);
			query.Countries = data.GetValue(persistKeyPrefix + '$' + PersistKeyCountries, (string)null);
			query.Sources = data.GetValue(persistKeyPrefix + '$' + PersistKeySources, (string)null);
			string val = data.GetValue(persistKeyPrefix + '$' + PersistKeyFromDate, (string)null);
			if (val != null)
			{
				query.FromDate = new DateTime(long.Parse(val, System.Globalization.CultureInfo.InvariantCulture));
			}
			val = data.GetValue(persistKeyPrefix + '$' + PersistKeyToDate, (string)null);
			if (val != null)
			{
				query.ToDate = new DateTime(long.Parse(val, System.Globalization.CultureInfo.InvariantCulture));
			}
			int count = data.GetValue(persistKeyPrefix + '$' + PersistKeyInstrumentCount, 0);
			if (count > 0)
			{
				query.Instruments = new List<InstrumentPersistData>();
				for (int i = 0; i < count; i++)
				{
					var persistInst = data.GetValue(persistKeyPrefix + '$' + PersistKeyInstrument + i, (InstrumentPersistData)null);
					if (persistInst != null)
					{
						query.Instruments.Add(persistInst);
					}
				}
			}
			return query;
		}
		/// <summary>
		/// Absent dates are written as null so LoadQuery leaves them unset. Instruments are written
		/// under indexes 0 to count-1 after the count.
		/// </summary>
		public void SaveQuery(IPersistedDataSetter data, string persistKeyPrefix)
		{
			data.SetValue(persistKeyPrefix + '$' + PersistKeySearchTerms, SearchTerms);
			data.SetValue(persistKeyPrefix + '$' + PersistKeySectors, Sectors);
			data.SetValue(persistKeyPrefix + '$' + PersistKeySubjects, Subjects);
			data.SetValue(persistKeyPrefix + '$' + PersistKeyCountries, Countries);
			data.SetValue(persistKeyPrefix + '$' + PersistKeySources, Sources);
			data.SetValue(persistKeyPrefix + '$' + PersistKeyFromDate, FromDate == null ? null : FromDate.Value.Ticks.ToString());
			data.SetValue(persistKeyPrefix + '$' + PersistKeyToDate, ToDate == null ? null : ToDate.Value.Ticks.ToString());
			int count = Instruments == null ? 0 : Instruments.Count;
			data.SetValue(persistKeyPrefix + '$' + PersistKeyInstrumentCount, count);
			for (int i = 0; i < count; i++)
			{
				data.SetValue(persistKeyPrefix + '$' + PersistKeyInstrument + i, Instruments[i]);
			}
		}

		#endregion
	}
}
