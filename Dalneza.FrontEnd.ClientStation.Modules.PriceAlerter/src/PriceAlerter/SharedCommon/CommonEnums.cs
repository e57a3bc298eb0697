/*
 * Makes EnumHelper's TryParse methods callable through the name CommonEnums.
 */
namespace Dalneza.PriceAlerter.SharedCommon
{
    public class CommonEnums : EnumHelper
    {
    }
}
