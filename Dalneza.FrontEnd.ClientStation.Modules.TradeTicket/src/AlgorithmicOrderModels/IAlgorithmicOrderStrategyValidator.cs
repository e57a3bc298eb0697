/*
 * Declares checks for an algorithmic order's fields. Each check writes its findings into an
 * IValidationInfo list that the caller supplies, rather than returning them, so one list can
 * gather results across several calls.
 */
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public interface IAlgorithmicOrderStrategyValidator
    {
        void ValidateMinimumQuantityField(double quantity, double minQuantity, IList<IValidationInfo> validationResult);
        void ValidateDisplayQuantityField(double quantity, double displayQuantity, IList<IValidationInfo> validationResult);
        /// <summary>
        /// Takes the current UTC time and the market-closed state as arguments, so the result
        /// depends only on what is passed in and not on the system clock.
        /// </summary>
        void ValidateTimeFields(IAlgorithmicOrderParameterConfiguration customStartTime, IAlgorithmicOrderParameterConfiguration customEndTime, TradingTimesInfo tradingScheduleTimes, InstrumentData instrument, IList<IValidationInfo> validationResult, DateTime utcNow, bool isMarketClosed);
        void ValidateOrderQuantity(double exchangeRate, double minimumAmountUsd, double price, double amount, InstrumentData instrument, IList<IValidationInfo> validationResult);
        /// <summary>
        /// specifiedParameters is a list of parameter ids, the same shape of list that the rule and
        /// pattern Validate methods take.
        /// </summary>
        void ValidateParameters(IEnumerable<IAlgorithmicOrderParameterConfiguration> configurations, IList<int> specifiedParameters, InstrumentData instrument, IList<IValidationInfo> validationResult);
        void ValidateMinVolumeParameter(IAlgorithmicOrderParameterConfiguration minVolumeProportion, IAlgorithmicOrderParameterConfiguration participationRate, IList<IValidationInfo> validationResult);
    }
}
