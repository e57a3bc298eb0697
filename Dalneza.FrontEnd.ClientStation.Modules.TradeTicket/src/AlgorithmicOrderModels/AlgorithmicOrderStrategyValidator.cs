/*
 * Checks algorithmic order parameters and related order fields, and appends ValidationInfo entries
 * to a list the caller supplies without ever clearing it. Each entry has a status (Error, Warning
 * or Information) and a source name. ValidateParameters walks each parameter configuration and
 * applies its rules and the mandatory check. For an enabled value, a type-specific step fills one
 * shared ParameterValidationStateInfo with the value, its bounds and display text, and a common
 * min/max comparison then reads them. The public quantity, time, volume and order-value methods
 * are separate entry points; ValidateTimeFields checks custom start and end times against the
 * trading schedule, the current market time, rolled-forward dates and closed periods.
 */
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    /// <summary>
    /// Apart from the working object below, no state is kept; every helper is static and gets what
    /// it needs through parameters.
    /// </summary>
    public class AlgorithmicOrderStrategyValidator : IAlgorithmicOrderStrategyValidator
    {

        /// <summary>
        /// Scratch state for one configuration at a time. ValidateParameters resets it and stores
        /// the value, the type-specific methods set comparable bounds and display strings, and
        /// ValidateMinMaxValuesGeneral reads them.
        /// </summary>
        private readonly ParameterValidationStateInfo _parameterValidationStateInfo;

        public AlgorithmicOrderStrategyValidator()
        {
            _parameterValidationStateInfo = new ParameterValidationStateInfo();
        }

        /// <summary>
        /// Configurations are processed in order and their results appended to validationResult; a
        /// null sequence returns with nothing added. specifiedParameters goes only to the
        /// configuration rules, and instrument is used only for price formatting and the rounding
        /// hint on numeric values.
        /// </summary>
        public void ValidateParameters(
            IEnumerable<IAlgorithmicOrderParameterConfiguration> configurations,
            IList<int> specifiedParameters,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult
        )
        {
            if (configurations == null)
            {
                return;
            }
            foreach (var config in configurations)
            {
                // Rule and mandatory checks run for every configuration, enabled or not, and
                // before any range check, so their entries come before range errors for the same
                // parameter.
                ValidateAlgorithmicOrderParameterRules(specifiedParameters, validationResult, config);
                ValidateMandatoryAlgorithmicOrderParameter(validationResult, config);

                var metaStrategyInfo = config.OrderMetaParameterStrategyInfo;
                // Disabled parameters and those without strategy bounds get no range check.
                if (metaStrategyInfo != null && config.Enabled)
                {
                    // Reset comes first so the one shared state object starts over for this
                    // configuration before its value is stored.
                    _parameterValidationStateInfo.Reset();
                    // The 'as' cast gives null for a null value or one that is not IComparable,
                    // and a null value skips all range checks below.
                    _parameterValidationStateInfo.ActualValue = config.Value as IComparable;

                    if (_parameterValidationStateInfo.ActualValue != null)
                    {
                        // DateTime values may be cut to a time of day and int values are turned
                        // into double; any other comparable type goes straight to the general
                        // comparison.
                        if (_parameterValidationStateInfo.ActualValue is DateTime)
                        {
                            ValidateDateTimeValues(metaStrategyInfo, _parameterValidationStateInfo, config);
                        }
                        else if (_parameterValidationStateInfo.ActualValue is double || _parameterValidationStateInfo.ActualValue is int)
                        {
                            ValidateNumericValues(metaStrategyInfo, _parameterValidationStateInfo, config, instrument, validationResult);
                        }

                        // Errors are only raised here, comparing against whatever bounds the
                        // branch above stored and quoting the display strings it prepared.
                        ValidateMinMaxValuesGeneral(_parameterValidationStateInfo, config, validationResult);
                    }
                }
            }
        }

        /// <summary>
        /// Each rule is evaluated against specifiedParameters. A Match adds nothing,
        /// MatchWithDefault adds a Warning and NoMatch an Error, using the rule's description as
        /// the message and the parameter's validation source name as the source. A null Rules
        /// collection adds nothing.
        /// </summary>
        private static void ValidateAlgorithmicOrderParameterRules(
            IList<int> specifiedParameters,
            IList<IValidationInfo> validationResult,
            IAlgorithmicOrderParameterConfiguration config
        )
        {
            if (config.Rules != null)
            {
                foreach (var rule in config.Rules)
                {
                    var result = rule.Validate(specifiedParameters);
                    if (result != AlgorithmicOrderRuleResult.Match)
                    {
                        var status = ValidationStatus.Success;

                        if (result == AlgorithmicOrderRuleResult.MatchWithDefault)
                        {
                            status = ValidationStatus.Warning;
                        }
                        else if (result == AlgorithmicOrderRuleResult.NoMatch)
                        {
                            status = ValidationStatus.Error;
                        }

                        var info = new ValidationInfo(status, config.MetaParameter.ValidationSourceName(), rule.RuleDescription);
                        validationResult.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// Adds an Error when the order parameter info marks the parameter mandatory but the
        /// configuration is disabled. Without OrderParameterInfo a parameter is never treated as
        /// mandatory, and the value itself is not inspected.
        /// </summary>
        private static void ValidateMandatoryAlgorithmicOrderParameter(
            IList<IValidationInfo> validationResult,
            IAlgorithmicOrderParameterConfiguration config
        )
        {
            if (config.OrderParameterInfo != null)
            {
                if (config.OrderParameterInfo.IsMandatory)
                {
                    if (!config.Enabled)
                    {
                        var info = new ValidationInfo(ValidationStatus.Error, config.MetaParameter.ValidationSourceName(), Strings.MandatoryParameterError);
                        validationResult.Add(info);
                    }
                }
            }
        }

        #region Parameter type Validations

        /// <summary>
        /// Only prepares state and adds no results. For UTCTIMEONLY, value and bounds are reduced
        /// to times of day, so dates are ignored: an actual 09:30 against a minimum of 10:00 on any
        /// date later fails the min check. Every other data type, UTCTIMESTAMP included, compares
        /// full DateTime values.
        /// </summary>
        private static void ValidateDateTimeValues(
            AlgorithmicOrderMetaParameterStrategyInfo metaStrategyInfo,
            ParameterValidationStateInfo stateInfo,
            IAlgorithmicOrderParameterConfiguration config
        )
        {
            switch (config.DataType)
            {
                case "UTCTIMEONLY":
                    // The DateTime becomes a TimeSpan time of day, so the bounds must become
                    // TimeSpans too; TimeSpan.CompareTo rejects a DateTime argument.
                    stateInfo.ActualValue = Convert.ToDateTime(stateInfo.ActualValue).TimeOfDay;

                    if (metaStrategyInfo.MinDateTimeValue.HasValue)
                    {
                        stateInfo.MinValue = metaStrategyInfo.MinDateTimeValue.Value.TimeOfDay;
                    }
                    else
                    {
                        // A missing bound is stored as null, which the general comparison treats
                        // as no limit.
                        stateInfo.MinValue = null;
                    }

                    if (metaStrategyInfo.MaxDateTimeValue.HasValue)
                    {
                        stateInfo.MaxValue = metaStrategyInfo.MaxDateTimeValue.Value.TimeOfDay;
                    }
                    else
                    {
                        stateInfo.MaxValue = null;
                    }

                    if (stateInfo.MinValue != null)
                    {
                        var time = (TimeSpan)stateInfo.MinValue;
                        // The bound time is placed on today's date only so it can go through the
                        // DateTime formatter, which shows it without seconds.
                        stateInfo.DisplayMin = Formatting.FormatTimeWithoutSeconds(DateTime.Now.Date.Add(time));
                    }

                    if (stateInfo.MaxValue != null)
                    {
                        var time = (TimeSpan)stateInfo.MaxValue;
                        stateInfo.DisplayMax = Formatting.FormatTimeWithoutSeconds(DateTime.Now.Date.Add(time));
                    }
                    break;

                case "UTCTIMESTAMP":
                default:
                    // Assigning a Nullable<DateTime> without a value boxes to null, so a missing
                    // bound needs no separate HasValue test here.
                    stateInfo.MinValue = metaStrategyInfo.MinDateTimeValue;
                    stateInfo.MaxValue = metaStrategyInfo.MaxDateTimeValue;

                    if (stateInfo.MinValue != null)
                    {
                        var minTime = Convert.ToDateTime(stateInfo.MinValue);
                        stateInfo.DisplayMin = Formatting.FormatDateTime(minTime);
                    }
                    if (stateInfo.MaxValue != null)
                    {
                        var maxTime = Convert.ToDateTime(stateInfo.MaxValue);
                        stateInfo.DisplayMax = Formatting.FormatDateTime(maxTime);
                    }
                    break;
            }
        }

        /// <summary>
        /// Prepares numeric bounds and display text and may add an Information hint; range errors
        /// come later. PRICE uses the instrument's price format (skipped without an instrument),
        /// PERCENTAGE rounds the bounds themselves, and other data types use plain ToString.
        /// Without OrderMetaParameterInfo the bounds are still set, but no display text or hint is
        /// produced.
        /// </summary>
        private static void ValidateNumericValues(
            AlgorithmicOrderMetaParameterStrategyInfo metaStrategyInfo,
            ParameterValidationStateInfo stateInfo,
            IAlgorithmicOrderParameterConfiguration config,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult
        )
        {
            if (stateInfo.ActualValue is int)
            {
                // An int is turned into a double so the later CompareTo matches the float bounds;
                // Int32.CompareTo throws on a boxed double.
                stateInfo.ActualValue = Convert.ToDouble(stateInfo.ActualValue);
            }

            // Both bounds come from the strategy's float limits whatever the numeric DataType; a
            // null limit means no check on that side.
            stateInfo.MinValue = metaStrategyInfo.MinFloatValue;
            stateInfo.MaxValue = metaStrategyInfo.MaxFloatValue;

            if (config.OrderMetaParameterInfo != null)
            {
                if (config.OrderMetaParameterInfo.DataType == "PRICE")
                {
                    if (stateInfo.MinValue != null && instrument != null)
                    {
                        stateInfo.DisplayMin = Formatting.FormatOrderPrice(Convert.ToDouble(stateInfo.MinValue), instrument, PriceValidity.NotApplicable);
                    }
                    if (stateInfo.MaxValue != null && instrument != null)
                    {
                        stateInfo.DisplayMax = Formatting.FormatOrderPrice(Convert.ToDouble(stateInfo.MaxValue), instrument, PriceValidity.NotApplicable);
                    }
                }
                else if (config.OrderMetaParameterInfo.DataType == "PERCENTAGE")
                {
                    if (stateInfo.MinValue != null)
                    {
                        // Rounding changes the enforced bound as well as the displayed one: a
                        // minimum of 0.1234 becomes 0.12, so an actual 0.121 passes. Math.Round
                        // here rounds halves to even.
                        stateInfo.MinValue = Math.Round(Convert.ToDouble(stateInfo.MinValue), 2);
                        stateInfo.DisplayMin = Formatting.FormatPercent(Convert.ToDouble(stateInfo.MinValue), 0, true);
                    }
                    if (stateInfo.MaxValue != null)
                    {
                        stateInfo.MaxValue = Math.Round(Convert.ToDouble(stateInfo.MaxValue), 2);
                        stateInfo.DisplayMax = Formatting.FormatPercent(Convert.ToDouble(stateInfo.MaxValue), 0, true);
                    }
                }
                else
                {
                    if (stateInfo.MinValue != null)
                    {
                        // Other numeric types show the raw bound with default culture formatting.
                        stateInfo.DisplayMin = stateInfo.MinValue.ToString();
                    }
                    if (stateInfo.MaxValue != null)
                    {
                        stateInfo.DisplayMax = stateInfo.MaxValue.ToString();
                    }
                }

                // The rounding hint applies to every non-percentage numeric type when an
                // instrument is known, and the suggestion is always formatted as an order price.
                // It is added with Information status, not as an error.
                if (config.OrderMetaParameterInfo.DataType != "PERCENTAGE" && instrument != null)
                {
                    var value = Convert.ToDouble(stateInfo.ActualValue);
                    // When DoublesDiffer reports the value and its Floor3 result as different, the
                    // Floor3 result is offered as the suggested value.
                    var roundedValue = MathHelper.Floor3(value);
                    if (MathHelper.DoublesDiffer(value, roundedValue))
                    {
                        var infoText = string.Format(Strings.SuggestedRoundedValueDiffers1, Formatting.FormatOrderPrice(roundedValue, instrument, PriceValidity.NotApplicable));
                        validationResult.Add(new ValidationInfo(ValidationStatus.Information,
                            config.MetaParameter.ValidationSourceName(), infoText));
                    }
                }
            }
        }

        /// <summary>
        /// Adds an Error when the value is below MinValue or above MaxValue; a value equal to a
        /// bound passes. Each bound is checked on its own. ActualValue and the bound must be the
        /// same comparable type, which the preparation methods arrange for DateTime, TimeSpan and
        /// double.
        /// </summary>
        private static void ValidateMinMaxValuesGeneral(
            ParameterValidationStateInfo stateInfo,
            IAlgorithmicOrderParameterConfiguration config,
            IList<IValidationInfo> validationResult
        )
        {
            if (stateInfo.MinValue != null)
            {
                if (stateInfo.ActualValue.CompareTo(stateInfo.MinValue) < 0)
                {
                    var infoText = string.Format(Strings.MinValueError1, stateInfo.DisplayMin);
                    validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                        config.MetaParameter.ValidationSourceName(), infoText));
                }
            }

            if (stateInfo.MaxValue != null)
            {
                if (stateInfo.ActualValue.CompareTo(stateInfo.MaxValue) > 0)
                {
                    var infoText = string.Format(Strings.MaxValueError1, stateInfo.DisplayMax);
                    validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                        config.MetaParameter.ValidationSourceName(), infoText));
                }
            }
        }

        #endregion

        #region Other Validations

        #region ValidateMinimumQuantityField

        /// <summary>
        /// Adds an Error under the MinimumQuantity source when minQuantity exceeds quantity.
        /// Equality passes: with an order quantity of 100, a minimum of 100 adds nothing and 101
        /// adds an error.
        /// </summary>
        public void ValidateMinimumQuantityField(
            double quantity,
            double minQuantity,
            IList<IValidationInfo> validationResult
        )
        {
            if (minQuantity > quantity)
            {
                var info = new ValidationInfo(ValidationStatus.Error,
                    AlgorithmicOrderMetaParameter.MinimumQuantity.ValidationSourceName(),
                    Strings.MinimumQuantityValidation);
                validationResult.Add(info);
            }
        }

        #endregion

        #region ValidateDisplayQuantityField

        /// <summary>
        /// Adds an Error under the DisplayQuantity source when displayQuantity is larger than the
        /// order quantity; equal values pass.
        /// </summary>
        public void ValidateDisplayQuantityField(
            double quantity,
            double displayQuantity,
            IList<IValidationInfo> validationResult
        )
        {
            if (displayQuantity > quantity)
            {
                var info = new ValidationInfo(ValidationStatus.Error,
                    AlgorithmicOrderMetaParameter.DisplayQuantity.ValidationSourceName(),
                    Strings.MinimumQuantityValidation);
                validationResult.Add(info);
            }
        }

        #endregion

        #region ValidateTimeFields

        /// <summary>
        /// DateTime.MinValue in either schedule bound means the instrument has no trading schedule
        /// information. In that case each enabled custom time only gets a Warning, and none of the
        /// other time checks run. When both bounds are set, all checks are delegated.
        /// </summary>
        public void ValidateTimeFields(
            IAlgorithmicOrderParameterConfiguration customStartTime,
            IAlgorithmicOrderParameterConfiguration customEndTime,
            TradingTimesInfo tradingScheduleTimes,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult,
            DateTime utcNow,
            bool isMarketClosed
            )
        {
            if (tradingScheduleTimes.StartTime == DateTime.MinValue || tradingScheduleTimes.EndTime == DateTime.MinValue)
            {
                // Given instrument has no trading schedule information 
                if (customStartTime != null && customStartTime.Enabled)
                {
                    var info = new ValidationInfo(ValidationStatus.Warning,
                        AlgorithmicOrderMetaParameter.StartTime.ValidationSourceName(),
                        Strings.TradingScheduleInfoValidation);
                    validationResult.Add(info);
                }

                if (customEndTime != null && customEndTime.Enabled)
                {
                    var info = new ValidationInfo(ValidationStatus.Warning,
                        AlgorithmicOrderMetaParameter.EndTime.ValidationSourceName(),
                        Strings.TradingScheduleInfoValidation);
                    validationResult.Add(info);
                }
            }
            else
            {
                ValidateTimeFieldsInternal(customStartTime, customEndTime, tradingScheduleTimes, instrument,
                    validationResult, utcNow, isMarketClosed);
            }
        }

        /// <summary>
        /// The checks depend on which custom fields exist. When both exist and are enabled, start
        /// must be before end. Each enabled time must lie within the schedule's start and end, and
        /// an enabled end time is also compared with the current market time. The roll-forward and
        /// closed-period checks then run in every case, even when both fields are null.
        /// </summary>
        private static void ValidateTimeFieldsInternal(
            IAlgorithmicOrderParameterConfiguration customStartTime,
            IAlgorithmicOrderParameterConfiguration customEndTime,
            TradingTimesInfo tradingScheduleTimes,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult,
            DateTime utcNow,
            bool isMarketClosed
            )
        {
            if (customStartTime != null && customEndTime != null)
            {
                // Both values are converted before the Enabled checks, so each existing
                // configuration's value must be null or convertible to DateTime even when it is
                // disabled.
                var parameterStartTime = Convert.ToDateTime(customStartTime.Value);
                var parameterEndTime = Convert.ToDateTime(customEndTime.Value);

                if (customStartTime.Enabled && customEndTime.Enabled)
                {
                    // Equal times also fail: a start of 10:00 with an end of 10:00 gives an Error
                    // on the start field only.
                    if (parameterStartTime >= parameterEndTime)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                            AlgorithmicOrderMetaParameter.StartTime.ValidationSourceName(), Strings.StartOverEndTimeValidation));
                    }
                }

                if (customStartTime.Enabled)
                {
                    // The range is inclusive at both ends: with a schedule of 08:00 to 16:30, a
                    // start of exactly 16:30 passes and 16:31 fails. The message shows the
                    // schedule bounds without time zone conversion.
                    if (parameterStartTime < tradingScheduleTimes.StartTime || parameterStartTime > tradingScheduleTimes.EndTime)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                            AlgorithmicOrderMetaParameter.StartTime.ValidationSourceName(),
                            string.Format(Strings.StartEndTimeRangeValidation2,
                            Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.StartTime, DateTimeFormatFlags.NoTimeZoneConversion), Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.EndTime, DateTimeFormatFlags.NoTimeZoneConversion))));
                    }
                }

                if (customEndTime.Enabled)
                {
                    if (parameterEndTime < tradingScheduleTimes.StartTime || parameterEndTime > tradingScheduleTimes.EndTime)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                            AlgorithmicOrderMetaParameter.EndTime.ValidationSourceName(),
                            string.Format(Strings.StartEndTimeRangeValidation2,
                            Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.StartTime, DateTimeFormatFlags.NoTimeZoneConversion), Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.EndTime, DateTimeFormatFlags.NoTimeZoneConversion))));
                    }

                    // This runs even when the range check above has already failed, so one end
                    // time can get both errors.
                    ValidateEndTimeAgainstCurrentMarketTime(parameterEndTime, instrument, validationResult, utcNow);
                }
            }
            else if (customStartTime == null && customEndTime != null)
            {
                if (customEndTime.Enabled)
                {
                    var parameterEndTime = Convert.ToDateTime(customEndTime.Value);

                    if (parameterEndTime < tradingScheduleTimes.StartTime || parameterEndTime > tradingScheduleTimes.EndTime)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                            AlgorithmicOrderMetaParameter.EndTime.ValidationSourceName(),
                            string.Format(Strings.StartEndTimeRangeValidation2,
                            Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.StartTime, DateTimeFormatFlags.NoTimeZoneConversion),
                            Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.EndTime, DateTimeFormatFlags.NoTimeZoneConversion))));
                    }

                    ValidateEndTimeAgainstCurrentMarketTime(parameterEndTime, instrument, validationResult, utcNow);
                }
            }
            else if (customStartTime != null && customEndTime == null)
            {
                if (customStartTime.Enabled)
                {
                    var parameterStartTime = Convert.ToDateTime(customStartTime.Value);

                    if (parameterStartTime < tradingScheduleTimes.StartTime || parameterStartTime > tradingScheduleTimes.EndTime)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                            AlgorithmicOrderMetaParameter.StartTime.ValidationSourceName(),
                            string.Format(Strings.StartEndTimeRangeValidation2,
                            Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.StartTime, DateTimeFormatFlags.NoTimeZoneConversion), Formatting.FormatTimeWithoutSeconds(tradingScheduleTimes.EndTime, DateTimeFormatFlags.NoTimeZoneConversion))));
                    }
                }
            }

            // Both checks below do their own null and Enabled tests, so they are called whichever
            // branch above was taken.
            ValidateIfDatesRollForward(customStartTime, customEndTime, tradingScheduleTimes, instrument,
                validationResult, utcNow, isMarketClosed);

            ValidateIfTimesAreNotBothInBreak(customStartTime, customEndTime, instrument, validationResult);
        }

        /// <summary>
        /// Runs only when the market is closed. The current date at the market is computed from
        /// utcNow. An enabled start or end gets a Warning when the schedule's date for that bound
        /// is later than this date. A schedule bound on the same or an earlier date adds nothing.
        /// </summary>
        private static void ValidateIfDatesRollForward(
            IAlgorithmicOrderParameterConfiguration customStartTime,
            IAlgorithmicOrderParameterConfiguration customEndTime,
            TradingTimesInfo tradingScheduleTimes,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult,
            DateTime utcNow,
            bool isMarketClosed
            )
        {
            if (isMarketClosed)
            {
                var currentMarketTime = TimeZoneHelper.GetMarketTimeFromUtcTime(instrument, utcNow);

                if (customStartTime != null && customStartTime.Enabled)
                {
                    if (currentMarketTime.Date < tradingScheduleTimes.StartTime.Date)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Warning,
                            AlgorithmicOrderMetaParameter.StartTime.ValidationSourceName(), Strings.StartOfTradingRolledForward));
                    }
                }

                if (customEndTime != null && customEndTime.Enabled)
                {
                    if (currentMarketTime.Date < tradingScheduleTimes.EndTime.Date)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Warning,
                            AlgorithmicOrderMetaParameter.EndTime.ValidationSourceName(), Strings.EndOfTradingRolledForward));
                    }
                }
            }
        }

        /// <summary>
        /// Adds an Error on each enabled time when no schedule item covering the period from start
        /// to end has an open market state. It needs a valid instrument with an exchange and a time
        /// zone, plus a schedule item at or before midnight of the reference day; otherwise it adds
        /// nothing.
        /// </summary>
        private static void ValidateIfTimesAreNotBothInBreak(
            IAlgorithmicOrderParameterConfiguration customStartTime,
            IAlgorithmicOrderParameterConfiguration customEndTime,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult
            )
        {
            if (instrument != null && instrument.IsValid && instrument.Exchange != null)
            {
                if (instrument.Exchange.TimeZoneId != null)
                {
                    if (customStartTime != null || customEndTime != null)
                    {
                        // The reference date comes from the start configuration, or from the end
                        // when there is no start, even if that configuration is disabled.
                        var referenceTime = Convert.ToDateTime((customStartTime ?? customEndTime).Value);

                        var parameterStartTime = referenceTime.Date;
                        // The default window is the whole reference day, from midnight to one
                        // millisecond before the next midnight.
                        var parameterEndTime = parameterStartTime.AddDays(1).AddMilliseconds(-1);

                        var instrumentTradingSchedule = InstrumentTradingSchedulesProvider.GetScheduleInMarketLocalTime(instrument);

                        List<TradingScheduleItem> tradingSchedule = instrumentTradingSchedule.Where(o => parameterStartTime <= o.Time && o.Time <= parameterEndTime).OrderBy(o => o.Time).ToList();

                        // The last item before midnight is put first, because it gives the market
                        // state in force when the day begins.
                        TradingScheduleItem eodItem = instrumentTradingSchedule.Where(o => o.Time < parameterStartTime).OrderBy(o => o.Time).LastOrDefault();
                        if (eodItem != null)
                        {
                            tradingSchedule.Insert(0, eodItem);
                        }

                        // This is non-zero only when some item lies at or before midnight, that
                        // is, when the state at the start of the day is known; otherwise the check
                        // is skipped.
                        var isBeforeMarketDateCount = tradingSchedule.Where(o => o.Time <= parameterStartTime).Count();

                        if (isBeforeMarketDateCount > 0)
                        {
                            // A flag becomes true only for an enabled field. That field's time
                            // then narrows the window and the field is marked to receive an error.
                            // A disabled field keeps the day boundary and gets no error.
                            var startDateInBreak = false;
                            if (customStartTime != null && customStartTime.Enabled)
                            {
                                startDateInBreak = true;
                                parameterStartTime = Convert.ToDateTime(customStartTime.Value);
                            }

                            var endDateInBreak = false;
                            if (customEndTime != null && customEndTime.Enabled)
                            {
                                endDateInBreak = true;
                                parameterEndTime = Convert.ToDateTime(customEndTime.Value);
                            }

                            // Collects the item in force at the window start plus every change
                            // strictly inside the window. For example, take a schedule closing at
                            // 17:00 the day before and opening at 09:00. A start of 07:00 and an
                            // end of 08:00 leave only the 17:00 item, so both fields get errors,
                            // while an end of 10:00 also brings in the 09:00 item.
                            var startTradingScheduleItem = tradingSchedule.Where(o => o.Time <= parameterStartTime).OrderBy(o => o.Time).LastOrDefault();
                            List<TradingScheduleItem> tradingScheduleItems = tradingSchedule.Where(o => parameterStartTime < o.Time && o.Time < parameterEndTime).ToList();
                            if (startTradingScheduleItem != null)
                            {
                                tradingScheduleItems.Insert(0, startTradingScheduleItem);
                            }

                            if (!tradingScheduleItems.Any(o => TradeHelper.IsMarketOpened(o.State)))
                            {
                                if (startDateInBreak)
                                {
                                    validationResult.Add(new ValidationInfo(ValidationStatus.Error, AlgorithmicOrderMetaParameter.StartTime.ValidationSourceName(), Strings.StartEndTimesAreInsideMarketClosedPeriodValidation));
                                }

                                if (endDateInBreak)
                                {
                                    validationResult.Add(new ValidationInfo(ValidationStatus.Error, AlgorithmicOrderMetaParameter.EndTime.ValidationSourceName(), Strings.StartEndTimesAreInsideMarketClosedPeriodValidation));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an Error only when the end time is on the market's current date and at or before
        /// the current market time; an end on another date is not compared. With a market time of
        /// 14:30, an end of 14:30 today fails, 14:31 passes, and 10:00 tomorrow passes.
        /// </summary>
        private static void ValidateEndTimeAgainstCurrentMarketTime(
            DateTime parameterEndTime,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult,
            DateTime utcNow
            )
        {
            if (instrument != null && instrument.IsValid && instrument.Exchange != null)
            {
                if (instrument.Exchange.TimeZoneId != null)
                {
                    var currentMarketTime = GetCurrentMarketTime(instrument, utcNow);

                    if (parameterEndTime.TimeOfDay <= currentMarketTime.TimeOfDay && parameterEndTime.Date == currentMarketTime.Date)
                    {
                        validationResult.Add(new ValidationInfo(ValidationStatus.Error,
                            AlgorithmicOrderMetaParameter.EndTime.ValidationSourceName(),
                            string.Format(Strings.EndTimeBelowCurrentMarketTimeValidation1,
                            Formatting.FormatTimeWithoutSeconds(currentMarketTime, DateTimeFormatFlags.NoTimeZoneConversion))));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the exchange's offset for utcNow to utcNow itself: with an offset of +1 hour, 13:30
        /// UTC gives 14:30. TimeZoneId.Value is read directly, so its caller checks TimeZoneId for
        /// null first.
        /// </summary>
        private static DateTime GetCurrentMarketTime(InstrumentData instrument, DateTime utcNow)
        {
            var timeZoneOffSet = TimeZoneHelper.GetTimeZoneOffset(instrument.Exchange.TimeZoneId.Value, utcNow);
            var exchangeDateTime = utcNow.Add(timeZoneOffSet);
            DateTime.SpecifyKind(exchangeDateTime, DateTimeKind.Unspecified);

            return exchangeDateTime;
        }

        #endregion

        #region ValidateMinVolumeParameter

        /// <summary>
        /// Adds an Error on MinVolProp when both configurations are enabled and the minimum volume
        /// proportion is not lower than the participation rate. Both values are passed through
        /// Rounding.RoundToDecimals with 2 before comparing. Equal values fail: 0.25 against 0.25
        /// is an error, while 0.24 against 0.25 is not.
        /// </summary>
        public void ValidateMinVolumeParameter(
            IAlgorithmicOrderParameterConfiguration minVolumeProportion,
            IAlgorithmicOrderParameterConfiguration participationRate,
            IList<IValidationInfo> validationResult
        )
        {
            if (minVolumeProportion != null && minVolumeProportion.Enabled)
            {
                if (participationRate != null && participationRate.Enabled)
                {
                    if (Rounding.RoundToDecimals(Convert.ToDouble(minVolumeProportion.Value), 2) >= Rounding.RoundToDecimals(Convert.ToDouble(participationRate.Value), 2))
                    {
                        var info = new ValidationInfo(ValidationStatus.Error, AlgorithmicOrderMetaParameter.MinVolProp.ValidationSourceName(),
                            Strings.MinVolumeParameterValidation);
                        validationResult.Add(info);
                    }
                }
            }
        }

        #endregion

        #region ValidateOrderQuantity

        /// <summary>
        /// Values the order as price times the instrument's figure size times amount, and compares
        /// it with OrderHelper's minimum order value for the exchange rate and USD minimum. For
        /// example, a price of 1.5, a figure size of 100 and an amount of 10 give 1500. A
        /// non-positive figure size counts as 1, and without an instrument nothing is checked.
        /// </summary>
        public void ValidateOrderQuantity(
            double exchangeRate,
            double minimumAmountUsd,
            double price,
            double amount,
            InstrumentData instrument,
            IList<IValidationInfo> validationResult
        )
        {
            // A market order's price is the auto-suggest marker (no price, as NaN), not a price to value the order at.
            if (instrument != null && !PriceHelper.IsNaNOrAutoSuggestPriceValue(price))
            {
                var figureSize = instrument.FigureSize > 0 ? instrument.FigureSize : 1;
                price *= figureSize;

                var orderValue = price * amount;
                var requiredMinimumOrderValue = OrderHelper.GetMinimumOrderValue(exchangeRate, minimumAmountUsd);

                if (orderValue < requiredMinimumOrderValue)
                {
                    // The price passed on already includes the figure size, so any minimum
                    // quantity in the message is computed from the scaled price.
                    var errorMessage = GetMinimumQuantityDetails(exchangeRate, minimumAmountUsd, price, instrument);

                    // The same message is added twice, once under the literal "Amount" source and
                    // once under the QuantityValidation source.
                    var amountInfo = new ValidationInfo(ValidationStatus.Error, "Amount", errorMessage);
                    var extraInfo = new ValidationInfo(ValidationStatus.Error, AlgorithmicOrderMetaParameter.QuantityValidation.ValidationSourceName(), errorMessage);

                    validationResult.Add(amountInfo);
                    validationResult.Add(extraInfo);
                }
            }
        }

        /// <summary>
        /// Picks the message from what the computed numbers allow. When the minimum value differs
        /// from minimumAmountUsd, it is shown in the instrument's currency next to the USD figure,
        /// with the minimum quantity as well when that is a number. Otherwise the quantity is added
        /// when it is a number, or when the instrument is missing or invalid; else only the USD
        /// amount is shown.
        /// </summary>
        private static string GetMinimumQuantityDetails(double exchangeRate, double minimumAmountUsd, double price,
            InstrumentData instrument)
        {
            string details;

            var minQuantity = OrderHelper.GetMinimumOrderQuantity(exchangeRate, minimumAmountUsd, price);
            var minValue = OrderHelper.GetMinimumOrderValue(exchangeRate, minimumAmountUsd);

            var minOrderValueInUsdString = Formatting.FormatCurrency(minimumAmountUsd, "USD", PriceValidity.NotApplicable);
            var minOrderQuantity = Formatting.FormatAmount(minQuantity);
            var minOrderValueInCurrency = instrument != null ? Formatting.FormatCurrency(minValue, instrument.Currency, PriceValidity.NotApplicable) : null;

            // This is an exact double comparison: when the computed minimum value equals the USD
            // minimum, the currency amount is left out of the message.
            if (!double.IsNaN(minValue) && !double.IsNaN(minQuantity) && minValue != minimumAmountUsd)
            {
                details = string.Format(Strings.MinimumOrderQuantity3, minOrderValueInUsdString, minOrderValueInCurrency, minOrderQuantity);
            }
            else if (!double.IsNaN(minValue) && minValue != minimumAmountUsd)
            {
                details = string.Format(Strings.MinimumOrderQuantityNoUnits2, minOrderValueInUsdString, minOrderValueInCurrency);
            }
            else if (!double.IsNaN(minQuantity) || instrument == null || !instrument.IsValid)
            {
                details = string.Format(Strings.MinimumOrderQuantityWithUnits2, minOrderValueInUsdString, minOrderQuantity);
            }
            else
            {
                details = string.Format(Strings.MinimumOrderQuantity1, minOrderValueInUsdString);
            }

            return details;
        }
        #endregion

        #endregion
    }
}
