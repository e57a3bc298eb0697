/*
 * Declares an option contract picker. Expiries, strikes and call/put types each have a list and a
 * settable selection, next to a read-only underlying instrument, a read-only SpecificOption and a
 * Waiting flag.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IContractOptionsSelectorViewModel : INotifyPropertyChanged, IDisposable
    {
        bool IsVisible { get; }
        bool IsEnabled { get; }
        ExpiryDate SelectedExpiry { get; set; }
        StrikePrice SelectedStrike { get; set; }
        PutCallType SelectedCallPut { get; set; }
        InstrumentData UnderlyingInstrument { get; }
        /// <summary>
        /// BindingList raises list-change notifications, so bound views follow additions and
        /// removals without the property itself being replaced.
        /// </summary>
        BindingList<ExpiryDate> Expiries { get; }
        BindingList<StrikePrice> Strikes { get; }
        BindingList<PutCallType> CallPuts { get; }

        bool Waiting { get; }
        InstrumentData SpecificOption { get; }
    }
}
