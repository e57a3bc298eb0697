/*
 * Holds 27 upper-case string names for the data types an algorithmic order parameter can have.
 * Each value is its member name written in capitals, for example UtcTimestamp is "UTCTIMESTAMP".
 * Because these are strings, they have the same type as
 * IAlgorithmicOrderParameterConfiguration.DataType, so they can be compared directly with it.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    /// <summary>
    /// These are const, so callers compile the values in and can use them as case labels in a
    /// switch on a string. Changing a value therefore means rebuilding every caller. Comparison
    /// with == is ordinal and case-sensitive, so "int" does not equal Int.
    /// </summary>
    public static class AlgorithmicOrderParameterDataType
    {
        public const string Int = "INT";
        public const string Length = "LENGTH";
        public const string NumInGroup = "NUMINGROUP";
        public const string SeqNum = "SEQNUM";
        public const string TagNum = "TAGNUM";
        public const string DayOfMonth = "DAYOFMONTH";
        public const string Float = "FLOAT";
        public const string Qty = "QTY";
        public const string Price = "PRICE";
        public const string PriceOffset = "PRICEOFFSET";
        public const string Amt = "AMT";
        public const string Percentage = "PERCENTAGE";
        public const string Char = "CHAR";
        public const string Boolean = "BOOLEAN";
        public const string String = "STRING";
        public const string MultipleStringValue = "MULTIPLESTRINGVALUE";
        public const string Country = "COUNTRY";
        public const string Currency = "CURRENCY";
        public const string Exchange = "EXCHANGE";
        public const string MonthYear = "MONTHYEAR";
        public const string UtcTimestamp = "UTCTIMESTAMP";
        public const string UtcTimeOnly = "UTCTIMEONLY";
        public const string UtcDate = "UTCDATE";
        public const string UtcDateOnly = "UTCDATEONLY";
        public const string LocalMktDate = "LOCALMKTDATE";
        public const string MultipleCharValue = "MULTIPLECHARVALUE";
        public const string Data = "DATA";
    }
}
