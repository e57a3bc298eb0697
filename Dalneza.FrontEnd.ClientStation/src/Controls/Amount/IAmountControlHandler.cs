/*
 * Lets an amount control read its bounds and strategy and push new amounts through DoSetAmount.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
    internal interface IAmountControlHandler
    {
        double Maximum { get; }
        double Minimum { get; }
        AmountStrategy AmountStrategy { get; set; }

        void DoSetAmount(double amount, bool useMinimum, bool isTextUpdateNeeded);
    }
}
