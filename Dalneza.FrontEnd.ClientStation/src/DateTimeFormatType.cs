namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Which parts of a date and time <see cref="Formatting.FormatDateTime(System.DateTime, DateTimeFormatType, DateTimeFormatFlags)"/> shows.
    /// </summary>
    public enum DateTimeFormatType
    {
        Date,
        Time,
        DateTime,
        DateTimeNoSeconds,
        DateShortYearMonthAndDay,
        DateAndTimeNotExpiry,
        DateTimeCompact,
        DateTimeMilliseconds,
        DateTimeExchangeNonLocalized,
        ExchangeLocalDateTime,
        CommodityDateTime,
        CurrentCulture,
        CustomShortDateTime,
        ShortDateTime,
        Short,
        Long,
        Full,
        General,
        HHmm,
        InLocalTimeTemplate,
        InteractiveDay,
        Local,
        Market,
        Ertn,
        FXRollover,
        UiDate,
        UiDateTimeMinutes,
        YearDayMonth,
        YearDayMonthTime,
        // Other names of the parts Formatting.FormatDateTime shows.
        DateOnly = Date,
        NumericDateOnly = Date,
        DateAndTime = DateTime,
        /// <summary>Date and time to the second, as the Shell's last login time.</summary>
        AllFieldsWithoutThousandths = DateTime
    }
}
