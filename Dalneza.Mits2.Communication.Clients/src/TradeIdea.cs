/*
 * Represents a trade recommendation as a value that never changes after construction. An instance
 * is built from explicit arguments, copied from another idea with a new user state, or loaded from
 * a data row through the column names in RecommendationColumns. Row loading maps an Active flag to
 * an open or closed state and a BuySell letter to a side. It also masks the instrument types
 * reported by the instrument cache down to SupportedInstrumentTypes. IsSameAs compares the
 * recommendation's content, Equals also requires the same user state, and ordering uses the id
 * alone.
 */
namespace Dalneza.Mits2.Communication.Clients
{
	using System;
	using System.Data;
	using Dalneza.Mits2.Communication.Clients.Internal;

	/// <summary>
	/// Every field is readonly and set once by a constructor, and no member changes it afterwards.
	/// A change of user state is expressed by building a new instance with the copy constructor.
	/// </summary>
	public sealed class TradeIdea : IEquatable<TradeIdea>, IComparable<TradeIdea>
	{
		/// <summary>
		/// This is a flags mask that limits the instrument types a trade idea may carry (TradeMaker's order
		/// panels trade FX and CFDs).
		/// </summary>
		public const InstrumentTypes SupportedInstrumentTypes = InstrumentTypes.Stock|InstrumentTypes.Option|InstrumentTypes.Spot|InstrumentTypes.ContractsForDifference;

		#region Column Name Constants
		/// <summary>
		/// Column names that the DataRow constructor passes to SafeGetValue, each paired there with
		/// a fallback value of the column's expected type.
		/// </summary>
		private static class RecommendationColumns
		{
			public const string RecommendationId = "RecommendationID";
			public const string RecommendationTypesId = "RecommendationTypesID";
			public const string RecommendationTypeName = "TypeName";
			public const string Symbol = "InstrumentName";
			public const string EntryPrice = "EntryPrice";
			public const string LimitPrice = "CloseLimit";
			public const string StopPrice = "CloseStop";
			public const string EntryOrderType = "OrderTypeEntry";
			public const string LimitOrderType = "OrderTypeCloseLimit";
			public const string StopOrderType = "OrderTypeCloseStop";
			public const string Active = "Active";
			public const string CreateTime = "CreateTime";
			public const string UpdateTime = "UpdateTime";
			public const string AnalysisUrl = "AnalysisUrl";
			public const string ClosedType = "ClosedType";
			[Obsolete]
			public const string PubNo = "PubNo";
			[Obsolete]
			public const string PubId = "PubId";
			public const string Description = "Description";
			public const string Author = "Author";
			public const string ContractType = "ContractType";
			public const string Uic = "UIC";
			public const string BuySell = "BuySell";
			public const string RecommendationState = "RecommendationState";
			public const string Expiration = "Expiration";
		}
		#endregion

		private readonly int _id;
		private readonly int _typeId;
		private readonly string _typeName;
		private readonly Instrument _instrument = new Instrument("<NONE>", default(InstrumentTypes), true);
		/// <summary>
		/// The UIC and contract type are filled only by the DataRow and copy constructors, and
		/// neither takes part in IsSameAs, Equals or GetHashCode.
		/// </summary>
		private readonly int _uic;
		private readonly string _contractType;
		private readonly BuySellType _buySell;
		private readonly TradeIdeaState _state;
		private readonly string _analysisUrl;
		private readonly string _description;
		private readonly string _author;
		private readonly double _entryPrice;
		private readonly double _limitPrice;
		private readonly double _stopPrice;
		private readonly OrderType _entryOrderType;
		private readonly OrderType _limitOrderType;
		private readonly OrderType _stopOrderType;
		private readonly Int32 _closedType;
		private readonly DateTime _createdTime;
		private readonly DateTime _updateTime;
		/// <summary>
		/// This is the one field that Equals checks beyond IsSameAs, so two ideas with identical
		/// content but different user states are IsSameAs yet not Equal.
		/// </summary>
		private readonly TradeIdeaUserState _userState;
		private readonly DateTime _expiration;

		/// <summary>
		/// Stores every value as given, with no validation; the UIC and contract type are not
		/// parameters here, so they keep their defaults of 0 and null.
		/// </summary>
		public TradeIdea(int id, int typeId, string typeName, TradeIdeaState state, string analysisUrl, string description, string author, double entryPrice, double limitPrice, double stopPrice, OrderType entryOrderType, OrderType limitOrderType, OrderType stopOrderType, int closedType, Instrument instrument,
			DateTime createdTime, DateTime updateTime, BuySellType buySell, TradeIdeaUserState userState, DateTime expiration)
		{
			_id = id;
			_typeId = typeId;
			_typeName = typeName;
			_state = state;
			_buySell = buySell;
			_instrument = instrument;
			_analysisUrl = analysisUrl;
			_description = description;
			_author = author;
			_entryPrice = entryPrice;
			_limitPrice = limitPrice;
			_stopPrice = stopPrice;
			_entryOrderType = entryOrderType;
			_limitOrderType = limitOrderType;
			_stopOrderType = stopOrderType;
			_closedType = closedType;
			_createdTime = createdTime;
			_updateTime = updateTime;
			_userState = userState;
			_expiration = expiration;
		}

		/// <summary>
		/// Copies every field from source except the user state, which comes from the argument; a
		/// null source throws NullReferenceException on the first field read.
		/// </summary>
		public TradeIdea(TradeIdea source, TradeIdeaUserState userState)
		{
			_id = source._id;
			_typeId = source._typeId;
			_typeName = source._typeName;
			_state = source._state;
			_buySell = source._buySell;
			_instrument = source._instrument;
			_contractType = source._contractType;
			_uic = source._uic;
			_analysisUrl = source._analysisUrl;
			_description = source._description;
			_author = source._author;
			_entryPrice = source._entryPrice;
			_limitPrice = source._limitPrice;
			_stopPrice = source._stopPrice;
			_entryOrderType = source._entryOrderType;
			_limitOrderType = source._limitOrderType;
			_stopOrderType = source._stopOrderType;
			_closedType = source._closedType;
			_createdTime = source._createdTime;
			_updateTime = source._updateTime;
			_userState = userState;
			_expiration = source._expiration;
		}

		/// <summary>
		/// Delegates to the DataRow constructor with the view's underlying row, so a row from a
		/// view loads the same way as one taken straight from its table.
		/// </summary>
		public TradeIdea(DataRowView row, IInstrumentCache instrumentCache)
			: this(row.Row, instrumentCache)
		{
		}

		/// <summary>
		/// Each column is read with a fallback of matching type: 0 for ids and integer codes, an
		/// empty string for text, 0.0 for prices and order types, false for Active, and
		/// DateTime.MinValue for times.
		/// </summary>
		public TradeIdea(System.Data.DataRow row, IInstrumentCache instrumentCache)
		{
			#region Check Columns
			_id = row.SafeGetValue(RecommendationColumns.RecommendationId, 0);
			_typeId = row.SafeGetValue(RecommendationColumns.RecommendationTypesId, 0);
			_typeName = row.SafeGetValue(RecommendationColumns.RecommendationTypeName, "");

			// Only Active decides the state: true gives Open, and anything else, including the
			// false fallback, gives Closed.
			var isActive = row.SafeGetValue(RecommendationColumns.Active, false);
			if (isActive)
				_state = TradeIdeaState.Open;
			else
				_state = TradeIdeaState.Closed;

			// Only the first letter counts, case-insensitively, so "Sell" or "s" gives Sell and
			// "Buy" or "B" gives Buy; an empty or other value leaves _buySell at
			// default(BuySellType).
			var dbBuysell = row.SafeGetValue(RecommendationColumns.BuySell, "");
			if (dbBuysell.StartsWith("S", StringComparison.OrdinalIgnoreCase))
				_buySell = BuySellType.Sell;
			else if (dbBuysell.StartsWith("B", StringComparison.OrdinalIgnoreCase))
				_buySell = BuySellType.Buy;

			var symbol = row.SafeGetValue(RecommendationColumns.Symbol, "");
			_contractType = row.SafeGetValue(RecommendationColumns.ContractType, "");
			// The contract type is read before this line because the cache lookup needs it. The
			// cache's answer is ANDed with SupportedInstrumentTypes, so unsupported flags are
			// dropped, and an instrument whose types are all unsupported ends up with no flags
			// set.
			var instType = SupportedInstrumentTypes & instrumentCache.GetInstrumentTypes(_contractType, symbol, false);
			_uic = row.SafeGetValue(RecommendationColumns.Uic, 0);
			_instrument = new Instrument(symbol,instType, true);

			_analysisUrl = row.SafeGetValue(RecommendationColumns.AnalysisUrl, "");
			_description = row.SafeGetValue(RecommendationColumns.Description, "");
			_author = row.SafeGetValue(RecommendationColumns.Author, "");

			_entryPrice = row.SafeGetValue(RecommendationColumns.EntryPrice, 0.0);
			_limitPrice = row.SafeGetValue(RecommendationColumns.LimitPrice, 0.0);
			_stopPrice = row.SafeGetValue(RecommendationColumns.StopPrice, 0.0);
			// Order type columns are read as doubles and cast to the enum through its integer
			// type, which truncates toward zero; 2.0 becomes OrderType value 2, and the 0.0
			// fallback gives value 0.
			_entryOrderType = (OrderType)row.SafeGetValue(RecommendationColumns.EntryOrderType, 0.0);
			_limitOrderType = (OrderType)row.SafeGetValue(RecommendationColumns.LimitOrderType, 0.0);
			_stopOrderType = (OrderType)row.SafeGetValue(RecommendationColumns.StopOrderType, 0.0);
			_closedType = row.SafeGetValue(RecommendationColumns.ClosedType, 0);
			
			_createdTime = row.SafeGetValue(RecommendationColumns.CreateTime, DateTime.MinValue);
			_updateTime = row.SafeGetValue(RecommendationColumns.UpdateTime, DateTime.MinValue);
			// The stored integer is cast straight to TradeIdeaUserState with no range check, so an
			// undefined code is kept as an unnamed enum value.
			_userState = (TradeIdeaUserState)row.SafeGetValue(RecommendationColumns.RecommendationState, 0);

			_expiration = row.SafeGetValue(RecommendationColumns.Expiration, DateTime.MinValue);
			#endregion
		}

		public int Id
		{
			get { return _id; }
		}

		public int TypeId
		{
			get { return _typeId; }
		}

		public Instrument Instrument
		{
			get { return _instrument; }
		}

		public BuySellType BuySell
		{
			get { return _buySell; }
		}

		public string TypeName
		{
			get { return _typeName; }
		}

		public TradeIdeaState State
		{
			get { return _state; }
		}

		public string AnalysisUrl
		{
			get { return _analysisUrl; }
		}

		public string Description
		{
			get { return _description; }
		}

		public string Author
		{
			get { return _author; }
		}

		public double EntryPrice
		{
			get { return _entryPrice; }
		}

		public double LimitPrice
		{
			get { return _limitPrice; }
		}

		public double StopPrice
		{
			get { return _stopPrice; }
		}

		public OrderType EntryOrderType
		{
			get { return _entryOrderType; }
		}

		public OrderType LimitOrderType
		{
			get { return _limitOrderType; }
		}

		public OrderType StopOrderType
		{
			get { return _stopOrderType; }
		}

		public Int32 ClosedType
		{
			get { return _closedType; }
		}

		public DateTime UpdateTime
		{
			get { return _updateTime; }
		}

		public DateTime CreatedTime
		{
			get { return _createdTime; }
		}

		public TradeIdeaUserState UserState
		{
			get { return _userState; }
		}
		
		public DateTime Expiration
		{
			get { return _expiration; }
		}

		/// <summary>
		/// Object.Equals handles null on either side before calling the virtual Equals, so
		/// comparing with null never throws and two null references compare equal.
		/// </summary>
		public static bool operator ==(TradeIdea lhs, TradeIdea rhs)
		{
			return Object.Equals(lhs, rhs);
		}

		public static bool operator !=(TradeIdea lhs, TradeIdea rhs)
		{
			return !Object.Equals(lhs, rhs);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			// Any object that is not a TradeIdea becomes null here, and Equals(TradeIdea) then
			// returns false.
			var other = obj as TradeIdea;
			return Equals(other);
		}

		public bool Equals(TradeIdea other)
		{
			// The cast to object makes this a plain reference check; writing other == null would
			// call the overloaded operator, which leads back into Equals.
			if (((object)other) == null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return IsSameAs(other) && _userState == other._userState;
		}

		/// <summary>
		/// Combines with XOR the hashes of exactly the fields Equals compares, including the user
		/// state, while null strings hash as empty. UpdateTime, UIC and contract type are left out,
		/// as they are in Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return _id.GetHashCode()
			       ^ _typeId.GetHashCode()
			       ^ _buySell.GetHashCode()
			       ^ _instrument.GetHashCode()
			       ^ (_typeName ?? "").GetHashCode()
			       ^ _entryPrice.GetHashCode()
			       ^ _limitPrice.GetHashCode()
			       ^ _stopPrice.GetHashCode()
			       ^ _state.GetHashCode()
			       ^ _limitOrderType.GetHashCode()
			       ^ _entryOrderType.GetHashCode()
			       ^ _stopOrderType.GetHashCode()
			       ^ (_analysisUrl ?? "").GetHashCode()
			       ^ (_author ?? "").GetHashCode()
			       ^ _closedType.GetHashCode()
			       ^ _createdTime.GetHashCode()
			       ^ (_description ?? "").GetHashCode()
			       ^ _userState.GetHashCode()
			       ^ _expiration.GetHashCode();
				
		}

		/// <summary>
		/// Orders by id alone using subtraction: ids 7 and 3 give 4, so 7 sorts after 3. Ideas with
		/// the same id compare as 0 even when other fields differ, and a null other gives -1, which
		/// places nulls last.
		/// </summary>
		public int CompareTo(TradeIdea other)
		{
			if (other == null) 
				return -1;
			return _id - other._id;
		}

		/// <summary>
		/// Compares content field by field while ignoring user state, update time, UIC and contract
		/// type, so two ideas that differ only in UpdateTime count as the same. Strings use
		/// ordinal, case-sensitive ==, under which null and an empty string differ.
		/// </summary>
		public bool IsSameAs(TradeIdea other)
		{
			if (((object)other) == null)
				return false;

			return _id == other._id
			       && _typeId == other._typeId
			       && _buySell == other._buySell
			       && _instrument == other._instrument
			       && _typeName == other._typeName
			       && _entryPrice == other._entryPrice
			       && _limitPrice == other._limitPrice
			       && _stopPrice == other._stopPrice
			       && _state == other._state
			       && _limitOrderType == other._limitOrderType
			       && _entryOrderType == other._entryOrderType
			       && _stopOrderType == other._stopOrderType
			       && _analysisUrl == other._analysisUrl
			       && _author == other._author
			       && _closedType == other._closedType
			       && _createdTime == other._createdTime
			       && _description == other._description
			       && _expiration == other._expiration;
		}
	}
}
