/*
 * Holds the shared parts of a price alert condition: instrument function, instrument UIC and type,
 * comparison operator, and threshold value.
 */
namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition
{
	public class BaseCondition
	{
		private Language.Operator _conditionOperator;
		private double _value;
		private int _instrumentUIC;
		private InstrumentType _instrumentType;
		/// <summary>
		/// The function is fixed at construction and has no setter, while operator, value, UIC and
		/// type can change later; subclasses such as TickCondition pass their own function to the
		/// base constructor.
		/// </summary>
		private readonly Language.InstrumentFunction _instrumentFunction;

		public BaseCondition(Language.InstrumentFunction instrumentFunction, int instrumentUIC, InstrumentType instrumentType, Language.Operator conditionOperator, double conditionValue)
		{
			ConditionOperator = conditionOperator;
			Value = conditionValue;
			InstrumentUIC = instrumentUIC;
			_instrumentFunction = instrumentFunction;
			InstrumentType = instrumentType;
		}

		public Language.InstrumentFunction InstrumentFunction
		{
			get
			{
				return _instrumentFunction;
			}
		}
		
		/// <summary>
		/// Gets or sets the operator of the condition.
		/// </summary>
		public Language.Operator ConditionOperator { get { return _conditionOperator; } set { _conditionOperator = value; } }

		/// <summary>
		/// Gets or sets the value of the condition.
		/// </summary>
		public double Value { get { return _value; } set { _value = value; } }

		public int InstrumentUIC { get { return _instrumentUIC; } set { _instrumentUIC = value; } }

		public InstrumentType InstrumentType { get { return _instrumentType; } set { _instrumentType = value; } }
	}
}
