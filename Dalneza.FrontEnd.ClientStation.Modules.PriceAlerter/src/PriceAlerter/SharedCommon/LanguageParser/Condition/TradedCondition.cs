namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition
{
	/// <summary>
	/// Condition on the traded value of an instrument.
	/// </summary>
	public class TradedCondition:BaseCondition
	{
		#region Public Methods

		/// <summary>
		/// Initialize instance of class <see cref="TradedCondition"/>
		/// </summary>
		public TradedCondition(int instrumentUIC, InstrumentType instrumentType, Language.Operator conditionOperator, double conditionValue)
			: base(Language.InstrumentFunction.Traded, instrumentUIC, instrumentType, conditionOperator, conditionValue)
		{
		}

		#endregion
	}
}
