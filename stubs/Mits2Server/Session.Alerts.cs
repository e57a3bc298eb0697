// Stand-in for the trading server: price alerts. The alerts live in the alerts web service stand-in
// (stubs/ManagementService; its URL in the data file's PriceAlerts element). Once a second the
// session reads its user's alerts there over SOAP; an enabled alert whose condition the price has
// come to meet is pushed to the client as the server event it listens for: ForceInfoExt (15) with
// <msg type="PA" op="trg">. A one-time alert is then deleted there, as is an alert past its expiry
// (op="exp").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const int AlertEvent = (int)NotificationMessageTypes.Alart;     // XmlBlobMessage + Confirmed
		private static readonly XNamespace AlertNs = "http://Dalneza.PriceAlerter.ManagementService/";
		private static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

		/// <summary>The price alerter's alert language: "@1 Tick(#uic#type, Bid) >= 1.2", "@1 Traded(#uic#type) <= 5", "@1 PercentChange(#uic#type) >= 2".</summary>
		private static readonly Regex AlertCondition = new Regex(@"(\w+)\(#(\d+)#\d+(?:,\s*(\w+))?\)\s*(>=|<=)\s*(\S+)");

		/// <summary>Alerts whose condition was met at the last check: each triggers when it comes to be met.</summary>
		private HashSet<int> _alertsMet = new HashSet<int>();
		private int _checkingAlerts;

		private void WatchAlerts()
		{
			string url = (string)Data.Root.Elements("PriceAlerts").Attributes("ManagementService").FirstOrDefault();
			if (url == null)
				return;
			var timer = new Timer(state => CheckAlerts(url), null, 1000, 1000);
			_onClose += timer.Dispose;
		}

		private void CheckAlerts(string url)
		{
			if (Interlocked.Exchange(ref _checkingAlerts, 1) == 1)
				return;
			try
			{
				var met = new HashSet<int>();
				var ended = new List<int>();
				foreach (XElement alert in CallAlertService(url, "GetUserAlertDefinitions").Elements().Where(a => (string)a.Element(AlertNs + "State") == "Enabled"))
				{
					int id = (int)alert.Element(AlertNs + "AlertDefinitionID");
					DateTime expiry = (DateTime)alert.Element(AlertNs + "ExpiryDate");
					Match condition = AlertCondition.Match((string)alert.Element(AlertNs + "TriggerCondition"));
					double? value = WatchedValue(condition);
					if ((expiry.Kind == DateTimeKind.Local ? expiry.ToUniversalTime() : expiry) < DateTime.UtcNow)
					{
						PushAlertEvent(alert, "exp", null, false);
						ended.Add(id);
					}
					else if (value.HasValue && (condition.Groups[4].Value == ">=" ? value >= Threshold(condition) : value <= Threshold(condition)))
					{
						met.Add(id);
						if (_alertsMet.Contains(id))
							continue;
						XElement settings = CallAlertService(url, "GetUserSettings");
						PushAlertEvent(alert, "trg", value, ((string)settings.Element(AlertNs + "NotificationType") ?? "").Contains("Popup"));
						if (!(bool)alert.Element(AlertNs + "IsRecurring"))
							ended.Add(id);
					}
				}
				_alertsMet = met;
				if (ended.Count > 0)
					CallAlertService(url, "DeleteAlertDefinitionBulk", new XElement(AlertNs + "alertDefinitionIds", string.Join(",", ended)));
			}
			catch (WebException)
			{
				// The alerts service is not running (yet): try again at the next check.
			}
			catch (Exception error)
			{
				Console.Error.WriteLine("Mits2Server price alerts: " + error.Message);
			}
			finally
			{
				_checkingAlerts = 0;
			}
		}

		private static double Threshold(Match condition)
		{
			return double.Parse(condition.Groups[5].Value, CultureInfo.InvariantCulture);
		}

		/// <summary>The price a condition watches (Tick: bid or ask, Traded: last traded, PercentChange: change from the close in %); null for an unknown instrument.</summary>
		private double? WatchedValue(Match condition)
		{
			InstrumentData i = condition.Success ? Data.FindInstrument(int.Parse(condition.Groups[2].Value)) : null;
			if (i == null)
				return null;
			switch (condition.Groups[1].Value)
			{
				case "Tick":
					return condition.Groups[3].Value == "Bid" ? ServerData.Bid(i) : ServerData.Ask(i);
				case "PercentChange":
					return Math.Round(100 * (i.Price - i.Seed) / i.Seed, 2);
				default:
					return i.Price;
			}
		}

		/// <summary>ForceInfoExt (15, handle 0): i32 type, i32 id, i32 user, i32 client, i32 order, ustr account, ustr time, ustr text.</summary>
		private void PushAlertEvent(XElement alert, string operation, double? value, bool popup)
		{
			string time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			var notice = new XElement("an", new XElement("id", (int)alert.Element(AlertNs + "AlertDefinitionID")));
			if (value.HasValue)
			{
				notice.Add(new XElement("time", time), new XElement("value", ServerData.Text(value.Value)),
					new XElement("c", (string)alert.Element(AlertNs + "TriggerCondition")), new XElement("popup", popup ? 1 : 0),
					new XElement("isrcr", (bool)alert.Element(AlertNs + "IsRecurring") ? 1 : 0), new XElement("cmt", (string)alert.Element(AlertNs + "Description") ?? ""));
			}
			var body = new MsgStream();
			body.WriteInt(AlertEvent);
			body.WriteInt((int)alert.Element(AlertNs + "AlertDefinitionID"));
			body.WriteInt(User.UserId);
			body.WriteInt(User.ClientId);
			body.WriteInt(0);
			body.WriteUnicodeString((string)alert.Element(AlertNs + "AccountId") ?? "");
			body.WriteUnicodeString(time);
			body.WriteUnicodeString(new XElement("msg", new XAttribute("type", "PA"), new XAttribute("op", operation), notice).ToString(SaveOptions.DisableFormatting));
			Send(MessageTypes.msgForceInfoExt, 0, body);
		}

		/// <summary>One SOAP call for this session's user; returns the operation's Result element.</summary>
		private XElement CallAlertService(string url, string operation, params XElement[] parameters)
		{
			var userInfo = new XElement(AlertNs + "userInfo", new XElement(AlertNs + "UserId", User.UserId), new XElement(AlertNs + "ClientId", User.ClientId),
				new XElement(AlertNs + "SessionId", SessionId), new XElement(AlertNs + "SessionType", "CS2"));
			var envelope = new XElement(SoapNs + "Envelope", new XElement(SoapNs + "Body", new XElement(AlertNs + operation, userInfo, parameters)));
			using (var web = new WebClient { Encoding = Encoding.UTF8 })
			{
				web.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
				web.Headers["SOAPAction"] = "\"" + AlertNs.NamespaceName + operation + "\"";
				return XElement.Parse(web.UploadString(url, envelope.ToString())).Element(SoapNs + "Body").Elements().First().Elements().First();
			}
		}
	}
}
