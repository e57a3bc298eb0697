// Stand-in for the trading server: the data it serves, read from its data file (data.xml), and the
// state it keeps while it runs (prices that move, orders, positions, cash).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	public sealed class UserData
	{
		public string Token;
		public int UserId;
		public int ClientId;
	}

	public sealed class InstrumentData
	{
		public int Uic;
		public string Symbol;
		public string Currency;
		public InstrumentTypes Type;
		public int Decimals;
		public double Seed;
		public double Price;
		public double High;
		public double Low;
		public int OptionRootId;
		public XElement Record;
	}

	public sealed partial class ServerData
	{
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
		private readonly XElement _root;
		private readonly Random _random = new Random();
		private Timer _priceTimer;

		private ServerData(XElement root)
		{
			_root = root;
			Users = root.Elements("User").Select(u => new UserData
			{
				Token = (string)u.Attribute("Token"),
				UserId = (int)u.Attribute("UserID"),
				ClientId = (int)u.Attribute("ClientID"),
			}).ToList();
			Instruments = new List<InstrumentData>();
			foreach (XElement record in root.Elements("InstrumentCache").Elements("File").Elements().Concat(root.Elements("OptionSeries").Elements()).Where(e => e.Element("Price") != null))
			{
				var instrument = new InstrumentData
				{
					Record = record,
					Uic = (int)record.Element("UIC"),
					Symbol = (string)record.Element("Symbol"),
					Currency = (string)record.Element("CurrencyCode"),
					Type = ParseTypes((string)record.Attribute("Type")),
					Decimals = (int?)record.Element("Decimals") ?? 2,
					OptionRootId = (int?)record.Element("OptionRootId") ?? 0,
					Seed = (double)record.Element("Price"),
				};
				instrument.Price = instrument.High = instrument.Low = instrument.Seed;
				Instruments.Add(instrument);
			}
			foreach (XElement account in Accounts)
				_cash[(string)account.Attribute("AccountID")] = (double)account.Attribute("Cash");
		}

		public static ServerData Load(string path)
		{
			return new ServerData(RollExpiredSeries(XElement.Load(path)));
		}

		public string Version
		{
			get { return (string)_root.Attribute("Version"); }
		}

		public XElement Root
		{
			get { return _root; }
		}

		public List<UserData> Users { get; private set; }

		public List<InstrumentData> Instruments { get; private set; }

		public IEnumerable<XElement> Clients
		{
			get { return _root.Elements("Client"); }
		}

		public IEnumerable<XElement> Accounts
		{
			get { return Clients.Elements("Account"); }
		}

		public UserData FindUser(string token)
		{
			if (string.IsNullOrEmpty(token))
				return null;
			return Users.FirstOrDefault(u => u.Token == token);
		}

		public IEnumerable<XElement> AccountsOf(int clientId)
		{
			return Clients.Where(c => (int)c.Attribute("ClientID") == clientId).Elements("Account");
		}

		public InstrumentData FindInstrument(string symbol)
		{
			return Instruments.FirstOrDefault(i => string.Equals(i.Symbol, symbol, StringComparison.OrdinalIgnoreCase));
		}

		public InstrumentData FindInstrument(int uic)
		{
			return Instruments.FirstOrDefault(i => i.Uic == uic);
		}

		/// <summary>Names of InstrumentTypes members ("Stock, StockCfd") or a number, as the client's enum defines them.</summary>
		public static InstrumentTypes ParseTypes(string text)
		{
			return string.IsNullOrEmpty(text) ? 0 : (InstrumentTypes)Enum.Parse(typeof(InstrumentTypes), text);
		}

		/// <summary>
		/// Writes every File of the InstrumentCache element as a gzip XML file in the directory,
		/// with enum names in LegalTradeTypes and UnderlyingType turned into their numbers.
		/// </summary>
		public void WriteInstrumentCache(string directory)
		{
			CacheDirectory = directory;
			Directory.CreateDirectory(directory);
			foreach (XElement file in _root.Elements("InstrumentCache").Elements("File"))
			{
				var content = new XElement("InstrumentCache", file.Elements());
				foreach (XElement e in content.Descendants().Where(d => d.Name == "LegalTradeTypes" || d.Name == "UnderlyingType"))
					e.Value = ((int)ParseTypes(e.Value)).ToString(Invariant);
				using (var gz = new GZipStream(File.Create(Path.Combine(directory, (string)file.Attribute("ModuleName"))), CompressionMode.Compress))
					content.Save(gz);
			}
		}

		public string CacheDirectory { get; private set; }

		#region Prices

		private readonly List<KeyValuePair<Session, Action>> _priceListeners = new List<KeyValuePair<Session, Action>>();

		/// <summary>Moves every price by a bounded random walk (at most 20% from its seed) once a second.</summary>
		public void StartPriceWalk()
		{
			if (_priceTimer == null)
				_priceTimer = new Timer(state => MovePrices(), null, 1000, 1000);
		}

		private void MovePrices()
		{
			lock (this)
			{
				foreach (InstrumentData i in Instruments)
				{
					double step = i.Seed * 0.0005 * (_random.NextDouble() * 2 - 1);
					i.Price = Math.Round(Math.Max(i.Seed * 0.8, Math.Min(i.Seed * 1.2, i.Price + step)), i.Decimals);
					i.High = Math.Max(i.High, i.Price);
					i.Low = Math.Min(i.Low, i.Price);
				}
				FillOrders();
			}
			KeyValuePair<Session, Action>[] listeners;
			lock (_priceListeners)
				listeners = _priceListeners.ToArray();
			foreach (var listener in listeners)
				listener.Value();
		}

		internal void OnPricesMoved(Session session, Action action)
		{
			lock (_priceListeners)
				_priceListeners.Add(new KeyValuePair<Session, Action>(session, action));
		}

		internal void Unsubscribe(Session session)
		{
			lock (_priceListeners)
				_priceListeners.RemoveAll(l => l.Key == session);
		}

		/// <summary>Bid and ask around the mid price, one tick of the instrument's decimals apart.</summary>
		public static double Bid(InstrumentData i)
		{
			return Math.Round(i.Price - Math.Pow(10, -i.Decimals), i.Decimals);
		}

		public static double Ask(InstrumentData i)
		{
			return Math.Round(i.Price + Math.Pow(10, -i.Decimals), i.Decimals);
		}

		/// <summary>Converts an amount between currencies with the FX spot pairs' current prices.</summary>
		public double Convert(double amount, string from, string to)
		{
			if (from == to || string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
				return amount;
			InstrumentData direct = FindInstrument(from + to);
			if (direct != null)
				return amount * direct.Price;
			InstrumentData inverse = FindInstrument(to + from);
			if (inverse != null)
				return amount / inverse.Price;
			return amount;
		}

		#endregion
	}
}
