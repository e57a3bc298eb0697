/*
 * Extends IOrderTrade with an option order overload, exercise requests, and their accepted,
 * rejected and price-update events.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface IOptionTrade : IOrderTrade
    {
        #region Additional methods

        /// <summary>
        /// Amount here is an int, while RequestPartialExercise takes a double.
        /// </summary>
        bool SetOrderInstrument(string account, Instrument instrument, int amount);

        bool RequestPositionExercise(int exercisePositionId);

        bool RequestPartialExercise(double amount);

        event EventHandler<OptionPriceUpdateEventArgs> OrderPriceUpdate;
        event EventHandler<RequestExerciseRejectedEventArgs> RequestExerciseRejected;
        event EventHandler<EventArgs> RequestExerciseAccepted;

        #endregion Additional methods
    }
}
