/*
 * Base for trade ticket tab view models that wraps a model T, which must be both a tab model and a
 * net value provider. Most members are virtual pass-throughs to the model that derived tabs can
 * override. The casts to ITabModel and INetValueProvider select that interface's member where T
 * exposes members with the same name. Derived classes supply context menu items and call
 * NotifyLocaleChanged to raise LocaleChanged.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication.Clients;
namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
public abstract class TradeTicketTabViewModelBase<T> : ViewModelBase, ITradeTicketTabViewModel, IDisposable, INotifyPropertyChanged where T : class, ITabModel, INetValueProvider
{
	/// <summary>
	/// Assigned once in the constructor after a null check, and the private setter prevents later
	/// replacement.
	/// </summary>
	protected T Model { get; private set; }

	public virtual double Amount => Model.Amount;

	public virtual double AmountValue
	{
		get
		{
			return Model.AmountValue;
		}
		set
		{
			((ITabModel)Model).AmountValue = value;
		}
	}

	public virtual AmountInputFormat AmountValueFormat
	{
		get
		{
			return Model.AmountValueFormat;
		}
		set
		{
			Model.AmountValueFormat = value;
		}
	}

	public virtual AmountInputFormat[] SupportedAmountValueFormats => ((ITabModel)Model).SupportedAmountValueFormats;

	public virtual double OrderNominalValue => Model.OrderNominalValue;

	public virtual double NominalValueBuy => Model.NominalValueBuy;

	public virtual double NominalValueSell => Model.NominalValueSell;

	public virtual double CurrencyPerTickValue => Model.CurrencyPerTickValue;

	public virtual InstrumentData Instrument => Model.Instrument;

	public virtual Account Account => Model.Account;

	public virtual Price DealerAsk => Model.DealerAsk;

	public virtual Price DealerBid => Model.DealerBid;

	public virtual IValidator? Validator => ((ITabModel)Model).Validator;

	public virtual bool TabIsSelected => Model.TabIsSelected;

	/// <summary>
	/// Recomputed from the instrument on each read and not cached.
	/// </summary>
	public PriceFormatFlags PriceFormatFlags => PriceAid.GetFormatFlagsFromInstrumentData(Instrument);

	public event EventHandler? LocaleChanged;

	protected TradeTicketTabViewModelBase(T model)
	{
		if (model == null)
		{
			throw new ArgumentNullException("model");
		}
		Model = model;
	}

	/// <summary>
	/// Raises notifications for two property names that this class does not declare, so bindings to
	/// them on derived tabs re-read their values.
	/// </summary>
	public void UpdateShellSettings()
	{
		OnPropertyChanged("ShowSpreadLabel");
		OnPropertyChanged("IsTradingEnabled");
	}

	protected void NotifyLocaleChanged()
	{
		// Raises LocaleChanged with this instance as the sender and empty arguments.
		this.LocaleChanged.SafeInvoke(this, EventArgs.Empty);
	}

	public virtual NetPosition NetPosition => ((INetValueProvider)Model).NetPosition;

	public abstract System.Collections.Generic.IEnumerable<string> GetContextMenuItems();

	/// <summary>
	/// Does nothing here and is virtual, so derived tabs can add their own cleanup.
	/// </summary>
	public virtual void Dispose()
	{
	}
}
