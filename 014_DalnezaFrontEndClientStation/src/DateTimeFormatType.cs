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
        DateOnly,
        NumericDateOnly,
        DateShortYearMonthAndDay,
        DateAndTime,
        DateAndTimeNotExpiry,
        DateTimeCompact,
        DateTimeMilliseconds,
        DateTimeExchangeNonLocalized,
        ExchangeLocalDateTime,
        AllFieldsWithoutThousandths,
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
        YearDayMonthTime
    }
}
