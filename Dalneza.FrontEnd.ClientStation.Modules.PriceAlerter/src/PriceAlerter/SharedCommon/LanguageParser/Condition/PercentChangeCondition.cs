namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition
{
	/// <summary>
	/// Condition on the percent change of an instrument.
	/// </summary>
	public class PercentChangeCondition:BaseCondition
	{
		#region Public Methods

		/// <summary>
		/// Initialize instance of class <see cref="PercentChangeCondition"/>
		/// </summary>
		public PercentChangeCondition(int instrumentUIC, InstrumentType instrumentType, Language.Operator conditionOperator, double conditionValue)
			: base(Language.InstrumentFunction.PercentChange, instrumentUIC, instrumentType, conditionOperator, conditionValue)
		{
		}

		#endregion
	}
}
