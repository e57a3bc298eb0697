/*
 * Byte-backed codes; ChartModule implicitly follows CloseNetPosition, taking 0x15 (21).
 */
namespace Dalneza.Mits2.Communication
{
    public enum TradeOrigin : byte
    {
        None = 0x00,
        CloseNetPosition = 0x14,
        ChartModule
    }
}
