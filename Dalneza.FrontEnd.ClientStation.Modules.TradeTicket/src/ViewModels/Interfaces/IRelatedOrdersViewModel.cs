/*
 * Declares the related orders panel contract for a limit order and a stop order. Each has an
 * active flag and a price read through a property and written through a setter that takes a
 * priceSetByUser flag. Each also has decimals, format flags, value format, maximum, increment,
 * tick size scheme, validator and summary prefix and suffix. The stop side adds a stop order type,
 * trailing step and stop limit. Initialize is the one lifecycle method besides Dispose.
 */
using System;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IRelatedOrdersViewModel : IDisposable, INotifyPropertyChanged
    {
        #region IPanelViewModel

        bool IsCollapsed { get; set; }
        bool IsVisible { get; }

        #endregion
        InstrumentData Instrument { get; }
        OrderType[] SupportedStopOrderTypes { get; }

        bool LimitOrderActive { get; set; }
        bool StopOrderActive { get; set; }

        OrderType StopOrderType { get; set; }
        double TrailingStep { get; set; }
        double TrailingStepBasePrice { get; }
        bool TrailingStepEnabled { get; }
        double StopLimit { get; set; }
        bool StopLimitEnabled { get; }

        /// <summary>
        /// Prices are read-only properties with separate setter methods, so the priceSetByUser flag
        /// accompanies every write through this interface.
        /// </summary>
        double LimitPriceValue { get; }
        void SetLimitPriceValue(double value, bool priceSetByUser);
        double StopPriceValue { get; }
        void SetStopPriceValue(double value, bool priceSetByUser);

        int LimitDecimals { get; }
        int LimitDisplayDecimals { get; }
        int StopDecimals { get; }
        int StopDisplayDecimals { get; }
        PriceFormatFlags LimitPriceFormatFlags { get; }
        PriceFormatFlags StopPriceFormatFlags { get; }

        bool CanModifyStopOrder { get; }
        bool CanModifyLimitOrder { get; }
        
        /// <summary>
        /// Value formats are settable, next to arrays of supported formats, and only the stop side
        /// declares a preferred format.
        /// </summary>
        PriceValueFormat StopPriceValueFormat { get; set; }
        PriceValueFormat LimitPriceValueFormat { get; set; }

        PriceValueFormat[] SupportedStopPriceValueFormats { get; }
        PriceValueFormat[] SupportedLimitPriceValueFormats { get; }
        PriceValueFormat PreferredStopPriceValueFormat { get; }

        IValidator LimitValidator { get; }
        IValidator StopValidator { get; }

        bool ShouldMapAmountValidation { get; }

        void Initialize();

        string StopOrderSummaryPrefix { get; }
        string StopOrderSummarySuffix { get; }
        string LimitOrderSummaryPrefix { get; }
        string LimitOrderSummarySuffix { get; }

        bool LimitDetailsPanelVisible { get; }
        bool StopDetailsPanelVisible { get; }
        bool TrailingStepPanelVisible { get; }
        bool StopLimitPanelVisible { get; }

        double LimitPriceValueMaximum { get; }
        double StopPriceValueMaximum { get; }

        double StopPriceIncrement { get; }
        double LimitPriceIncrement { get; }

        ITickSizeScheme StopTickSizeScheme { get; }
        ITickSizeScheme LimitTickSizeScheme { get; }
    }
}
