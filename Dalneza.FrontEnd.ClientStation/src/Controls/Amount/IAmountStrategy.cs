/*
 * Amount strategy: it receives value changes, and TryGetValue yields a usable value only when it
 * returns true.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
    internal interface IAmountStrategy
    {
        void ValueChanged(double value);
        bool TryGetValue(out double value);
    }
}
