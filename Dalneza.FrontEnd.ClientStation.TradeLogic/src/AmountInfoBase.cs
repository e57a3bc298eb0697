using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Defines how the amount is spesified.
	/// </summary>
	internal abstract class AmountInfoBase
	{
		#region Private fields

		/// <summary>
		/// NaN marks a value as undefined. The getters report it as 0, and IsAmountValid and
		/// IsAmountValueValid test for it.
		/// </summary>
		private double _amount = Double.NaN;
		private double _amountValue = Double.NaN;

		private AmountInputFormat _amountFormat = AmountInputFormat.None;
		/// <summary>
		/// Holds the format that was in effect when the last ConvertValues ended. Comparing it with
		/// _amountFormat is how a format switch is detected.
		/// </summary>
		private AmountInputFormat _amountFormatPrevious = AmountInputFormat.None;
		
		/// <summary>
		/// Bit flags for the values changed since the last ConvertValues. The Amount and
		/// AmountValue flags are never set together.
		/// </summary>
		private Properties _changedProperties = Properties.None;
		/// <summary>
		/// Records the property the caller set last, which decides the direction of conversion.
		/// Nothing shown resets it, so it keeps its value across rounds.
		/// </summary>
		private Properties _activeProperty = Properties.None;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AmountInfoBase"/> class.
		/// </summary>
		/// <param name="tradeLogic">The trade logic object.</param>
		/// <exception cref="ArgumentNullException" >Parameter tradeLogic.</exception>
		internal AmountInfoBase(ITradeLogic tradeLogic)
		{
			if (tradeLogic == null)
			{
				throw new ArgumentNullException("tradeLogic");
			}

			TradeLogic = tradeLogic;
		}
        #endregion Constructors

		#region Events

		/// <summary>
		/// Occurs before the amount is changed.
		/// </summary>
		public event EventHandler<AmountInfoValidateEventArgs<double>> ValidatingAmount;

		/// <summary>
		/// Occurs before the amount value is changed.
		/// </summary>
		public event EventHandler<AmountInfoValidateEventArgs<double>> ValidatingAmountValue;

		/// <summary>
		/// Occurs before the value format is changed.
		/// </summary>
		public event EventHandler<AmountInfoValidateEventArgs<AmountInputFormat>> ValidatingAmountValueFormat;

		/// <summary>
		/// Occurs when the Amount property changes.
		/// </summary>
		public event EventHandler<AmountInfoValueChangedEventArgs<double>> AmountChanged;

		/// <summary>
		/// Occurs when the AmountValue property changes.
		/// </summary>
		public event EventHandler<AmountInfoValueChangedEventArgs<double>> AmountValueChanged;

		/// <summary>
		/// Occurs when the AmountValueFormat property changes.
		/// </summary>
		public event EventHandler<AmountInfoValueChangedEventArgs<AmountInputFormat>> AmountValueFormatChanged;

		/// <summary>
		/// Occurs when amount can not be set for some reason.
		/// It might occur because of insufficient funds, 
		/// because of incorrect amount (for example negative amount), or in some other cases.
		/// </summary>
		public event EventHandler<MessageEventArgs> UserMessage; 

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the underline ITradeLogic.
		/// </summary>
		/// <value>The ITradeLogic.</value>
		protected ITradeLogic TradeLogic { get; set; }

		/// <summary>
		/// Gets a value indicating whether amount is valid.
		/// </summary>
		public bool IsAmountValid
		{
			get
			{
				return !Double.IsNaN(_amount);
			}
		}

		/// <summary>
		/// Gets or sets the amount.
		/// If the getter is called, but the amount is undefined (invalid) then it returns 0.
		/// </summary>
		public double Amount
		{
			get
			{
				if (!IsAmountValid)
				{
					return 0;
				}

				return _amount;
			}
			set
			{
				// Amount becomes the active property even when the value is unchanged, so the next
				// ConvertValues derives AmountValue from Amount.
				_activeProperty = Properties.Amount;
				DoSetAmount(value, true, true);
			}
		}

		/// <summary>
		/// Gets a value indicating whether amount value is valid.
		/// </summary>
		public bool IsAmountValueValid
		{
			get
			{
				return !Double.IsNaN(_amountValue);
			}
		}

		/// <summary>
		/// Gets or sets the amount value.
		/// If the getter is called, but the amount is undefined (invalid) then it returns 0.
		/// </summary>
		/// <value>Amount value.</value>
		public double AmountValue
		{
			get
			{
				if (!IsAmountValueValid)
				{
					return 0;
				}

				return _amountValue;
			}
			set
			{
				_activeProperty = Properties.AmountValue;
				DoSetAmountValue(value, true, true);
			}
		}

		/// <summary>
		/// Gets or sets the amount format.
		/// </summary>
		/// <value>The amount format.</value>
		public AmountInputFormat AmountValueFormat
		{
			get
			{
				return _amountFormat;
			}
			set
			{
				// Changing the format does not change the active property, so conversion keeps
				// running in the last direction.
				DoSetAmountValueFormat(value, true);
			}
		}

		/// <summary>
		/// Gets the maximum amount.
		/// </summary>
		/// <value>The maximum amount.</value>
		public virtual double MaxAmount
		{
			get
			{
				return TradeLogic.MaxAmount;
			}
		}

		/// <summary>
		/// Gets a value indicating whether base price is valid.
		/// </summary>
		/// <value><c>true</c> if base price is valid; otherwise, <c>false</c>.</value>
		protected virtual bool IsBasePriceValid
		{
			get 
			{
				return TradeLogic.AreCurrentPricesValidForTrade;
			}
		}

		/// <summary>
		/// Gets the price to contract factor.
		/// </summary>
		/// <value>The price to contract factor.</value>
		protected virtual double PriceToContractFactor
		{
			get
			{
				// Falls back to the instrument's FigureSize when the trade logic has no positive
				// factor, and to 0 when there is no instrument.
				if (TradeLogic.PriceToContractFactor > 0)
				{
					return TradeLogic.PriceToContractFactor;
				}
				else if (TradeLogic.Instrument != null)
				{
					return TradeLogic.Instrument.FigureSize;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets the size of the tick for default trading center.
		/// </summary>
		/// <value>The default size of the tick.</value>
		protected virtual double DefaultTickSize
		{
			get
			{
				return TradeLogic.DefaultTickSize;
			}
		}

		/// <summary>
		/// Gets a value indicating whether instrument can trade zero and negative values.
		/// </summary>
		/// <value>
		///   <c>true</c> if instrument can trade zero and negative values; otherwise, <c>false</c>.
		/// </value>
		protected virtual bool CanTradeZeroAndNegativePrices
		{
			get
			{
				return TradeLogic.Instrument != null && TradeLogic.Instrument.CanTradeZeroAndNegativePrices;
			}
		}
		
		#endregion

		#region Virtual methods

		/// <summary>
		/// Called before Amount is set (in the SetAmount method).
		/// </summary>
		protected virtual void OnValidatingAmount(double amount)
		{
			ValidatingAmount.SafeInvoke(this, new AmountInfoValidateEventArgs<double>(amount));			
		}

		/// <summary>
		/// Called before AmountValue is set.
		/// </summary>
		/// <param name="amountValue">The amount value.</param>
		protected virtual void OnValidatingAmountValue(double amountValue)
		{
			ValidatingAmountValue.SafeInvoke(this, new AmountInfoValidateEventArgs<double>(amountValue));			
		}

		/// <summary>
		/// Called before AmountFormat is set.
		/// </summary>
		/// <param name="amountValueFormat">Amount value foramt.</param>
		protected virtual void OnValidatingAmountValueFormat(AmountInputFormat amountValueFormat)
		{
			ValidatingAmountValueFormat.SafeInvoke(this, new AmountInfoValidateEventArgs<AmountInputFormat>(amountValueFormat));					
		}

		/// <summary>
		/// Called when the Amount changes.
		/// </summary>
		/// <param name="amount">The amount.</param>
		/// <param name="convertValues">if set to <c>true</c> values are converted.</param>
		protected virtual void OnAmountChanged(double amount, bool convertValues)
		{
			AmountChanged.SafeInvoke(this, new AmountInfoValueChangedEventArgs<double>(amount, convertValues));			
		}

		/// <summary>
		/// Called when the AmountValue changes.
		/// </summary>
		/// <param name="amountValue">The amount value.</param>
		/// <param name="convertValues">if set to <c>true</c> values are converted.</param>
		protected virtual void OnAmountValueChanged(double amountValue, bool convertValues)
		{
			AmountValueChanged.SafeInvoke(this, new AmountInfoValueChangedEventArgs<double>(amountValue, convertValues));			
		}

		/// <summary>
		/// Called when the ValueFormat changes.
		/// </summary>
		/// <param name="amountValueFormat">Amount value foramt.</param>
		/// <param name="convertValues">if set to <c>true</c> values are converted.</param>
		protected virtual void OnAmountValueFormatChanged(AmountInputFormat amountValueFormat, bool convertValues)
		{
			AmountValueFormatChanged.SafeInvoke(this, new AmountInfoValueChangedEventArgs<AmountInputFormat>(amountValueFormat, convertValues));			
		}

        /// <summary>
        /// Called when the amount can not be set for some reason.
        /// It might occur because of insufficient funds, because of incorrect amount (for example negative amount), or in some other cases.
        /// </summary>
        protected virtual void OnUserMessage(string text, MessageType messageType)
        {
            UserMessage.SafeInvoke(this, new MessageEventArgs(text, messageType));
        }

		#endregion

		#region Private methods

		private void DoSetAmount(double value, bool validate, bool convertValues)
		{
			// No validation, no flag and no event are raised when the value has not changed.
			if (MathHelper.DoublesDiffer(value, _amount))
			{
				if (validate)
				{
					OnValidatingAmount(value);
				}

				_amount = value;
				SetPropertyChanged(Properties.Amount);

				// convertValues is true only for calls from the public setters. Internal
				// conversions pass false, so listeners can tell a user edit from a derived update.
				OnAmountChanged(_amount, convertValues);
			}
		}

		private void DoSetAmountValue(double value, bool validate, bool convertValues)
		{
			if (MathHelper.DoublesDiffer(value, _amountValue))
			{
				if (validate)
				{
					OnValidatingAmountValue(value);
				}

				_amountValue = value;
				SetPropertyChanged(Properties.AmountValue);

				OnAmountValueChanged(_amountValue, convertValues);
			}
		}

		private void DoSetAmountValueFormat(AmountInputFormat value, bool convertValues)
		{
			if (value != _amountFormat)
			{
				// Format validation has no validate flag and runs on every real change, including
				// internal changes to Vol.
				OnValidatingAmountValueFormat(value);

				_amountFormat = value;
				SetPropertyChanged(Properties.AmountValueFormat);

				OnAmountValueFormatChanged(_amountFormat, convertValues);
			}
		}

		#endregion

		#region Protected internal methods

		/// <summary>
		/// Converts values.
		/// </summary>
		public void ConvertValues()
		{
			// The finally block always clears the change flags and calls EndInit, even when a
			// conversion throws.
			BeginInit();

			try
			{
				// Direction follows the last property set: Amount produces AmountValue and
				// AmountValue produces Amount. If neither has been set, only the previous format
				// is recorded.
				if (ShouldUpdateAmountValue())
				{
					UpdateAmountValue();
				}
				else if (ShouldUpdateAmount())
				{
					// When the format and the value changed in the same round, the value is
					// already in the new format. It is converted straight to Vol with no
					// previous-to-new step.
					if (IsPropertyChanged(Properties.AmountValueFormat) && IsPropertyChanged(Properties.AmountValue))
					{
						UpdateAmountAndFormat();	
					}
					else
					{
						UpdateAmount();	
					}
				}
				// Recorded only after conversion, so the previous format is still visible to
				// IsValueFormatChanged while the conversion runs.
				_amountFormatPrevious = _amountFormat;
			}
			finally
			{
				ClearChangedProperties();
				EndInit();
			}
		}

		private void UpdateAmount()
		{
			double priceToContractFactor = PriceToContractFactor;
			double tickSize = TradeLogic.DefaultTickSize;

			// When only the format switched, the existing value is first re-expressed in the new
			// format and then converted to Vol for Amount.
			if (IsValueFormatChanged())
			{
				double basePrice = GetBasePrice();

                // Convert from previous to Amount format
                // Obtain Amount Value
                double amountValue = AmountHelper.Convert(
					AmountValue, 
					_amountFormatPrevious, _amountFormat, 
					priceToContractFactor, tickSize, basePrice, true, CanTradeZeroAndNegativePrices);
				// Passes validate=false, so the validating events are not raised for derived
				// values.
				DoSetAmountValue(amountValue, false, false);

                // Convert to Vol
				double amount = AmountHelper.Convert(
					AmountValue, 
					_amountFormat, (AmountInputFormat)(int)AmountMode.Vol, 
					priceToContractFactor, tickSize, basePrice, true, CanTradeZeroAndNegativePrices);
				DoSetAmount(amount, false, false);
			}
			else if (IsValueFormatChangedToNone())
			{
                // Special case
				DoSetAmount(Double.NaN, false, false);
				DoSetAmountValue(Double.NaN, false, false);
			}
			else
			{
				double basePrice = GetBasePrice();

				// Convert to Vol
				double amount = AmountHelper.Convert(
					AmountValue, 
					AmountValueFormat, (AmountInputFormat)(int)AmountMode.Vol, 
					priceToContractFactor, tickSize, basePrice, true, CanTradeZeroAndNegativePrices);

				// Only this branch and UpdateAmountAndFormat apply the maximum-amount cap.
				ValidateAndSetAmount(amount);
			}
		}

		private void UpdateAmountAndFormat()
		{
			double priceToContractFactor = PriceToContractFactor;
			double tickSize = TradeLogic.DefaultTickSize;

			double basePrice = GetBasePrice();

			// Convert to Vol
			double amount = AmountHelper.Convert(
				_amountValue, 
				_amountFormat, (AmountInputFormat)(int)AmountMode.Vol, 
				priceToContractFactor, tickSize, basePrice, true, CanTradeZeroAndNegativePrices);

			ValidateAndSetAmount(amount);	
		}

		private void UpdateAmountValue()
		{
			double priceToContractFactor = PriceToContractFactor;
			double tickSize = TradeLogic.DefaultTickSize;

			// If no format has ever been chosen, the format defaults to Vol and Amount is copied
			// unchanged, because Amount is always held in Vol. An undefined Amount is copied as 0.
			if (IsValueFormatNone())
			{
				DoSetAmountValueFormat((AmountInputFormat)(int)AmountMode.Vol, false);
				DoSetAmountValue(Amount, false, false);
			}
			else if (IsValueFormatChangedToNone())
			{
			    // Special case
				DoSetAmount(Double.NaN, false, false);
				DoSetAmountValue(Double.NaN, false, false);
			}
			else if (IsAmountValid)
			{
				double basePrice = GetBasePrice();

				double newAmountValue = AmountHelper.Convert(
					Amount, 
					(AmountInputFormat)(int)AmountMode.Vol, _amountFormat, 
					priceToContractFactor, tickSize, basePrice, true, CanTradeZeroAndNegativePrices);
				DoSetAmountValue(newAmountValue, false, false);
			}
		}

		/// <summary>
		/// A NaN amount passes the check and is stored as undefined.
		/// </summary>
		private void ValidateAndSetAmount(double amount)
		{
			if (ValidateForMaxAmount(amount))
			{
				DoSetAmount(amount, false, false);
			}
			else
			{
				SetMaxAmountAndRaiseUserMessage();
			}	
		}

		/// <summary>
		/// Puts both values at the cap: Amount is set to MaxAmount and AmountValue is re-derived in
		/// the current format. The warning then shows the limit in the user's own format. For
		/// example, with a maximum of 1000 and an entry of 1500, Amount becomes 1000.
		/// </summary>
		private void SetMaxAmountAndRaiseUserMessage()
		{
			// Need to adjust Amount Value
			double basePrice = GetBasePrice();
			double priceToContractFactor = PriceToContractFactor;
			double tickSize = TradeLogic.DefaultTickSize;

			DoSetAmount(TradeLogic.MaxAmount, false, false);

			double amountValue = AmountHelper.Convert(
				TradeLogic.MaxAmount,
				(AmountInputFormat)(int)AmountMode.Vol, _amountFormat,
				priceToContractFactor, tickSize, basePrice, true, CanTradeZeroAndNegativePrices);
			DoSetAmountValue(amountValue, false, false);

			// Raise error
			OnUserMessage(
                string.Format(Strings.ErrorValueMustBeLessThan1, Formatting.FormatAmount(amountValue)),
				MessageType.Warning);
		}

		private bool ValidateForMaxAmount(double amount)
		{
			// An amount equal to the maximum is accepted. Only a larger one is capped.
			return Double.IsNaN(amount) || amount <= TradeLogic.MaxAmount;
		}

		/// <summary>
		/// Determines whether should update amount from amount value.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if should update amount from amount value; otherwise, <c>false</c>.
		/// </returns>
		protected bool ShouldUpdateAmount()
		{
			return _activeProperty == Properties.AmountValue;
		}

		/// <summary>
		/// Determines whether should update amount on price update.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if should update amount on price update; otherwise, <c>false</c>.
		/// </returns>
		protected bool ShouldUpdateAmountOnPriceUpdate()
		{
			// Only the Lot format qualifies.
			return AmountValueFormat == AmountInputFormat.Lot;
		}

		/// <summary>
		/// Determines whether should update amount value.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if should update amount value; otherwise, <c>false</c>.
		/// </returns>
		protected bool ShouldUpdateAmountValue()
		{
			return _activeProperty == Properties.Amount;
		}

		/// <summary>
		/// Determines whether should update amount value on price update.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if should update amount value on price update; otherwise, <c>false</c>.
		/// </returns>
		protected bool ShouldUpdateAmountValueOnPriceUpdate()
		{
			// A value of 0 includes an undefined AmountValue, because the getter returns 0 for
			// NaN.
			return (AmountValue == 0
				&& (AmountValueFormat == AmountInputFormat.Lot)
				&& ShouldUpdateAmountValue());
		}

		/// <summary>
		/// Determines whether the value format is changed.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if the value format is changed; otherwise, <c>false</c>.
		/// </returns>
		protected bool IsValueFormatChanged()
		{
			// A switch from or to None is not counted here. Those cases are handled by
			// IsValueFormatChangedToNone and IsValueFormatNone.
			return _amountFormat != AmountInputFormat.None &&
				_amountFormatPrevious != AmountInputFormat.None &&
				_amountFormatPrevious != _amountFormat;
		}

		/// <summary>
		/// Determines whether the value format is changed to none.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if the value format is changed to none; otherwise, <c>false</c>.
		/// </returns>
		protected bool IsValueFormatChangedToNone()
		{
			return _amountFormat == AmountInputFormat.None &&
				_amountFormatPrevious != AmountInputFormat.None;
		}

		/// <summary>
		/// Determines whether the value format is none.
		/// This method checks also current and previous format's values.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if the value format is none; otherwise, <c>false</c>.
		/// </returns>
		protected bool IsValueFormatNone()
		{
			// True only when no format was set either before or now.
			return _amountFormat == AmountInputFormat.None && _amountFormatPrevious == AmountInputFormat.None;
		}

		/// <summary>
		/// Determines whether property is changed.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <returns>
		/// 	<c>true</c> if property is changed; otherwise, <c>false</c>.
		/// </returns>
		private bool IsPropertyChanged(Properties property)
		{
			return (_changedProperties & property) != 0;
		}

		/// <summary>
		/// Gets the base price.
		/// </summary>
		/// <returns>The base price.</returns>
		protected virtual double GetBasePrice()
		{
			return TradeLogic.GetCurrentPrice();
		}

		#endregion Protected internal methods

		#region Internal methods

		/// <summary>
		/// Updates the amount and value.
		/// </summary>
		/// <param name="updateValue">if set to <c>true</c> updates the values.</param>
		/// <param name="updateAmount">if set to <c>true</c> updates the amounts.</param>
		protected void UpdateAmountAndValue(bool updateValue, bool updateAmount)
		{
			// The value is updated before the amount when both are requested.
			if (updateValue)
			{
				UpdateAmountValue();
			}
			if (updateAmount)
			{
				UpdateAmount();
			}
		}

		/// <summary>
		/// Sets the property changed.
		/// </summary>
		/// <param name="property">The property.</param>
		private void SetPropertyChanged(Properties property)
		{
			// Marking Amount clears the AmountValue flag and the reverse, so at most one of them
			// is flagged. The format flag is cleared only by ClearChangedProperties.
			switch (property)
			{
				case Properties.Amount:
					SetFlag(Properties.AmountValue, false);
					SetFlag(Properties.Amount, true);
					break;
				case Properties.AmountValue:
					SetFlag(Properties.Amount, false);
					SetFlag(Properties.AmountValue, true);
					break;
				case Properties.AmountValueFormat:
					SetFlag(Properties.AmountValueFormat, true);
					break;
			}

		}

		/// <summary>
		/// Clears the changed properties.
		/// </summary>
		public void ClearChangedProperties()
		{
			_changedProperties = Properties.None;
		}

		/// <summary>
		/// Sets the flag.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="value">if set to <c>true</c> sets the value.</param>
		private void SetFlag(Properties property, bool value)
		{
			if (value)
			{
				_changedProperties |= property;
			}
			else
			{
				_changedProperties &= ~property;
			}
		}

		#endregion Internal methods

		#region Protected internal methods

		/// <summary>
		/// Begins the init.
		/// </summary>
		protected abstract void BeginInit();

		/// <summary>
		/// Ends the init.
		/// </summary>
		protected abstract void EndInit();

		#endregion

		#region Enums

		/// <summary>
		/// Changed properties.
		/// </summary>
		[Flags]
		protected enum Properties
		{
			/// <summary>
			/// The values are distinct powers of two so they can be combined as flags.
			/// </summary>
			None = 0,
			Amount = 1,
			AmountValue = 2,
			AmountValueFormat = 4
		}

		#endregion
	}
}
