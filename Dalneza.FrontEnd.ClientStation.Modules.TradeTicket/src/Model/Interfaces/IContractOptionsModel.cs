/*
 * Option contract picker state: binding lists of expiries, strikes and put/call types, the current
 * selection in each list, busy and enabled flags, and the specific option and underlying
 * instrument.
 */
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IContractOptionsModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// BindingList raises ListChanged when it is edited, so controls bound to these lists
        /// refresh when the choices change.
        /// </summary>
        BindingList<ExpiryDate> Expiries { get; }
        BindingList<StrikePrice> Strikes { get; }
        BindingList<PutCallType> CallPuts { get; }

        ExpiryDate SelectedExpiry { get; set; }
		StrikePrice SelectedStrike { get; set; }
		PutCallType SelectedCallPut { get; set; }

        bool Waiting { get; }
        bool IsEnabledFromState { get; }
        bool IsEnabled { get; }

        InstrumentData SpecificOption { get; }
        InstrumentData UnderlyingInstrument { get; }
    }
}
