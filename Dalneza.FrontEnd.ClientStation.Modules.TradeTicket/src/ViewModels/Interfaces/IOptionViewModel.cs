/*
 * Declares the option trade contract, extending IDirectTradeViewModel with option terms. These are
 * strike, expiry, lower and upper barriers, option type, expiration cut and cash settlement, each
 * with increment, decimal, show, enable or read-only flags. Delta hedging is covered by
 * ShowDeltaHedge, AllowDeltaHedge and a per-order CanLaunchDeltaHedge check. Trade data updates,
 * executions and the pre-trade disclaimer reach subscribers as events. GetLegalOptionTypes
 * supplies OptionType values beside the settable OptionType.
 */
using System;
using System.Collections.Generic;

using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IOptionViewModel : IDirectTradeViewModel
    {
        event EventHandler TradeDataUpdated;
        event EventHandler<Mits2.Communication.Clients.TradeExecutedEventArgs> TradeExecuted;
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        bool IsOptionsBoardMode { get; }
        bool ShowDeltaHedge { get; set; }
        bool CanLaunchDeltaHedge(int orderId);
        GreekPresentation GreekPresentationType { get; set; }

        double DeltaValue { get; }
        double OptionContractSize { get; } 

        double Strike { get; set; }
        DateTime ExpiryDate { get; set; }
        DateTime MinExpiryDate { get; }
        /// <summary>
        /// Each barrier has a value and a separate active flag, both settable, so the level and
        /// whether the barrier applies are set independently.
        /// </summary>
        double LowerBarrier { get; set; }
        bool IsLowerBarrierActive { get; set; }
        double UpperBarrier { get; set; }
        bool IsUpperBarrierActive { get; set; }
        bool IsUserInputAllowed { get; }

        OptionType OptionType { get; set; }
        PutCallType PutCallType { get; }
        InstrumentTypes OptionInstrumentType { get; }

        /// <summary>
        /// The increment and decimal pairs give separate step and precision values for barrier and
        /// strike inputs.
        /// </summary>
        double BarrierIncrement { get; }
        int BarrierDecimals { get; }
        double StrikeIncrement { get; }
        int StrikeDecimals { get; }

        bool ShowSingleBarrier { get; }
        bool ShowStrike { get; }
        bool AllowDeltaHedge { get; }
        bool ShowLowerBarrier { get; }
        bool ShowUpperBarrier { get; }
        bool ShowExerciseMethod { get; }
        bool ShowExpirationCut { get; }
        bool ShowCancelButton { get; }
        bool EnableCallPutType { get; }
        bool EnableExpirationCut { get; }
        bool EnableExpiryDatePicker { get; }
        bool EnableUpperBarrier { get; }
        bool IsStrikeReadonly { get; }
        bool IsLowerBarrierReadonly { get; }
        bool EnableAmount { get; }
        bool CashSettled { get; set; }
        ExpirationCut ExpirationCut { get; set; }
        ExerciseMethodType ExerciseMethod { get; }
        IEnumerable<OptionType> GetLegalOptionTypes();
        bool MarginPanelEnabledFromSettings { get;  set;}
        bool MarketRatesAndGreeksPanelEnabledFromSettings { get;  set; }
    }
}
