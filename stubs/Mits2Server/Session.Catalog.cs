// Stand-in for the trading server: the catalog pushed after login with handle 0 (application
// customisation and languages, tradable-instrument bitmasks, module list naming the instrument
// cache files, menu structure, reject reason texts, user access information, release notes and
// product areas, the login pace).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const short OneChunkLevel10 = 10;   // ModuleList/MenuStructure level 10, sent in one chunk
		private const byte OptionRootTradable = 2;  // ContractOptionInstrumentType.OptionRootTradeable
		private static readonly int[] BlockSize = { 3, 6, 9, 12, 15, 18, 21, 24, 32 };
		private static readonly int[] BlockBase = { 0, 8, 72, 584, 4680, 37448, 299592, 2396744, 19173960 };

		private const int ClientResponseMessage = (int)NotificationMessageTypes.ClientResponse;  // JsonBlobMessage

		private DateTime _lastLogin = DateTime.Now;

		private void PushCatalog()
		{
			XElement partner = Data.Root.Element("Partner");
			var customize = new MsgStream();
			customize.WriteInt((int)partner.Attribute("PartnerID"));
			customize.WriteUnicodeString((string)partner.Attribute("Name"));
			customize.WriteInt((int)UserTypes.UserClient);
			customize.WriteInt(0);                          // no security info
			customize.WriteUnicodeString("");               // password policy
			XElement client = Data.Clients.First(c => (int)c.Attribute("ClientID") == User.ClientId);
			customize.WriteUnicodeString((string)client.Attribute("Name"));   // first name
			for (int i = 0; i < 5; i++)
				customize.WriteUnicodeString("");           // last, middle name, mobile, e-mail, description
			customize.WriteByte(0);                         // video ad
			customize.WriteBoolean(false);                  // buy and hold mode
			customize.WriteInt(0);                          // login flags
			customize.WriteInt(0);                          // security flags
			var languages = new AdoTable();
			foreach (XElement language in Data.Root.Elements("Language"))
				languages.Add(language);
			languages.WriteTo(customize);
			customize.WriteUnicodeString("");               // buy disclosure
			customize.WriteInt((int)ServerData.ParseTypes((string)partner.Attribute("Instruments")));
			customize.WriteInt(0);                          // data access group
			customize.WriteUnicodeString((string)Data.Root.Elements("ChartServer").Attributes("Url").FirstOrDefault() ?? "");   // chart server (ChartServer.cs)
			customize.WriteUnicodeString("");               // news server
			customize.WriteUnicodeString("");               // description server
			customize.WriteInt(0);                          // MiFID configuration
			customize.WriteInt((int)ServerData.ParseTypes((string)client.Attribute("LegalInstruments")));
			customize.WriteUnicodeString((string)Data.Root.Elements("PriceAlerts").Attributes("ManagementService").FirstOrDefault() ?? "");   // price alerter server (Session.Alerts.cs)
			customize.WriteBoolean((bool?)partner.Attribute("EmailNotifications") ?? false);   // the client's PartnerInfo.EmailNotificationsEnabled
			Send(MessageTypes.msgAppCustomizeData, 0, customize);

			SendTradableBitmasks(true, true);

			var modules = new AdoTable();
			foreach (XElement module in Data.Root.Elements("Module"))
				modules.Add(module);
			foreach (XElement file in Data.Root.Elements("InstrumentCache").Elements("File"))
				modules.Add(file, "FileNameOrUrl", Path.Combine(Data.CacheDirectory, (string)file.Attribute("ModuleName")));
			foreach (XElement defaults in Data.Root.Elements("DefaultAmounts"))
				modules.Add(defaults, "FileNameOrUrl", Data.WriteDefaultAmounts(defaults));
			var moduleList = new MsgStream();
			moduleList.WriteShort(OneChunkLevel10);
			modules.WriteTo(moduleList);
			Send(MessageTypes.msgRequestModuleList, 0, moduleList);

			var menu = new AdoTable();
			foreach (XElement item in Data.Root.Elements("MenuItem"))
				menu.Add(item);
			var menuStructure = new MsgStream();
			menuStructure.WriteShort(OneChunkLevel10);
			menu.WriteTo(menuStructure);
			Send(MessageTypes.msgRequestMenuStructure, 0, menuStructure);

			// Reject reason texts made from the names of the RejectReason enum, e.g. "Insufficient funds".
			var reasons = new AdoTable();
			foreach (RejectReason reason in Enum.GetValues(typeof(RejectReason)))
				reasons.Add("RejectReasonID", (int)reason, "Text", Regex.Replace(reason.ToString(), "(?<=[a-z])(?=[A-Z])", " "));
			var rejectReasons = new MsgStream();
			rejectReasons.WriteUnicodeString("English");
			reasons.WriteTo(rejectReasons);
			Send(MessageTypes.msgRejectReasonsList, 0, rejectReasons);

			var access = new MsgStream();
			access.WriteBoolean(true);                      // first chunk
			access.WriteBoolean(false);                     // no more data
			new AdoTable().Add("LastLoginDate", _lastLogin, "LastLoginAttemptSuccessful", true, "AutoLogoutCanBeOff", true,
				"AutoLogoutMinMinutes", 0, "AutoLogoutMaxMinutes", 0, "AutoLogoutDefaultMinutes", 0, "ExpireDays", 0.0).WriteTo(access);
			Send(MessageTypes.msgUserAccessInformation, 0, access);

			// No release notes newer than the client's last one and no product areas: empty lists,
			// which the Shell's start sequence waits for.
			SendEmptyList(MessageTypes.msgReleaseNotes);
			SendEmptyList(MessageTypes.msgClientProductAreaData);

			// A client response with empty text: the login pace, after which the Shell goes on to
			// the disclaimers and the workspace.
			var pace = new MsgStream();
			pace.WriteInt(ClientResponseMessage);
			pace.WriteInt(0);                               // message id
			pace.WriteInt(User.UserId);
			pace.WriteInt(User.ClientId);
			pace.WriteInt(0);                               // order id
			pace.WriteUnicodeString("");                    // account
			pace.WriteUnicodeString("");                    // time
			pace.WriteUnicodeString("");                    // text
			Send(MessageTypes.msgForceInfoExt, 0, pace);
		}

		/// <summary>A list in the chunked ADO format (first chunk, no more data) without rows.</summary>
		private void SendEmptyList(MessageTypes type)
		{
			var list = new MsgStream();
			list.WriteBoolean(true);
			list.WriteBoolean(false);
			new AdoTable().WriteTo(list);
			Send(type, 0, list);
		}

		/// <summary>
		/// TradableInstruments (133: instrument UICs) and ContractOptionInstruments (132 with
		/// OptionRootTradeable: option root ids) as the bitmask blob the protocol library's decoder reads: ids sorted,
		/// each the difference from the one before, written as k one-bits, a zero-bit (none when
		/// k = 8) and the difference less BlockBase[k] in BlockSize[k] bits, most significant first.
		/// </summary>
		private void SendTradableBitmasks(bool uics, bool optionRoots)
		{
			if (uics)
				Send(MessageTypes.msgTradableInstruments, 0, EncodeBitmask(Data.Instruments.Where(i => i.OptionRootId == 0).Select(i => i.Uic), null));
			if (optionRoots)
				Send(MessageTypes.msgContractOptionInstruments, 0, EncodeBitmask(Data.Instruments.Where(i => i.OptionRootId != 0).Select(i => i.OptionRootId), OptionRootTradable));
		}

		/// <summary>
		/// ContractOptionInstruments by option root id: u8 sub type, i32 error (0), i32 root id,
		/// bool more data, i32 hash length, hash, bool first chunk, then the series table.
		/// </summary>
		private void SendOptionSeries(int handle, byte subType, int rootId)
		{
			var table = new AdoTable("UIC", 0, "SymbolCode", "", "ExpiryDate", DateTime.MinValue, "LastTradingDate", DateTime.MinValue,
				"ExpiryDay", 0, "ExpiryMonth", 0, "ExpiryYear", 0, "PutCall", "", "Strike", 0.0, "UnderlyingUIC", 0, "Tradable", true);
			foreach (InstrumentData series in Data.Instruments.Where(i => i.OptionRootId == rootId))
			{
				DateTime expiry = (DateTime)series.Record.Element("ExpiryDate");
				table.Add("UIC", series.Uic, "SymbolCode", series.Symbol, "ExpiryDate", expiry, "LastTradingDate", expiry, "ExpiryDay", expiry.Day,
					"ExpiryMonth", expiry.Month, "ExpiryYear", expiry.Year, "PutCall", (string)series.Record.Element("PutCall"),
					"Strike", (double)series.Record.Element("Strike"), "UnderlyingUIC", (int)series.Record.Element("UnderlyingUIC"), "Tradable", true);
			}
			var reply = new MsgStream();
			reply.WriteByte(subType);
			reply.WriteInt(0);
			reply.WriteInt(rootId);
			reply.WriteBoolean(false);
			reply.WriteInt(16);
			reply.WriteByteArray(MD5.Create().ComputeHash(BitConverter.GetBytes(rootId)));
			reply.WriteBoolean(true);
			table.WriteTo(reply);
			Send(MessageTypes.msgContractOptionInstruments, handle, reply);
		}

		private static MsgStream EncodeBitmask(IEnumerable<int> ids, byte? prefix)
		{
			List<int> sorted = ids.Distinct().OrderBy(id => id).ToList();
			var bits = new List<bool>();
			int previous = 0;
			foreach (int id in sorted)
			{
				int difference = id - previous;
				previous = id;
				int k = 0;
				while (k < 8 && difference >= BlockBase[k + 1])
					k++;
				bits.AddRange(Enumerable.Repeat(true, k));
				if (k < 8)
					bits.Add(false);
				long offset = difference - BlockBase[k];
				for (int b = BlockSize[k] - 1; b >= 0; b--)
					bits.Add(((offset >> b) & 1) != 0);
			}
			var blob = new byte[(bits.Count + 7) / 8];
			for (int i = 0; i < bits.Count; i++)
			{
				if (bits[i])
					blob[i / 8] |= (byte)(0x80 >> (i % 8));
			}

			var stream = new MsgStream();
			if (prefix.HasValue)
				stream.WriteByte(prefix.Value);
			stream.WriteBoolean(false);                     // no more data
			byte[] hash = MD5.Create().ComputeHash(blob);
			stream.WriteInt(hash.Length);
			stream.WriteByteArray(hash);
			stream.WriteInt(sorted.Count);
			stream.WriteInt(blob.Length);
			stream.WriteByteArray(blob);
			return stream;
		}
	}
}
