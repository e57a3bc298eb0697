// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: what the chart asks of its
// host (providers of orders, positions, accounts, prices, messages, settings) and the values they pass.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DravaRia.Common;
using DravaRia.Control.ViewModel.Configuration;
using DravaRia.Control.ViewModel.Event;

namespace DravaRia.Control.ViewModel.Event
{
	/// <summary>Something that happened at a time, shown on the time axis.</summary>
	public interface IEventInfo
	{
		DateTime RegistrationTime { get; }
	}
}

namespace DravaRia.Control.Providers
{
	public enum BuySellType
	{
		NotSet,
		Buy,
		Sell
	}

	public enum OrderType
	{
		NotSet,
		Market,
		Limit,
		LimitBuy,
		LimitSell,
		LimitGtc,
		LimitIoc,
		Stop,
		StopLimit,
		Conditional
	}

	public enum AccountSharingType
	{
		No,
		ReadOnly
	}

	public enum MessageSeverity
	{
		Information,
		Warning,
		Error
	}

	public enum ValidationStatus
	{
		OK,
		Information,
		Warning,
		Error,
		Deactivated
	}

	/// <summary>Which input of an order a validation message is about.</summary>
	public enum ValidationSource
	{
		NotSet,
		Account,
		Amount,
		OrderPrice,
		Integration
	}

	public enum OrderPlacementResult
	{
		Success,
		Failure
	}

	public class ValidationInfo
	{
		public ValidationInfo(ValidationStatus status, ValidationSource source, string message)
		{
			Status = status;
			Source = source;
			Message = message;
		}

		public ValidationStatus Status { get; private set; }
		public ValidationSource Source { get; private set; }
		public string Message { get; private set; }
	}

	public class Account
	{
		public Account(string accountId, string displayName, AccountSharingType sharingType, bool isGroup, string groupName, string baseCurrency)
		{
			AccountId = accountId;
			DisplayName = displayName;
			SharingType = sharingType;
			IsGroup = isGroup;
			GroupName = groupName;
			BaseCurrency = baseCurrency;
		}

		public string AccountId { get; private set; }
		public string DisplayName { get; private set; }
		public AccountSharingType SharingType { get; private set; }
		public bool IsGroup { get; private set; }
		public string GroupName { get; private set; }
		public string BaseCurrency { get; private set; }
	}

	/// <summary>A currency to convert profits and losses to; NoConversion keeps the instrument's own.</summary>
	public class Currency
	{
		public static readonly Currency NoConversion = new Currency(string.Empty);

		public Currency(string code)
		{
			Code = code;
		}

		public string Code { get; private set; }
	}

	/// <summary>The host's own description of an instrument.</summary>
	public interface IInstrument
	{
		bool IsTradable { get; }
	}

	public interface IOpenOrderInfo : IEventInfo
	{
		int OrderId { get; }
		BuySellType BuySell { get; }
		IInstrument Instrument { get; }
		double Price { get; }
		double Amount { get; }
		string AccountId { get; }
		OrderType OrderType { get; }
		string OrderViewName { get; }
		string OrderViewNameWithOrder { get; }
		bool IsAlgorithmic { get; }
		bool IsChangeable { get; }
		bool IsCloseable { get; }
		bool IsEditableOnChart { get; }
		bool IsMarketOrder { get; }
		bool IsNonWorkingOrder { get; }
		bool IsRelatedToPosition { get; }
		bool HasRelated { get; }
	}

	public interface IPositionInfo
	{
		string AccountId { get; }
	}

	public class OpenOrdersUpdatedEventArgs : EventArgs
	{
		public OpenOrdersUpdatedEventArgs(IEnumerable<IOpenOrderInfo> openOrders)
		{
			OpenOrders = openOrders;
		}

		public IEnumerable<IOpenOrderInfo> OpenOrders { get; private set; }
	}

	public class PositionsUpdatedEventArgs : EventArgs
	{
		public PositionsUpdatedEventArgs(IEnumerable<IPositionInfo> positions)
		{
			Positions = positions;
		}

		public IEnumerable<IPositionInfo> Positions { get; private set; }
	}

	public class TradingStateChangedEventArgs : EventArgs
	{
		public TradingStateChangedEventArgs(bool isTradingEnabled)
		{
			IsTradingEnabled = isTradingEnabled;
		}

		public bool IsTradingEnabled { get; private set; }
	}

	public class AccountsUpdatedEventArgs : EventArgs
	{
		public AccountsUpdatedEventArgs(Account defaultAccount, ReadOnlyCollection<Account> accounts)
		{
			DefaultAccount = defaultAccount;
			Accounts = accounts;
		}

		public Account DefaultAccount { get; private set; }
		public ReadOnlyCollection<Account> Accounts { get; private set; }
	}

	public class OrderPlacedResultEventArgs : EventArgs
	{
		public OrderPlacedResultEventArgs(OrderPlacementResult result)
		{
			Result = result;
		}

		public OrderPlacementResult Result { get; private set; }
	}

	public class ValidationErrorEventArgs : EventArgs
	{
		public ValidationErrorEventArgs(ReadOnlyCollection<ValidationInfo> validationResults)
		{
			ValidationResults = validationResults;
		}

		public ReadOnlyCollection<ValidationInfo> ValidationResults { get; private set; }
	}

	public class GetFxConversionsCompletedEventArgs : EventArgs
	{
		public GetFxConversionsCompletedEventArgs(List<Instrument> conversions, string source)
		{
			Conversions = conversions;
			Source = source;
		}

		public List<Instrument> Conversions { get; private set; }
		public string Source { get; private set; }
	}

	/// <summary>Open orders, positions and accounts of the host, and the trades made from the chart.</summary>
	public interface IPositionsAndOrdersProvider
	{
		event EventHandler<OpenOrdersUpdatedEventArgs> OpenOrdersUpdated;
		event EventHandler<PositionsUpdatedEventArgs> PositionsUpdated;
		event EventHandler<TradingStateChangedEventArgs> TradingStateChanged;
		event EventHandler<AccountsUpdatedEventArgs> AccountsUpdated;
		bool IsTradingEnabled { get; }
		ReadOnlyCollection<Account> Accounts { get; }
		Account DefaultAccount { get; }
		void RefreshAll();
		void RefreshOpenOrders();
		void RefreshPositions();
		void StopOpenOrdersUpdates();
		void StopPositionsUpdates();
		void ShowOpenOrder(IOpenOrderInfo openOrderInfo);
		void ShowPosition(IPositionInfo positionInfo);
		void CancelOpenOrder(IOpenOrderInfo openOrderInfo);
		void ClosePosition(IPositionInfo positionInfo);
		IOrderLogicProvider CreateOrderLogic(Instrument instrument, string accountId);
		IOrderLogicProvider CreateOrderLogic(Instrument instrument, int orderId);
		IEnumerable<Account> GetValidAccounts(Instrument instrument, IEnumerable<Account> allAccounts);
	}

	/// <summary>An order being made or changed on the chart.</summary>
	public interface IOrderLogicProvider
	{
		event EventHandler<ValidationErrorEventArgs> ValidationStateChanged;
		event EventHandler<OrderPlacedResultEventArgs> OrderPlacedResult;
		Instrument Instrument { get; }
		string AccountId { get; set; }
		BuySellType BuySellType { get; set; }
		OrderType OrderType { get; set; }
		double Amount { get; set; }
		double Price { get; }
		bool IsDirtyPrice { get; }
		double? EstimatedCfdPrice { get; }
		bool EnableBeforeOrder { get; }
		bool CanPlaceOrder { get; }
		bool CanEnableOrder { get; }
		void Initialize();
		void StartValidation();
		void ValidateOrder();
		bool EnableOrder();
		void PlaceOrder();
	}

	/// <summary>
	/// The part of an order logic the chart itself provides: the order's side and type, its price rounded
	/// to the instrument's ticks, and change notification.
	/// </summary>
	public abstract class OrderLogicProvider : INotifyPropertyChanged
	{
		public const string CostProperty = "Cost";
		public const string EstimatedCfdPriceProperty = "EstimatedCfdPrice";
		public const string IsDirtyPriceProperty = "IsDirtyPrice";

		public event PropertyChangedEventHandler PropertyChanged;

		public Instrument Instrument { get; protected set; }

		public abstract BuySellType BuySellType { get; set; }

		public abstract OrderType OrderType { get; set; }

		public abstract double Price { get; protected set; }

		/// <summary>What the order costs: the buy or the sell cost as the side says.</summary>
		public double Cost
		{
			get { return BuySellType == BuySellType.Sell ? CostSell : CostBuy; }
		}

		protected abstract double CostBuy { get; }

		protected abstract double CostSell { get; }

		protected abstract double RoundPriceToTickSize(double price, double tickSize);

		/// <summary>How far from the market, in percent, a price may be inside and outside of it.</summary>
		protected abstract void GetValidationData(out double maxInMarket, out double maxFromMarket);

		/// <summary>Sets the price, rounded to the ticks its own decimals give (1.23456 rounds to ticks of 0.00001).</summary>
		protected void SetPriceRoundedToDecimals(double price)
		{
			int decimals = (decimal.GetBits((decimal)price)[3] >> 16) & 0xFF;
			Price = RoundPriceToTickSize(price, Math.Pow(10, -decimals));
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>"Buy Limit", or with the word order "Buy Limit order".</summary>
		public static string GetOrderViewName(BuySellType buySell, OrderType orderType, bool withOrder)
		{
			string name = (buySell == BuySellType.NotSet ? "" : buySell + " ") + (orderType == OrderType.NotSet ? "" : orderType.ToString());
			return withOrder ? name + " order" : name;
		}
	}

	public interface IMessagingProvider
	{
		void ShowMessage(string message, MessageSeverity severity);

		void ClearMessage();
	}

	public interface IChartDefaultSettingsProvider
	{
		ChartConfigurationOptionsState GetDefaults();

		void UpdateDefaults(ChartConfigurationOptionsState defaults);
	}

	public interface ICurrencyProvider
	{
		event EventHandler<GetFxConversionsCompletedEventArgs> GetFxConversionsCompleted;

		IEnumerable<Currency> AvailableCurrencies { get; }

		void GetFxConversionsAsync(string source);
	}

	/// <summary>Prices of instruments for the chart's security names and estimated profits.</summary>
	public interface IPricesProvider
	{
		void Subscribe(Instrument instrument);

		/// <summary>The instrument's last price, NaN while none is known.</summary>
		double GetLastPrice(Instrument instrument);
	}

	/// <summary>The zone the chart shows times in.</summary>
	public interface ITimeZoneProvider
	{
		TimeZoneInfo TimeZone { get; }
	}

	public interface IIconsProvider
	{
	}

	/// <summary>Settings the host keeps for all of its charts, by key; null for keys it does not have.</summary>
	public interface IProfileSettingsProvider
	{
		string GetSetting(string key);

		void SetSetting(string key, string value);
	}

	/// <summary>Texts of the chart in the host's language; null where the host has none.</summary>
	public interface ILocalizationProvider
	{
		string GetString(string key);
	}

	public interface IPriceFormattingProvider
	{
	}

	public interface IDateTimeFormattingProvider
	{
	}

	/// <summary>Turns the chart's instruments into what the host saves for them, and back.</summary>
	public interface IInstrumentPersisting
	{
		object Persist(Instrument instrument);

		Instrument Restore(object persisted);
	}
}
