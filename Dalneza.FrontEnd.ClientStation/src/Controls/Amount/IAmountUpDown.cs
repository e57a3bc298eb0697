/*
 * View side of an amount up-down: its editable text, its bounds and text selection.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
    public interface IAmountUpDown
    {
        string AmountText { get; set; }
        double Minimum { get; }
        double Maximum { get; }
        void SelectText();
    }
}
