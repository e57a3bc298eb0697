/*
 * Lot size rules; Norm and Time alias 1, and Univ aliases 2.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public enum LotSizeType
    {
        NotUsed = 0,
        OddLotsNotAllowed = 1,
        OddLotsAllowed = 2,
        Norm = OddLotsNotAllowed,
        Time = OddLotsNotAllowed,
        Univ = OddLotsAllowed
    }
}
