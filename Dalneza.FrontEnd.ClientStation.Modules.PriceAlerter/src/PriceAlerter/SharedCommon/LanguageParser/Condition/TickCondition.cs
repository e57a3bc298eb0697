using System;using static Dalneza.PriceAlerter.SharedCommon.LanguageParser.Language;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition
{
	/// <summary>
	/// Condition on a price tick of an instrument.
	/// </summary>
	public class TickCondition:BaseCondition
	{
		private PriceType _priceType;

		/// <summary>
		/// Initialize instance of class <see cref="TickCondition"/>
		/// </summary>
		public TickCondition(int instrumentUIC, InstrumentType instrumentType, Language.Operator conditionOperator, double conditionValue, PriceType tickType)
			: base(Language.InstrumentFunction.Tick, instrumentUIC, instrumentType, conditionOperator, conditionValue)
		{
			// The price type is assigned after the base constructor has set the shared fields.
			PriceType = tickType;
		}

		/// <summary>
		/// This is the only field that TickCondition adds to the base condition.
		/// </summary>
		public PriceType PriceType { get { return _priceType; } set { _priceType = value; } }
	}
}
