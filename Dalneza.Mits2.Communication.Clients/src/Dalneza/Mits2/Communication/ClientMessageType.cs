namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants that identify client message types or categories.
    /// </summary>
    [System.Serializable]
    public enum ClientMessageType
    {
        /// <summary>
        /// These values are spaced as separate bits (32, 128, 4096), although the enum is not
        /// marked as flags.
        /// </summary>
        None = 0,

        /// <summary>
        /// Client message category identifier that constant specifies trade confirmation message type.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"clmMsgTradeConfirmationMultiLang")]
        TradeConfirmationMultiLang = 32,

        /// <summary>
        /// Client message category identifier that constant specifies MiFID risk warning message type.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"clmMifidRiskWarning")]
        MifidRiskWarning = 128, // 0x00000080

        /// <summary>
        /// Client message category identifier that constant specifies TradeMaker Disclaimer message type.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"clmTradeMakerDisclaimer")]
        TradeMakerDisclaimer = 4096, // 0x00001000

        /// <summary>
        /// Unlike the members above, this one has no COM alias.
        /// </summary>
        PostponeActivityDisclaimer = 16384,
        ChangeSetting = TradeConfirmationMultiLang,
        MiFidRiskWarning = MifidRiskWarning,
        TradeMaker = TradeMakerDisclaimer,
    }
}
