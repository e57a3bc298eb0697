using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    #region AlgorithmicOrderStrategyGroupInfo

    /// <summary>
    /// Strategy group information containing its name and the monitoring order type.
    /// </summary>
    [DebuggerDisplay( "ID={Id} {Name}" )]
    public sealed class AlgorithmicOrderStrategyGroupInfo : AlgorithmicOrderInfo<AlgorithmicOrderStrategyGroupInfo>
    {
        /// <summary>
        /// These are the row column names this type is mapped from. Changing one changes which
        /// column is read.
        /// </summary>
        public static class AlgorithmicOrderStrategyGroupRowColumns
        {
            public const string Id = "Id";
            public const string Name = "Name";
            public const string Description = "Description";
            public const string MonitorAsOrderType = "MonitorAsOrderType";
            public const string SupportedDurations = "SupportedDurations";
        }

        /// <summary>
        /// Gets the strategy group id.
        /// </summary>
        /// <value>The strategy group id.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets the order type used for displaing in order blotters and order reports.
        /// </summary>
        /// <value>Gets the type of the order.</value>
        public OrderType MonitorAsOrderType { get; set; }

        /// <summary>
        /// Gets the supported durations.
        /// </summary>
        /// <value>The supported durations.</value>
        public DurationType[] SupportedDurations { get; set; }

        public override int DoGetHashCode()
        {
            // The hash uses only the group id, matching Equals.
            return Id.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderStrategyGroupInfo other )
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
                // Name, description, order type and durations are ignored, so groups are the same
                // whenever their ids match.
                return Id == other.Id;
            }
        }

        public override int CompareTo( AlgorithmicOrderStrategyGroupInfo other )
        {
            if ( ( other == null ) == false )
            {
                // The ordering is by id difference. For example, group 2 against group 6 gives -4.
                return Id - other.Id;
            }
            else
            {
                // A null argument sorts after this instance.
                return -1;
            }
        }
    }

    #endregion

    #region AlgorithmicOrderStrategyExchangeInfo

    /// <summary>
    /// Exchange information for a particular strategy defining whethre it runs on exchange.
    /// </summary>
    [DebuggerDisplay( "AlgorithmicOrderStrategyId={AlgorithmicOrderStrategyId} ShortTradeEnabled={ShortTradeEnabled} {Name}" )]
    public sealed class AlgorithmicOrderStrategyExchangeInfo : AlgorithmicOrderInfo<AlgorithmicOrderStrategyExchangeInfo>
    {
        /// <summary>
        /// These are the row column names used to map strategy exchange rows.
        /// </summary>
        public static class AlgorithmicOrderStrategyExchangeRowColumns
        {
            public const string AlgorithmicOrderStrategyId = "AlgoOrderStrategyId";
            public const string ShortTradeEnabled = "ShortTradeEnabled";
            public const string Name = "Name";
        }

        /// <summary>
        /// Gets the AlgoOrderStrategy Id.
        /// </summary>
        /// <value>The id.</value>
        public int AlgorithmicOrderStrategyId { get; set; }

        /// <summary>
        /// Gets a value indicating whether this 'ShortTrade' is enabled, indicating the exchange this AOS takes orders on.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if 'ShortTrade' is enabled otherwise, <c>false</c>.
        /// </value>
        public bool ShortTradeEnabled { get; set; }

        /// <summary>
        /// Gets the name of the AlgoOrderStrategy.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        public override int DoGetHashCode()
        {
            // The hash uses only the strategy id, consistent with Equals.
            return AlgorithmicOrderStrategyId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderStrategyExchangeInfo other )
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
                // ShortTradeEnabled and Name do not take part in identity.
                return AlgorithmicOrderStrategyId == other.AlgorithmicOrderStrategyId;
            }
        }

        public override int CompareTo( AlgorithmicOrderStrategyExchangeInfo other )
        {
            if ( ( other == null ) == false )
            {
                // The ordering is by strategy id difference, and null yields -1.
                return AlgorithmicOrderStrategyId - other.AlgorithmicOrderStrategyId;
            }
            else
            {
                return -1;
            }
        }
    }

    #endregion

    #region AlgorithmicOrderParameterInfo

    /// <summary>
    /// This class describes one strategy parameter. Identity is ParameterId alone, even though
    /// AlgorithmicOrderStrategyId is also stored.
    /// </summary>
    [DebuggerDisplay( "ParameterId={ParameterId} AlgorithmicOrderStrategyId={AlgorithmicOrderStrategyId} TagId={TagId} IsMandatory={IsMandatory} ConstValue={ConstValue} {DisplayName}" )]
    public sealed class AlgorithmicOrderParameterInfo : AlgorithmicOrderInfo<AlgorithmicOrderParameterInfo>
    {
        /// <summary>
        /// The MetaParameterId column name keeps its own capitalisation, "MetaParameterID", which
        /// differs from the property name.
        /// </summary>
        public static class AlgorithmicOrderParameterRowColumns
        {
            public const string ParameterId = "ParameterId";
            public const string AlgorithmicOrderStrategyId = "AlgoOrderStrategyId";
            public const string TagId = "TagId";
            public const string DisplayName = "DisplayName";
            public const string Description = "Description";
            public const string ConstValue = "ConstValue";
            public const string IsMandatory = "IsMandatory";
            public const string IsActive = "IsActive";
            public const string NeedsToBeFactored = "NeedsToBeFactored";
            public const string MetaParameterId = "MetaParameterID";
        }
        /// <summary>
        /// Gets the parameter id.
        /// </summary>
        /// <value>The parameter id.</value>
        public int ParameterId { get; set; }

        /// <summary>
        /// Gets the AlgoOrder strategy id.
        /// </summary>
        /// <value>The AlgoOrder strategy id.</value>
        public int AlgorithmicOrderStrategyId { get; set; }

        /// <summary>
        /// Gets the tag id.
        /// </summary>
        /// <value>The tag id.</value>
        public int TagId { get; set; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets the const value.
        /// </summary>
        /// <value>The const value.</value>
        public string ConstValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is mandatory.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is mandatory; otherwise, <c>false</c>.
        /// </value>
        public bool IsMandatory { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool? IsActive { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance needs to be factored.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance needs to be factored; otherwise, <c>false</c>.
        /// </value>
        public bool? NeedsToBeFactored { get; set; }

        /// <summary>
        /// Gets the meta parameter id.
        /// </summary>
        /// <value>The meta parameter id.</value>
        public int? MetaParameterId { get; set; }

        public override int DoGetHashCode()
        {
            // The hash uses ParameterId only, matching Equals.
            return ParameterId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderParameterInfo other )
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
                // Strategy, tag and flags are ignored, so parameters with equal ParameterId
                // compare equal.
                return ParameterId == other.ParameterId;
            }
        }

        public override int CompareTo( AlgorithmicOrderParameterInfo other )
        {
            if ( ( other == null ) == false )
            {
                // The ordering is by ParameterId difference. For example, 11 against 9 gives 2.
                return ParameterId - other.ParameterId;
            }
            else
            {
                // A null argument sorts after this instance.
                return -1;
            }
        }
    }

    #endregion

    #region AlgorithmicOrderParameterConditionInfo

    [DebuggerDisplay( "ParameterId={ParameterId} ConditionId={ConditionId} PatternId={PatternId} DefaultValue={DefaultValue} Usage={Usage} {Description}" )]
    public sealed class AlgorithmicOrderParameterConditionInfo : AlgorithmicOrderInfo<AlgorithmicOrderParameterConditionInfo>
    {
        /// <summary>
        /// These are the row column names used to map parameter condition rows.
        /// </summary>
        public static class AlgorithmicOrderParameterConditionRowColumns
        {
            public const string ConditionId = "ConditionId";
            public const string PatternId = "PatternId";
            public const string ParameterId = "ParameterId";
            public const string Description = "Description";
            public const string DefaultValue = "DefaultValue";
            public const string Usage = "Usage";
        }

        /// <summary>
        /// Gets the parameter id.
        /// </summary>
        /// <value>The parameter id.</value>
        public int ParameterId { get; set; }

        /// <summary>
        /// Gets the condition id.
        /// </summary>
        /// <value>The condition id.</value>
        public int ConditionId { get; set; }

        /// <summary>
        /// Gets the pattern id.
        /// </summary>
        /// <value>The pattern id.</value>
        public int PatternId { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether usage.
        /// </summary>
        /// <value><c>true</c> if usage; otherwise, <c>false</c>.</value>
        public bool Usage { get; set; }

        public override int DoGetHashCode()
        {
            return ConditionId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderParameterConditionInfo other )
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
                // Equality uses ConditionId only, so the parameter, pattern and default value are
                // ignored.
                return ConditionId == other.ConditionId;
            }
        }

        public override int CompareTo( AlgorithmicOrderParameterConditionInfo other )
        {
            if ( ( other == null ) == false )
            {
                // The ordering is by ConditionId difference, and null yields -1.
                return ConditionId - other.ConditionId;
            }
            else
            {
                return -1;
            }
        }
    }

    #endregion

    #region AlgorithmicOrderParameterPatternInfo

    /// <summary>
    /// This class describes a parameter pattern, identified by PatternId alone. RuleId does not
    /// affect identity.
    /// </summary>
    [DebuggerDisplay( "PatternId={PatternId} RuleId={RuleId} {Description}" )]
    public sealed class AlgorithmicOrderParameterPatternInfo : AlgorithmicOrderInfo<AlgorithmicOrderParameterPatternInfo>
    {
        /// <summary>
        /// These are the row column names used to map pattern rows.
        /// </summary>
        public static class AlgorithmicOrderParameterPatternRowColumns
        {
            public const string PatternId = "PatternId";
            public const string RuleId = "RuleId";
            public const string Description = "Description";
        }

        /// <summary>
        /// Gets the pattern id.
        /// </summary>
        /// <value>The pattern id.</value>
        public int PatternId { get; set; }

        /// <summary>
        /// Gets the rule id.
        /// </summary>
        /// <value>The rule id.</value>
        public int RuleId { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        public override int DoGetHashCode()
        {
            // The hash uses PatternId, consistent with Equals.
            return PatternId.GetHashCode();
        }

        public override bool Equals( AlgorithmicOrderParameterPatternInfo other )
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
                // RuleId and Description are ignored for equality.
                return PatternId == other.PatternId;
            }
        }

        public override int CompareTo( AlgorithmicOrderParameterPatternInfo other )
        {
            if ( ( other == null ) == false )
            {
                // The ordering is by PatternId difference. For example, 1 against 4 gives -3.
                return PatternId - other.PatternId;
            }
            else
            {
                // A null argument yields -1.
                return -1;
            }
        }
    }

    #endregion
}
