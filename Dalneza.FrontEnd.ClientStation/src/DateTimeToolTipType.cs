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
        SettlementThenLocalWithType,
        // Other names of the three zones the tooltip formatter knows.
        Utc = Gmt,
        ToUTC = Gmt,
        Universal = Gmt,
        /// <summary>The Shell's server time when dates are not shown in the local zone.</summary>
        Regular = Gmt,
        WithTimeZoneDescr = UserLocal,
        ClientLocalTime = UserLocal,
        BankLocalTime = Local
    }
}
