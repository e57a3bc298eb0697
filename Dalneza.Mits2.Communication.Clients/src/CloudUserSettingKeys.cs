/*
 * A user cloud setting key whose constant name differs from the string value it stores.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public static class CloudUserSettingKeys
    {
        public const string TradeConfirmationOnFirstAndLastFill = "ShowOnlyFirstAndLastConf";
    }
}
