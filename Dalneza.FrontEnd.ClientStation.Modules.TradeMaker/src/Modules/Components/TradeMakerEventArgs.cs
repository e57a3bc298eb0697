using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Carries the row a grid action (such as a double click) was made on.
    /// </summary>
    public class TradeMakerEventArgs : EventArgs
    {
        public TradeMakerEventArgs(TradeMakerModelItem modelItem)
        {
            ModelItem = modelItem;
        }

        public TradeMakerModelItem ModelItem { get; private set; }
    }
}
