/*
 * Describes the model for a related orders panel holding a stop order and a limit order beside a
 * primary order. Each side has an active flag, a price, a value with maximum and increment, a
 * tick-size scheme, a validator and a value format, so the two sides are handled in parallel.
 * IRelatedOrdersProvider and IModelFactory both declare methods that return it, and it is
 * disposable.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IRelatedOrdersModel : INotifyPropertyChanged, System.IDisposable
    {
        bool IsVisible { get; } 
        bool IsCollapsed { get; set; }		
		
        /// <summary>
        /// The active flags are the settable switches per side; StopOrdersEnabled and
        /// LimitOrdersEnabled below are separate read-only flags.
        /// </summary>
        bool StopOrderActive { get; set; }       
        bool LimitOrderActive { get; set; }

        double StopPrice { get; }
        double LimitPrice { get; }

        double LimitPriceValue { get; }   

        double LimitPriceValueMaximum { get; }
        double LimitPriceIncrement { get; }        

        /// <summary>
        /// The getters take a PriceValueFormat argument, while the setters take a value and a
        /// priceSetByUser flag but no format.
        /// </summary>
        double GetLimitPriceValue(PriceValueFormat format);

        void SetLimitPriceValue(double value, bool priceSetByUser);

        double StopPriceValue { get; }

        double StopPriceValueMaximum { get; }
        double StopPriceIncrement { get; }

        double GetStopPriceValue(PriceValueFormat format);

        void SetStopPriceValue(double value, bool priceSetByUser);

        /// <summary>
        /// Unlike StopPrice and LimitPrice, StopLimitPrice has a setter.
        /// </summary>
        double StopLimitPrice { get; set; }

        double GetBasePrice();

        bool PrimaryOrderIsBuy { get; }

        OrderType StopOrderType { get; set; }

        InstrumentData Instrument { get; }

        PriceFormatFlags PriceFormatFlags { get; }

        /// <summary>
        /// The stop order type and value formats are settable, each with an array of supported
        /// values beside it; the limit side has no order type array.
        /// </summary>
        OrderType[] SupportedStopOrderTypes { get; }

        bool IsEditingLimitOrder { get; }
        bool IsEditingStopOrder { get; }

        ITickSizeScheme StopTickSizeScheme { get; }
        ITickSizeScheme LimitTickSizeScheme { get; }

        /// <summary>
        /// Only the stop side has a read-only preferred format.
        /// </summary>
        PriceValueFormat StopPriceValueFormat { get; set; }
        PriceValueFormat PreferredStopPriceValueFormat { get; }
        PriceValueFormat LimitPriceValueFormat { get; set; }
        PriceValueFormat[] SupportedStopPriceValueFormats { get; }
        PriceValueFormat[] SupportedLimitPriceValueFormats { get; }


        /// <summary>
        /// Each side has its own validator, so stop and limit inputs are checked separately.
        /// </summary>
        IValidator StopValidator { get; }
        IValidator LimitValidator { get; }

        bool LimitOrdersEnabled { get; }
        bool StopOrdersEnabled { get; }

        /// <summary>
        /// IOrderModel also offers SetPrimaryOrderTrailingStep alongside this settable step.
        /// </summary>
        double TrailingStep { get; set; }
    }    
}
