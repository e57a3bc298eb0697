/*
 * Delegate that decides whether two instruments of the contract type match.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public delegate bool InstrumentMatchPredicate<in TContract>(TContract instrument1, TContract instrument2);
}
