/*
 * Declares what an order form's view exposes: amount selectors for the order, OCO, stop loss and
 * take profit legs, the account, check box queries, panel visibility setters and an instrument
 * data setter.
 */
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IOrderFormView
    {
        IAmountSelector AmountOrder { get; }
        IAmountSelector AmountOco { get; }
        IAmountSelector AmountStopLoss { get; }
        IAmountSelector AmountProfit { get; }
        Account Account { get; }

        //Validation test methods
        bool IsCheckBoxTakeProfitChecked();
        bool IsCheckBoxStopLossChecked();
        bool IsCheckBoxOcoChecked();

        void SetPanelNoTakeProfitVisible(bool visible);
        void SetPanelNoStopLossVisible(bool visible);
        void SetPanelNoOcoVisible(bool visible);

        void SetSelectedInstrumentData(InstrumentData instrumentData);
    }
}
