/*
 * Describes a news subscription filter as nullable text fields, an optional date range and a flag,
 * and converts it to and from a fixed 15-slot array of either objects or strings. ToArray and
 * FromArray keep dates as DateTime values. ToStringArray and FromStringArray write dates as tick
 * counts and blanks as empty strings. Equals and GetHashCode are both built on ToArray, so a field
 * takes part in equality only if it has a slot there. A query with neither date set reports itself
 * as streaming; otherwise it reports itself as historic.
 */
using System;
using System.Globalization;
using System.Text;

namespace News.Common
{
    public class NewsSubscriptionQuery
    {
        #region Asset Prefixes

        public static readonly string AssetForexPrefix = "FX";
        public static readonly string AssetFuturesPrefix = "FU";
        public static readonly string AssetCommoditiesPrefix = "CM";
        public static readonly string AssetExchangePrefix = "EX";

        public static readonly string AssetForexCategory = "CAT/Forex";
        public static readonly string AssetFuturesCategory = "CAT/Futures";
        public static readonly string AssetSharesCategory = "CAT/Shares";
        public static readonly string AssetCfdsCategory = "CAT/CFDs";
        #endregion

        public const char Delimiter = ' ';

        public NewsSubscriptionQuery()
        {
        }

        public NewsSubscriptionQuery(
            Array fromArray)
        {
            FromArray(fromArray);
        }

        /// <summary>
        /// Streaming needs both dates to be null; setting just FromDate or just ToDate already
        /// makes the query Historic.
        /// </summary>
        public NewsSubscriptionType SubscriptionType
        {
            get
            {
                if (FromDate == null && ToDate == null) return NewsSubscriptionType.Streaming;
                return NewsSubscriptionType.Historic;
            }
        }

        public string Filter { get; set; }
        public string SubFilter { get; set; }
        public string Sectors { get; set; }
        public string SectorsExcluded { get; set; }
        public string Subjects { get; set; }
        public string SubjectsExcluded { get; set; }
        public string Countries { get; set; }
        public string CountriesExcluded { get; set; }
        public string Assets { get; set; }
        public string AssetsExcluded { get; set; }
        public string Sources { get; set; }
        public string SourcesExcluded { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public bool ReturnAssetsOnly { get; set; }

        /// <summary>
        /// Compares the ToArray slots one by one, treating null the same as "". GetHashCode does
        /// the same by skipping both null and "" values.
        /// </summary>
        public override bool Equals(object obj)
        {
            NewsSubscriptionQuery query = obj as NewsSubscriptionQuery;

            if (query != null)
            {
                Array queryArray = ToArray();
                Array validationArray = query.ToArray();

                if (queryArray.Length == validationArray.Length)
                {
                    for (int i = 0; i < queryArray.Length; i++)
                    {
                        // The date and flag slots hold boxed values, so object.Equals compares
                        // them by value rather than by reference.
                        if (!object.Equals(queryArray.GetValue(i) ?? "", 
                                validationArray.GetValue(i) ?? ""))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            Array originalArray = ToArray();
            int number = 0;
            foreach (object arrayValue in originalArray)
            {
                // The flag in slot 13 is never null, so it is always mixed in: false hashes to 0
                // and leaves the result as it was, while true flips the lowest bit.
                if (arrayValue != null && !"".Equals(arrayValue))
                {
                    // XOR ignores slot order, so the same value in a different slot hashes alike;
                    // Equals still tells such queries apart.
                    number = number ^ arrayValue.GetHashCode();
                }
            }
            return number;
        }

        public Array ToArray()
        {
            // This slot layout is shared with FromArray, ToStringArray and FromStringArray: 0
            // Filter, 1 FromDate, 2 ToDate, 3 to 7 Countries, Sectors, Subjects, Assets and
            // Sources, 8 to 12 their exclusions in the same order, 13 ReturnAssetsOnly, 14
            // SubFilter. All four methods must change together.
            Array newArray = new object[15];
            newArray.SetValue(Filter, 0);
            newArray.SetValue(FromDate == null ? (object) null : FromDate.Value, 1);
            newArray.SetValue(ToDate == null ? (object) null : ToDate.Value, 2);
            newArray.SetValue(Countries, 3);
            newArray.SetValue(Sectors, 4);
            newArray.SetValue(Subjects, 5);
            newArray.SetValue(Assets, 6);
            newArray.SetValue(Sources, 7);
            newArray.SetValue(CountriesExcluded, 8);
            newArray.SetValue(SectorsExcluded, 9);
            newArray.SetValue(SubjectsExcluded, 10);
            newArray.SetValue(AssetsExcluded, 11);
            newArray.SetValue(SourcesExcluded, 12);
            newArray.SetValue(ReturnAssetsOnly, 13);
            newArray.SetValue(SubFilter, 14);
            return newArray;
        }

        public string[] ToStringArray()
        {
            var newArray = new string[15];
            newArray.SetValue(Filter, 0);
            // Dates become their tick counts as decimal text, which FromStringArray turns back
            // with new DateTime(ticks); DateTime.Kind is not carried across.
            newArray.SetValue(FromDate == null ? null : ((DateTime)FromDate).Ticks.ToString(), 1);
            newArray.SetValue(ToDate == null ? null : ((DateTime)ToDate).Ticks.ToString(), 2);
            newArray.SetValue(Countries, 3);
            newArray.SetValue(Sectors, 4);
            newArray.SetValue(Subjects, 5);
            newArray.SetValue(Assets, 6);
            newArray.SetValue(Sources, 7);
            newArray.SetValue(CountriesExcluded, 8);
            newArray.SetValue(SectorsExcluded, 9);
            newArray.SetValue(SubjectsExcluded, 10);
            newArray.SetValue(AssetsExcluded, 11);
            newArray.SetValue(SourcesExcluded, 12);
            // bool.ToString yields "True" or "False", the forms bool.Parse accepts on the way
            // back.
            newArray.SetValue((ReturnAssetsOnly.ToString()??""), 13);
            newArray.SetValue(SubFilter, 14);
            // Nulls become "" so that callers get 15 non-null strings.
            for (int i = 0; i < newArray.Length; i++ )
            {
                if (newArray[i] == null)
                {
                    newArray[i] = "";
                }
            }
            return newArray;
        }

        public void FromArray(Array originalQueryArray)
        {
            // Copying into a fresh 15-slot array lets null or shorter input leave the missing
            // trailing fields null; input longer than 15 makes CopyTo throw.
            Array queryArray = new object[15];
            if (originalQueryArray != null)
            {
                originalQueryArray.CopyTo(queryArray, 0);
            }

            Filter = (queryArray.GetValue(0) as String);
            // A slot that is not a boxed DateTime, such as tick text, yields null here rather than
            // throwing.
            FromDate = (queryArray.GetValue(1) as DateTime?);
            ToDate = (queryArray.GetValue(2) as DateTime?);
            Countries= (queryArray.GetValue(3) as String );
            Sectors = (queryArray.GetValue(4) as String );
            Subjects= (queryArray.GetValue(5) as String );
            Assets = (queryArray.GetValue(6) as String );
            Sources = (queryArray.GetValue(7) as String );
            CountriesExcluded = (queryArray.GetValue(8) as String );
            SectorsExcluded = (queryArray.GetValue(9) as String );
            SubjectsExcluded = (queryArray.GetValue(10) as String );
            AssetsExcluded = (queryArray.GetValue(11) as String );
            SourcesExcluded = (queryArray.GetValue(12) as String );

            var arrayValue = queryArray.GetValue(13);
            // Slot 13 goes through ToString and bool.Parse, so a bool or the text "True" or
            // "False" in any case works. Other text, including an empty string, throws
            // FormatException.
            ReturnAssetsOnly = (arrayValue == null ? false : bool.Parse(arrayValue.ToString()));
            SubFilter = (queryArray.GetValue(14) as String);
        }

        public void FromStringArray(string[] originalQueryArray)
        {
            var queryArray = new string[15];
            if (originalQueryArray != null)
            {
                originalQueryArray.CopyTo(queryArray, 0);
            }

            // Convert null-and string.empty to null
            for (int i = 0; i < queryArray.Length; i++)
            {
                // Whitespace-only entries count as empty too, so "  " in slot 13 reads as false
                // instead of reaching bool.Parse.
                if (queryArray[i] == null || queryArray[i].Trim().Length == 0) queryArray[i] = null;
            }

            Filter = queryArray[0];
            string fromDateString = queryArray[1];
            // The dates are assigned only when text is present; on an instance loaded before, a
            // blank slot leaves the earlier FromDate or ToDate in place.
            if (fromDateString != null)
            {
                // Ticks are read with the invariant culture to match the plain digits
                // ToStringArray writes; for example, "0" gives DateTime.MinValue.
                FromDate = new DateTime(long.Parse(fromDateString, CultureInfo.InvariantCulture));
            }
            string toDateString = queryArray[2];
            if (toDateString != null)
            {
                ToDate = new DateTime(long.Parse(toDateString, CultureInfo.InvariantCulture));
            }

            Countries = queryArray[3];
            Sectors = queryArray[4];
            Subjects = queryArray[5];
            Assets = queryArray[6];
            Sources = queryArray[7];
            CountriesExcluded = queryArray[8];
            SectorsExcluded = queryArray[9];
            SubjectsExcluded = queryArray[10];
            AssetsExcluded = queryArray[11];
            SourcesExcluded = queryArray[12];
            string returnAssetsOnly = queryArray[13];
            ReturnAssetsOnly = (returnAssetsOnly == null ? false : bool.Parse(returnAssetsOnly));
            SubFilter = queryArray[14];
        }

        public override string ToString()
        {
            Array values = ToArray();
            StringBuilder builder = new StringBuilder();
            builder.Append("Query[");
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0) builder.Append(", ");
                // Null slots append nothing, so a query with only Filter "x" prints x, then empty
                // entries between the commas, with False in slot 13.
                builder.Append(values.GetValue(i));
            }
            builder.Append("]");
            return builder.ToString();
        }
    }
}
