/*
 * Contracts that bind an open order item to Windows Forms controls. Register methods hand the
 * adapter its controls, and Populate methods push the item's state to the UI. A write-only
 * modifier can override whether the order type, buy/sell and duration controls are enabled. The
 * adapter is disposable, so its owner must dispose it when the form is done with it.
 */
using Dalneza.FrontEnd.ClientStation.Controls;
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Represents an OpenOrderItem to be visualized.
  /// This class is responsible for populating an OpenOrderItem to the UI and
  /// handling user input.
  /// </summary>
  public interface IOpenOrderItemUIAdapter : IDisposable
  {
    IOpenOrderItem OpenOrderItem { get; }

    /// <summary>
    /// Write-only, so callers can swap the modifier but cannot read it back.
    /// </summary>
    IOpenOrderItemUIAdapterModifier Modifier { set; }

    #region Populator methods

    /// <summary>
    /// Populates all properties for the current order item.
    /// </summary>
    void PopulateAll();

    void PopulatePrice();

    void PopulateStopLimitPrice();

    void PopulateBuySell();

    void PopulateOrderType();

    void PopulateTrailingStopPriceChangeThreshold();

    /// <summary>
    /// Unlike the other Populate methods, this one and the next two take their target controls
    /// directly as arguments.
    /// </summary>
    void PopulateEstimatedCFDPrice(TextBox textBoxCFD, Label labelCFD);

    void PopulateEstimatedTotal(TextBox textBoxTotal, Label labelTotal);

    void PopulateMargin(TextBox textBoxInitialMargin, TextBox textBoxMaintenanceMargin);

    void RegisterInstrumentSelectorControl(IInstrumentSelector instrumentSelector);

    void RegisterAccountSelectorControl(IAccountSelector accountSelector);

    void RegisterBuySellSelector(BuySellSelector buySellSelector);

    void RegisterDurationControl(OrderDurationSelector orderDurationSelector);

    void RegisterLimitPriceControl(PriceUpDown priceUpDown, TextBox textBox, Label label);

    void RegisterOrderPriceLinkIndicator(LinkIndicator linkIndicator);

    void RegisterOrderTypeSelector(OrderTypeSelector orderTypeSelector);

    void RegisterPriceControl(PriceUpDown priceUpDown);

    void RegisterPriceControl(PriceUpDown priceUpDown, TextBox textBoxPrice);

    void RegisterProfitLossControl(NumericUpDown numericUpDownOrderLossProfit);

    void RegisterSpeedAmountControl(AmountSelector speedAmount);

    /// <summary>
    /// The two overloads differ only in whether a label accompanies the price control and text box.
    /// </summary>
    void RegisterTrailingStopDiffControl(PriceUpDown priceUpDown, TextBox textBox);

    void RegisterTrailingStopDiffControl(PriceUpDown priceUpDown, TextBox textBox, Label label);

    void RegisterTrailingStopStepControl(PriceUpDown priceUpdown);

    void RegisterValidationProvider(ValidationProvider provider);

    void RegisterShowPanelCheckBox(CheckBox checkBoxStopLoss);

    void SetAccessToAmount(bool enabled);

    void UpdateNetPositionControls(double netPosition);

    void UpdateToCoverControls(double toCover);

    #endregion
  }

  public interface IOpenOrderItemUIAdapterModifier
  {
    /// <summary>
    /// Each getter receives the adapter's own enabled state and returns the state to use, so
    /// returning the argument unchanged leaves the control as it is.
    /// </summary>
    bool GetOrderTypeEnabled(bool unmodified);

    bool GetBuySellEnabled(bool unmodified);

    bool GetDurationEnabled(bool unmodified);
  }
}
