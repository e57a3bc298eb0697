/*
 * Defines record types for algorithmic order strategies, their meta parameters, meta parameter
 * data types, value keys, valid values and each client's enabled instrument types. Each record
 * derives from AlgorithmicOrderInfo<T> and overrides DoGetHashCode, Equals(T) and CompareTo so
 * that identity rests on key fields only, never on descriptive ones. Most records nest a static
 * class of string constants naming the column for each property. Integer keys are ordered by
 * subtracting them, two-part keys compare the first part and then the second, and a null argument
 * to CompareTo yields -1.
 */
using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    #region AlgorithmicOrderStrategyInfo

    /// <summary>
    /// Identity rests on AlgorithmicOrderStrategyId alone: DoGetHashCode, Equals and CompareTo read
    /// only that field, so two instances with the same id but different names, flags or amounts
    /// count as equal and sort side by side.
    /// </summary>
    [DebuggerDisplay( "ID={AlgorithmicOrderStrategyId} {ShortName}" )]
    public sealed class AlgorithmicOrderStrategyInfo : AlgorithmicOrderInfo<AlgorithmicOrderStrategyInfo>
    {
        /// <summary>
        /// Several column names differ from their property names, such as
        /// AlgorithmicOrderStrategyId to "AlgoOrderStrategyId" and MinAmountUSD to "MinAmountUsd",
        /// so a property name cannot stand in for its column name.
        /// </summary>
        public static class AlgorithmicOrderStrategyCacheColumns
        {
            public const string AlgorithmicOrderStrategyId = "AlgoOrderStrategyId";
            public const string Name = "Name";
            public const string ShortName = "ShortName";
            public const string Description = "Description";
            public const string BrokerId = "BrokerId";
            public const string FixTargetStrategy = "FixTargetStrategy";
            public const string MinAmountUSD = "MinAmountUsd";
            public const string IsClientEnabled = "IsClientEnabled";
            public const string IsActive = "IsActive";
            public const string InstrumentTypes = "InstrumentTypes";
            public const string AlgorithmicOrderStrategyGroupId = "AlgoOrderStrategyGroupId";
            public const string ClientTypeId = "ClientTypeId";
            public const string AccountType = "AccountType";
        }

        public int AlgorithmicOrderStrategyId { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Description { get; set; }
        public int BrokerId { get; set; }
        public int FixTargetStrategy { get; set; }
        public double MinAmountUSD { get; set; }
        public bool IsClientEnabled { get; set; }
        public bool IsActive { get; set; }
        public int InstrumentTypes { get; set; }
        public int? AlgorithmicOrderStrategyGroupId { get; set; }
        public int? ClientTypeId { get; set; }
        public int? AccountType { get; set; }

        public override int DoGetHashCode()
        {
            return AlgorithmicOrderStrategyId.GetHashCode();
        }

        /// <summary>
        /// Checks for null first, then takes reference identity as a shortcut, and only then
        /// compares ids. A null argument therefore gives false rather than an exception.
        /// </summary>
        public override bool Equals( AlgorithmicOrderStrategyInfo other )
        {
            if ( ReferenceEquals( other, null ) )
            {
                return false;
            }
            else if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            else
            {
                return AlgorithmicOrderStrategyId == other.AlgorithmicOrderStrategyId;
            }
        }

        /// <summary>
        /// Returns the difference of the ids, so only its sign carries meaning. For example, ids 7
        /// and 3 give 4, so this instance sorts after the other. A null argument gives -1, which
        /// places this instance before null.
        /// </summary>
        public override int CompareTo( AlgorithmicOrderStrategyInfo other )
        {
            if ( ( other == null ) == false )
            {
                return AlgorithmicOrderStrategyId - other.AlgorithmicOrderStrategyId;
            }
            else
            {
                return -1;
            }
        }
    }

    #endregion

    #region AlgorithmicOrderEnabledInstrumentTypeInfo

    /// <summary>
    /// Equality, hashing and ordering use ClientId only, so two entries for the same client with
    /// different masks count as equal.
    /// </summary>
    [DebuggerDisplay( "ClientID={ClientId} InstrumentTypesMask={InstrumentTypesMask}" )]
    public sealed class AlgorithmicOrderEnabledInstrumentTypeInfo : AlgorithmicOrderInfo<AlgorithmicOrderEnabledInstrumentTypeInfo>
    {
        /// <summary>
        /// Client Id
        /// </summary>
        public int ClientId { get; private set; }

        /// <summary>
        /// AlgorithmicOrder Enabled instrument Types.
        /// InstrumentTypes bit field.
        /// </summary>
        public InstrumentTypes InstrumentTypesMask { get; private set; }

        /// <summary>
        /// Takes the mask as a raw int and casts it to InstrumentTypes without a check, so any bit
        /// combination is stored as given, including bits the enum does not define.
        /// </summary>
        public AlgorithmicOrderEnabledInstrumentTypeInfo( int clientId, int instrumentTypesMask )
        {
            ClientId = clientId;
            InstrumentTypesMask = (InstrumentTypes)instrumentTypesMask;
        }

        public override int DoGetHashCode()
        {
            return ClientId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderEnabledInstrumentTypeInfo other )
        {
            if ( ReferenceEquals( other, null ) )
            {
                return false;
            }
            else if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            else
            {
                return ClientId == other.ClientId;
            }
        }

        public override int CompareTo( AlgorithmicOrderEnabledInstrumentTypeInfo other )
        {
            if ( ( other == null ) == false )
            {
                return ClientId - other.ClientId;
            }
            else
            {
                return -1;
            }
        }
    }

    #endregion

    #region AlgorithmicOrderMetaParameterInfo

    /// <summary>
    /// Identified by MetaParameterId. DataType, Name and Description play no part in equality,
    /// hashing or ordering.
    /// </summary>
    public sealed class AlgorithmicOrderMetaParameterInfo : AlgorithmicOrderInfo<AlgorithmicOrderMetaParameterInfo>
    {
        /// <summary>
        /// Unlike the strategy columns, each of these column names matches its property name
        /// exactly.
        /// </summary>
        public static class AlgorithmicOrderMetaParameterCacheColumns
        {
            public const string MetaParameterId = "MetaParameterId";
            public const string DataType = "DataType";
            public const string Name = "Name";
            public const string Description = "Description";
        }

        public int MetaParameterId { get; set; }
        public string DataType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public override int DoGetHashCode()
        {
            return MetaParameterId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderMetaParameterInfo other )
        {
            if ( ReferenceEquals( other, null ) )
            {
                return false;
            }
            else if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            else
            {
                return MetaParameterId == other.MetaParameterId;
            }
        }

        public override int CompareTo( AlgorithmicOrderMetaParameterInfo other )
        {
            if ( ( other == null ) == false )
            {
                return MetaParameterId - other.MetaParameterId;
            }

            return -1;
        }
    }

    #endregion

    #region AlgorithmicOrderMetaParameterStrategy

    /// <summary>
    /// Keyed by the pair MetaParameterId and AlgorithmicOrderStrategyId. The nullable minimum and
    /// maximum bounds take no part in equality, hashing or ordering.
    /// </summary>
    public sealed class AlgorithmicOrderMetaParameterStrategyInfo : AlgorithmicOrderInfo<AlgorithmicOrderMetaParameterStrategyInfo>
    {
        public static class AlgorithmicOrderMetaParameterStrategyCacheColumns
        {
            public const string MetaParameterId = "MetaParameterId";
            public const string AlgorithmicOrderStrategyId = "AlgoOrderStrategyId";
            public const string MinFloatValue = "MinFloatValue";
            public const string MaxFloatValue = "MaxFloatValue";
            public const string MinDateTimeValue = "MinDateTimeValue";
            public const string MaxDateTimeValue = "MaxDateTimeValue";
        }

        public int MetaParameterId { get; set; }
        public int AlgorithmicOrderStrategyId { get; set; }
        public double? MinFloatValue { get; set; }
        public double? MaxFloatValue { get; set; }
        public DateTime? MinDateTimeValue { get; set; }
        public DateTime? MaxDateTimeValue { get; set; }

        /// <summary>
        /// Combines both key parts with XOR. Because an int hashes to its own value, the pairs
        /// (3,5) and (5,3) both hash to 6. Equals still tells them apart, and equal pairs always
        /// hash alike.
        /// </summary>
        public override int DoGetHashCode()
        {
            return MetaParameterId.GetHashCode() ^ AlgorithmicOrderStrategyId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderMetaParameterStrategyInfo other )
        {
            if ( ReferenceEquals( other, null ) )
            {
                return false;
            }
            else if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            else
            {
                return MetaParameterId == other.MetaParameterId &&
                    AlgorithmicOrderStrategyId == other.AlgorithmicOrderStrategyId;
            }
        }

        /// <summary>
        /// Orders by MetaParameterId first and uses AlgorithmicOrderStrategyId only to break ties.
        /// For example, (2,9) against (2,4) gives 0 on the first key and then 5, so this instance
        /// sorts after the other.
        /// </summary>
        public override int CompareTo( AlgorithmicOrderMetaParameterStrategyInfo other )
        {
            // Preset to -1 so that a null argument falls straight through to the return.
            var result = -1;
            if ( other != null )
            {
                // MetaParameterId and AlgorithmicOrderStrategyId compound is the primarykey
                result = MetaParameterId - other.MetaParameterId;
                if ( result == 0 )
                {
                    result = AlgorithmicOrderStrategyId - other.AlgorithmicOrderStrategyId;
                }
            }

            return result;
        }
    }

    #endregion

    #region AlgorithmicOrderMetaParameterTypeInfo

    /// <summary>
    /// Has no numeric key: DataType is the main identity and Description the secondary one.
    /// DoGetHashCode and Equals call instance methods on DataType, so DataType must be set before
    /// an instance is hashed or compared for equality.
    /// </summary>
    public sealed class AlgorithmicOrderMetaParameterTypeInfo : AlgorithmicOrderInfo<AlgorithmicOrderMetaParameterTypeInfo>
    {
        public static class AlgorithmicOrderMetaParameterTypeCacheColumns
        {
            public const string DataType = "DataType";
            public const string Description = "Description";
        }

        public string DataType { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Mixes in Description only when it is non-empty, so null and empty descriptions hash
        /// alike. This agrees with Equals, which treats null and empty as the same.
        /// </summary>
        public override int DoGetHashCode()
        {
            var result = DataType.GetHashCode();
            if ( !string.IsNullOrEmpty( Description ) )
            {
                result = result ^ Description.GetHashCode();
            }

            return result;
        }

        public override bool Equals( AlgorithmicOrderMetaParameterTypeInfo other )
        {
            if ( ReferenceEquals( other, null ) )
            {
                return false;
            }
            else if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            else
            {
                // The comparison is an invariant-culture string comparison on DataType.
                // Description is always compared, with null treated the same as empty.
                var result = DataType.Equals( other.DataType, StringComparison.InvariantCulture );
                if ( result )
                {
                    result = ( Description ?? string.Empty ).Equals( other.Description ?? string.Empty, StringComparison.InvariantCulture );
                }

                return result;
            }
        }

        /// <summary>
        /// Uses ordinal string comparison, and compares Description only when this instance's
        /// Description is non-empty. With equal DataType and a null or empty Description here, the
        /// result is 0 whatever the other's Description holds. The reverse call, made from the
        /// instance whose Description is set, compares it against the other's empty or null value
        /// and gives a non-zero result.
        /// </summary>
        public override int CompareTo( AlgorithmicOrderMetaParameterTypeInfo other )
        {
            var result = -1;
            if ( other != null )
            {
                result = string.CompareOrdinal( DataType, other.DataType );
                if ( result == 0 && !string.IsNullOrEmpty( Description ) )
                {
                    result = string.CompareOrdinal( Description, other.Description );
                }
            }

            return result;
        }
    }

    #endregion

    #region AlgorithmicOrderMetaParameterValueKeyInfo

    /// <summary>
    /// Identified by KeyId alone. MetaParameterId and Description are ignored by equality, hashing
    /// and ordering.
    /// </summary>
    public sealed class AlgorithmicOrderMetaParameterValueKeyInfo : AlgorithmicOrderInfo<AlgorithmicOrderMetaParameterValueKeyInfo>
    {
        public static class AlgorithmicOrderMetaParameterValueKeyCacheColumns
        {
            public const string KeyId = "KeyId";
            public const string MetaParameterId = "MetaParameterId";
            public const string Description = "Description";
        }

        public int KeyId { get; set; }
        public int MetaParameterId { get; set; }
        public string Description { get; set; }

        public override int DoGetHashCode()
        {
            return KeyId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderMetaParameterValueKeyInfo other )
        {
            if ( ReferenceEquals( other, null ) )
            {
                return false;
            }
            else if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            else
            {
                return KeyId == other.KeyId;
            }
        }

        public override int CompareTo( AlgorithmicOrderMetaParameterValueKeyInfo other )
        {
            if ( !( other == null ) )
            {
                return KeyId - other.KeyId;
            }

            return -1;
        }
    }

    #endregion

    #region AlgorithmicOrderValidMetaParameterValueInfo

    /// <summary>
    /// Keyed by MetaParametersId and AlgorithmicOrderStrategyId. ValueKeyId and Value are ignored,
    /// so two rows for the same pair with different values are equal and hash alike.
    /// </summary>
    public sealed class AlgorithmicOrderValidMetaParameterValueInfo : AlgorithmicOrderInfo<AlgorithmicOrderValidMetaParameterValueInfo>
    {
        public static class AlgorithmicOrderValidMetaParameterValueCacheColumns
        {
            public const string MetaParametersId = "MetaParametersId";
            public const string AlgorithmicOrderStrategyId = "AlgoOrderStrategyId";
            public const string ValueKeyId = "ValueKeyId";
            public const string Value = "Value";
        }

        public int MetaParametersId { get; set; }
        public int AlgorithmicOrderStrategyId { get; set; }
        public int? ValueKeyId { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// XOR of the two key parts, so, as in the strategy meta parameter record, swapped pairs
        /// share a hash while Equals separates them.
        /// </summary>
        public override int DoGetHashCode()
        {
            return MetaParametersId.GetHashCode() ^ AlgorithmicOrderStrategyId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderValidMetaParameterValueInfo other )
        {
            if ( ReferenceEquals( other, null ) )
            {
                return false;
            }
            else if ( ReferenceEquals( this, other ) )
            {
                return true;
            }
            else
            {
                return MetaParametersId == other.MetaParametersId &&
                    AlgorithmicOrderStrategyId == other.AlgorithmicOrderStrategyId;
            }
        }

        /// <summary>
        /// Returns -1 at once for null, then follows the key order: MetaParametersId first, and
        /// AlgorithmicOrderStrategyId only when the first parts tie.
        /// </summary>
        public override int CompareTo( AlgorithmicOrderValidMetaParameterValueInfo other )
        {
            if ( other == null )
            {
                return -1;
            }

            var result = MetaParametersId - other.MetaParametersId;
            if ( result == 0 )
            {
                result = AlgorithmicOrderStrategyId - other.AlgorithmicOrderStrategyId;
            }

            return result;
        }
    }

    #endregion
}
