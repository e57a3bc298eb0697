namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The time zone a date and time tooltip states (see UIHelper.FormatDateTimeToolTip).
    /// </summary>
    public enum DateTimeToolTipType
    {
        None,
        Default,
        /// <summary>Converted to GMT.</summary>
        Gmt,
        /// <summary>Market local time, shown as given.</summary>
        Local,
        /// <summary>Converted to the user's local time.</summary>
        UserLocal,
        Utc,
        ToUTC,
        Universal,
        ClientLocalTime,
        BankLocalTime,
        Regular,
        WithTimeZoneDescr,
        TimeZoneOnly,
        CurrentCulture,
        Full,
        Long,
        DateOnly,
        DateAndTime,
        DateNoServerTime,
        Time,
        TimeNoServerTime,
        ShowFullTimes,
        ExpiryOrLastTradingDate,
        SettlementThenLocalWithType
    }
}
