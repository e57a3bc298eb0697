using System;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
	/// <summary>
	/// View model for market depth
	/// </summary>
	public class MarketDepthViewModel : ViewModelBase, IMarketDepthViewModel
	{
		public event EventHandler MarketInfoUpdated;

		public event EventHandler MarketDepthSupportUpdated;

		public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdated;

		private readonly IMarketDepthModel _model;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <exception cref="ArgumentNullException">If model is null.</exception>
		public MarketDepthViewModel(IMarketDepthModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			_model = model;
			// These handlers are anonymous and cannot be detached, so the model holds this
			// instance for as long as the model lives.
			_model.TradeFeedUpdated += (sender, args) =>
			{
				// Trade feed and market info updates also raise MarketDepthSupportUpdated.
				// Listeners to support alone therefore refresh on these as well. The forwarded
				// event keeps the model as sender, while the support event sends this.
				TradeFeedUpdated.SafeInvoke(sender, args);
				MarketDepthSupportUpdated.SafeInvoke(this, EventArgs.Empty);
			};
			_model.MarketInfoUpdated += (sender, args) =>
			{
				MarketInfoUpdated.SafeInvoke(sender, args);
				MarketDepthSupportUpdated.SafeInvoke(this, EventArgs.Empty);
			};
			_model.MarketDepthSupportUpdated += (sender, args) =>
			{
				MarketDepthSupportUpdated.SafeInvoke(sender, args);
			};
			// Every model property name is forwarded without filtering.
			_model.PropertyChanged += (sender, args) => OnPropertyChanged(args.PropertyName); // For Market Bid/Ask
		}

		/// <summary>
		/// Handling market info level change.
		/// </summary>
		public void HandleMarketInfoLevelChanged(MarketDepthEventArgs marketDepthEventArgs)
		{
			_model.SetBuySellAmountOrderTypeAndPrice(marketDepthEventArgs);
		}

		public Price MarketBid
		{
			// This yields a price only when the model also implements IOrderModel; otherwise it
			// returns null.
			get { return ((_model as IOrderModel)?.MarketBid); }
		}

		public Price MarketAsk
		{
			get { return ((_model as IOrderModel)?.MarketAsk); }
		}

		public Price DealerBid
		{
			get { return ((_model as IOrderModel)?.DealerBid); }
		}

		public Price DealerAsk
		{
			get { return ((_model as IOrderModel)?.DealerAsk); }
		}

		public int DisplayExchangeId { get { return (_model as IOrderModel)?.DisplayExchangeId ?? default(int); } }

		public MarketInfo BidInfo
		{
			get
			{
				return _model.BidInfo;
			}
		}

		public MarketInfo AskInfo
		{
			get
			{
				return _model.AskInfo;
			}
		}

		/// <summary>
		/// Gets a value indicating whether market depth is supported.
		/// </summary>
		public bool IsMarketDepthSupported
		{
			get
			{
				return _model.IsMarketDepthSupported;
			}
		}

		/// <summary>
		/// Gets an opening price for bid side.
		/// </summary>
		public PriceType BidPriceType
		{
			get { return _model.BidPriceType; }
		}

		/// <summary>
		/// Gets an opening price for ask side.
		/// </summary>
		public PriceType AskPriceType
		{
			get { return _model.AskPriceType; }
		}

		/// <summary>
		/// Gets the instrument.
		/// </summary>
		public InstrumentData Instrument
		{
			get
			{
				return _model.Instrument;
			}
		}

		/// <summary>
		/// Gets the trade sub type.
		/// </summary>
		public TradeSubTypes TradeSubType
		{
			get
			{
				return _model.TradeSubType;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this is an DMA price.
		/// </summary>
		public bool IsDmaPrice { get { return _model.IsDmaPrice; } }

		/// <summary>
		/// Gets a value indicating the price's attributes. Attributes are bit values.
		/// </summary>
		public PriceAttributes PriceAttributes { get { return _model.PriceAttributes; } }

		/// <summary>
		/// Indicates whether market depth panel is collapsed.
		/// </summary>
		public bool IsCollapsed { get { return _model.MarketDepthPanelCollapsed; } set { _model.MarketDepthPanelCollapsed = value; } }
	}
}
