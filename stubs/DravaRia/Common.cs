// Stand-in for the DravaRia WPF chart library, written from the new chart's (Chart2) calls: the instrument the chart
// shows, the names of bar fields, and the library's log.

using System;
using System.Collections.Generic;
using DravaRia.Control.Providers;

namespace DravaRia.Common
{
	public enum InstrumentType
	{
		NotSet,
		Forex,
		CashDealt,
		Stock,
		Bond,
		Future,
		Fund,
		OptionCall,
		OptionPut
	}

	/// <summary>An instrument on the chart; the caller's own description of it rides along as ExternalInstrument.</summary>
	public class Instrument
	{
		public Instrument(string symbol, InstrumentType instrumentType)
			: this(symbol, instrumentType, null)
		{
		}

		public Instrument(string symbol, InstrumentType instrumentType, IInstrument externalInstrument)
		{
			Symbol = symbol;
			InstrumentType = instrumentType;
			ExternalInstrument = externalInstrument;
		}

		public string Symbol { get; private set; }

		public InstrumentType InstrumentType { get; private set; }

		public IInstrument ExternalInstrument { get; private set; }
	}

	/// <summary>Names of the fields of a bar, as studies take them for their sources.</summary>
	public static class FieldNames
	{
		public const string Open = "Open";
		public const string High = "High";
		public const string Low = "Low";
		public const string Close = "Close";
		public const string Volume = "Volume";
		public const string Interest = "Interest";
		public const string OpenAsk = "OpenAsk";
		public const string HighAsk = "HighAsk";
		public const string LowAsk = "LowAsk";
		public const string CloseAsk = "CloseAsk";
		public const string MidPriceFieldName = "Mid";
		public const string HlcOver3FieldName = "HLC3";
		public const string OcOver2FieldName = "OC2";
		public const string OhlcOver4FieldName = "OHLC4";

		public static readonly IEnumerable<string> OpenFields = new[] { Open, OpenAsk };
		public static readonly IEnumerable<string> HighFields = new[] { High, HighAsk };
		public static readonly IEnumerable<string> LowFields = new[] { Low, LowAsk };
		public static readonly IEnumerable<string> CloseFields = new[] { Close, CloseAsk, MidPriceFieldName, HlcOver3FieldName, OcOver2FieldName, OhlcOver4FieldName };
	}

	/// <summary>Where the library writes what it logs.</summary>
	public interface ILogger
	{
		void Debug(string message);

		void Error(string message, Exception exception);
	}

	public static class Log
	{
		private static ILogger s_logger;

		public static void SetLogger(ILogger logger)
		{
			s_logger = logger;
		}

		internal static void Debug(string message)
		{
			if (s_logger != null)
			{
				s_logger.Debug(message);
			}
		}

		internal static void Error(string message, Exception exception)
		{
			if (s_logger != null)
			{
				s_logger.Error(message, exception);
			}
		}
	}
}
