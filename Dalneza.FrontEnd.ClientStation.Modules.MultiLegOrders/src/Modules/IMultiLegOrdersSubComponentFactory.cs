using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Modules.OrderLeg;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The model is typed as object, so the compiler does not check what is passed; leg view models
    /// match it through IsModelItem.
    /// </summary>
    public interface IMultiLegOrdersSubComponentFactory
    {
        /// <summary>
        /// Factory method to create the order leg view model for a given model.
        /// </summary>
        /// <param name="model">The model to create a view model for.</param>
        /// <returns>The order leg view model.</returns>
        IOrderLegViewModel CreateOrderLegViewModel(object model);
    }
}
