using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// An exchange of the instrument cache, read from the exchanges file, with the order, duration
	/// and order relation types it allows.
	/// </summary>
	public sealed class ExchangeData : IComparable<ExchangeData>
	{
		/// <summary>The exchange of an instrument that names none.</summary>
		public static readonly ExchangeData Unknown = new ExchangeData(null);

		private readonly ExchangeBaseData _baseData;

		public ExchangeData(ExchangeBaseData baseData)
		{
			_baseData = baseData ?? new ExchangeBaseData { ExchangeId = -1 };
		}

		public int Id { get { return _baseData.ExchangeId; } }

		public string Symbol { get { return _baseData.Symbol ?? string.Empty; } }

		public string ShortDescription { get { return _baseData.ShortDescription ?? string.Empty; } }

		public string Description { get { return _baseData.Description ?? string.Empty; } }

		public string MarketName { get { return _baseData.MarketName ?? string.Empty; } }

		public string ShortMarketName { get { return _baseData.ShortMarketName ?? string.Empty; } }

		public string ExchangeName { get { return _baseData.ExchangeName ?? string.Empty; } }

		public string ShortExchangeName { get { return _baseData.ShortExchangeName ?? string.Empty; } }

		public string SourceAttributionDescription { get { return _baseData.SourceAttributionDescription ?? string.Empty; } }

		public string Country { get { return _baseData.Country ?? string.Empty; } }

		public string Currency { get { return _baseData.Currency ?? string.Empty; } }

		/// <summary>Minutes the exchange's prices are delayed.</summary>
		public int Delay { get { return _baseData.Delay; } }

		public TimeZoneId? TimeZoneId { get { return _baseData.TimeZoneId; } }

		/// <summary>The name shown for the exchange: its short description, else its symbol.</summary>
		public string Text
		{
			get { return string.IsNullOrEmpty(ShortDescription) ? Symbol : ShortDescription; }
		}

		public OrderTypeSupport OrderTypeSupport { get { return _baseData.OrderTypeSupport; } }

		public DurationTypeSupport DurationTypeSupport { get { return _baseData.DurationTypeSupport; } }

		public OrderRelationTypesSupport OrderRelationTypesSupport { get { return _baseData.OrderRelationTypesSupport; } }

		/// <summary>By shown name, then by id.</summary>
		public int CompareTo(ExchangeData other)
		{
			if (other == null) return 1;
			int result = string.Compare(Text, other.Text, StringComparison.CurrentCultureIgnoreCase);
			return result != 0 ? result : Id.CompareTo(other.Id);
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
