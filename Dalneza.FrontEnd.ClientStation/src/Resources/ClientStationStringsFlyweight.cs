/*
 * Gives instance access to the static ClientStation.Strings object, returning it unchanged on each
 * get.
 */
namespace Dalneza.FrontEnd.ClientStation.Resources
{
    public class ClientStationStringsFlyweight
    {
        public Strings Strings
        {
            get
            {
                return ClientStation.Strings;
            }
        }
    }
}
