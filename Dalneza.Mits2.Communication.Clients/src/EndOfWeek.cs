/*
 * Two choices for the end of the week. Friday is 0, so a default-initialized value is Friday.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public enum EndOfWeek
    {
        Friday = 0,
        Sunday = 1,
    }
}
