using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    /// <summary>
    /// Net positions of one account for the subscribed instruments.
    /// </summary>
    public interface INetPositionAlerter : INetAlerterBase<NetPositionDetails, InstrumentContract>
    {
    }
}
