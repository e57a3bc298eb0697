using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Gives the net position of the working account, whichever account the order itself uses.
    /// </summary>
    public interface IProvideNetPosition
    {
        /// <summary>
        /// Net position of the working account. (Even if the order is in different account)
        /// </summary>
        NetPosition NetPosition { get; }
    }
}
