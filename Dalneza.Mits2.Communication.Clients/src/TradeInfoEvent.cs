/*
 * Trade info event kinds; New is the only member, with value 1.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public enum TradeInfoEvent
    {
        New = 0x01
    }
}
