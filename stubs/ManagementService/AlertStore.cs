// Stand-in for the alerts web service ("ManagementService"): the alert definitions and user
// settings it keeps, by user (UserInfo.UserId), in the service's own XML shapes; saved to the store
// file after every change when one is given, and read from it at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dalneza.PriceAlerter.Server
{
	public sealed class AlertStore
	{
		/// <summary>Fault text the client's wrapper takes as the user's own error (not retried).</summary>
		private const string UserInputError = "PriceAlertUserInputUserInputException: ";

		private static readonly XNamespace Ns = SoapEndpoint.Ns;
		private readonly string _path;
		private readonly XElement _root;

		public AlertStore(string path)
		{
			_path = path;
			_root = path != null && File.Exists(path) ? XElement.Load(path) : new XElement("ManagementService");
		}

		/// <summary>
		/// Answers one operation (the body element of the request, its parameters as children); the
		/// result is the content of the operation's Result element.
		/// </summary>
		public object Call(XElement call)
		{
			int user = (int)call.Element(Ns + "userInfo").Element(Ns + "UserId");
			lock (_root)
			{
				switch (call.Name.LocalName)
				{
					case "Ping":
						return true;
					case "GetUserAlertDefinitions":
						return AlertsOf(user).Select(a => new XElement(a));
					case "GetAlertDefinitionByID":
						return Alert(user, (int)call.Element(Ns + "alertDefinitionId")).Elements();
					case "AddAlertDefinition":
						return Save(Add(user, call.Element(Ns + "alertDefinition")));
					case "UpdateAlertDefinition":
						XElement changed = Checked(call.Element(Ns + "alertDefinition"));
						Alert(user, (int)changed.Element(Ns + "AlertDefinitionID")).ReplaceNodes(changed.Elements());
						return Save(1);
					case "DeleteAlertDefinitionBulk":
						var ids = ((string)call.Element(Ns + "alertDefinitionIds") ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
						List<XElement> deleted = AlertsOf(user).Where(a => ids.Contains((int)a.Element(Ns + "AlertDefinitionID"))).ToList();
						deleted.ForEach(a => a.Remove());
						return Save(deleted.Count);
					case "EnableAlertDefinition":
						Alert(user, (int)call.Element(Ns + "alertDefinitionId")).SetElementValue(Ns + "State", (bool)call.Element(Ns + "enabled") ? "Enabled" : "Disabled");
						return Save(1);
					case "SetAlertDefinitionIsRecurring":
						Alert(user, (int)call.Element(Ns + "alertDefinitionId")).SetElementValue(Ns + "IsRecurring", (bool)call.Element(Ns + "isRecurring"));
						return Save(1);
					case "GetUserSettings":
					case "GetUserSettingsTM":
						return Settings(user, call.Name.LocalName.Substring(3)).Elements();
					case "UpdateUserSettings":
					case "UpdateUserSettingsTM":
						XElement settings = Settings(user, call.Name.LocalName.Substring(6));
						settings.ReplaceNodes(call.Element(Ns + "userSettings").Elements());
						// The stand-in sends no verification mail: an address given counts as verified.
						settings.SetElementValue(Ns + "UserId", user);
						settings.SetElementValue(Ns + "IsEmailValid", !string.IsNullOrEmpty((string)settings.Element(Ns + "Email")));
						return Save(1);
				}
			}
			throw new ArgumentException("Server did not recognize the operation " + call.Name.LocalName + ".");
		}

		private IEnumerable<XElement> AlertsOf(int user)
		{
			return _root.Elements(Ns + "AlertDefinition").Where(a => (int)a.Element(Ns + "UserID") == user);
		}

		private XElement Alert(int user, int id)
		{
			XElement alert = AlertsOf(user).FirstOrDefault(a => (int)a.Element(Ns + "AlertDefinitionID") == id);
			if (alert == null)
				throw new ArgumentException(UserInputError + "there is no alert " + id + ".");
			return alert;
		}

		/// <summary>A new alert gets the next free id and belongs to the calling user.</summary>
		private int Add(int user, XElement definition)
		{
			int id = _root.Elements(Ns + "AlertDefinition").Select(a => (int)a.Element(Ns + "AlertDefinitionID")).DefaultIfEmpty(0).Max() + 1;
			var alert = new XElement(Ns + "AlertDefinition", Checked(definition).Elements());
			alert.SetElementValue(Ns + "AlertDefinitionID", id);
			alert.SetElementValue(Ns + "UserID", user);
			_root.Add(alert);
			return id;
		}

		private static XElement Checked(XElement definition)
		{
			if (string.IsNullOrEmpty((string)definition.Element(Ns + "TriggerCondition")))
				throw new ArgumentException(UserInputError + "the alert has no trigger condition.");
			return definition;
		}

		/// <summary>The user's settings (UserSettings or UserSettingsTM); until first saved, popups on and no e-mail.</summary>
		private XElement Settings(int user, string kind)
		{
			XElement settings = _root.Elements(Ns + kind).FirstOrDefault(s => (int)s.Element(Ns + "UserId") == user);
			if (settings == null)
			{
				settings = kind == "UserSettings"
					? new XElement(Ns + kind, new XElement(Ns + "NotificationType", "Popup"), new XElement(Ns + "Sound", "Asterisk"), new XElement(Ns + "UserId", user), new XElement(Ns + "IsEmailValid", false))
					: new XElement(Ns + kind, new XElement(Ns + "TMEmail", false), new XElement(Ns + "UserId", user), new XElement(Ns + "IsEmailValid", false));
				_root.Add(settings);
			}
			return settings;
		}

		private T Save<T>(T result)
		{
			if (_path != null)
				_root.Save(_path);
			return result;
		}
	}
}
