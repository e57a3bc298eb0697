// CS Definitions

namespace Dalneza.Mits2.Communication.Clients
{
    #region Enumerations

    /// <summary>
    /// Byte-backed, so the codes run from None = 0 to RequestPositions = 4.
    /// </summary>
    internal enum TradeAllocationSubFunc : byte
    {
        None = 0,
        KeyList,
        RuleList,
        DeleteKey,
        RequestPositions,
    }

    /// <summary>
    /// Amount comparison kinds, numbered from None = 0 through LessOrEqual = 6.
    /// </summary>
    internal enum TradeAllocationAmountCondition
    {
        None = 0,
        Multiples,
        Equal,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
    }

    #endregion
}
