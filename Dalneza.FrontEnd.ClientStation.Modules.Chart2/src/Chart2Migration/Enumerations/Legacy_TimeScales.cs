/*
 * Legacy time scales whose positive values match the minutes in their names, for example Daily
 * 1440 = 24 × 60 and Weekly 10080 = 7 × 1440. Custom, Period and TenSeconds take negative values
 * instead.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Enumerations
{
    internal enum Legacy_TimeScales
    {
        Minutes = 1,
        FiveMinutes = 5,
        TenMinutes = 10,
        FifteenMinutes = 15,
        ThirtyMinutes = 30,
        Hours = 60,
        TwoHours = 120,
        FourHours = 240,
        SixHour = 360,
        EightHour = 480,
        Daily = 1440,
        Weekly = 10080,
        Monthly = 43200,
        Custom = -1,
        Period = -2,
        TenSeconds = -10
    }
}
