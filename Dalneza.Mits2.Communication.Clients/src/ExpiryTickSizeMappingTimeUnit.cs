/*
 * Time units from days to years, numbered 0 to 3; a default-initialized value is Days.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public enum ExpiryTickSizeMappingTimeUnit
    {
        Days = 0,
        Weeks = 1,
        Months = 2,
        Years = 3,
    }
}
