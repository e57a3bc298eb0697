/*
 * Key string under which the position netting mode setting is stored.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public static class CloudClientsTableSettingKeys
    {
        public const string PositionNettingMode = "PositionNettingMode";
    }
}
