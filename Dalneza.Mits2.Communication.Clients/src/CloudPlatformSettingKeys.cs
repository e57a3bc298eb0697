/*
 * Key strings for the two platform cloud settings, UseRtcFx and UseRtcCfd.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public static class CloudPlatformSettingKeys
    {
        public const string UseRtcFx = "UseRtcFx";
        public const string UseRtcCfd = "UseRtcCfd";
    }
}
