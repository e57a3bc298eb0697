/*
 * Kinds of token: comma, operator, parenthesis, brackets, signed and unsigned numbers, identifier,
 * string, newline, version info and InstrumentUIC.
 */
namespace Dalneza.PriceAlerter.SharedCommon
{
    public enum TokenType
    {
        Comma,
        Operator,
        Parenthesis,
        Brackets,
        UnsignedRealNumber,
        SignedRealNumber,
        Identifier,
        String,
        Newline,
        VersionInfo,
        InstrumentUIC
    }
}
