/*
 * Turns the XML text of a server event message into an AlertTriggerInfo for a price alert
 * notification. ParseTriggerInfoXml loads the text and goes on only when the root's type attribute
 * is PA, compared case-insensitively, and an op attribute is present. It then HTML-encodes any
 * comment and dispatches on the operation code to one of the Create methods. Each Create method
 * reads the alert ID through CreateEmptyAlertDefinition, and only the triggered case also reads
 * time, value, condition and flags. Any other type, or an operation with no branch, yields null.
 */
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Xml;
using System.Globalization;
using System.Web;

namespace Dalneza.FrontEnd.ClientStation.Services
{
	/// <summary>
	/// parses text for PA notification messages, sent by server
	/// </summary>
	public static class AlertNotificationParser
	{
		private static class PrivateConsts
		{
			/// <summary>
			/// Queries starting with @ select attributes of the root element, while the an/ queries
			/// select children of an an element below the root.
			/// </summary>
			public const string TypeQuery = "@type";
			public const string OperationQuery = "@op";
			public const string IDQuery = "an/id";
			public const string TimeQuery = "an/time";
			public const string ValueQuery = "an/value";
			public const string ConditionQuery = "an/c";
			public const string PopupQuery = "an/popup";
			public const string IsRecurringQuery = "an/isrcr";
			public const string CommentQuery = "an/cmt";
		}
		/// <summary>
		/// Public constant names for event operation names
		/// </summary>
		public static class PublicConsts
		{
			/// <summary>
			/// Operation codes are matched case-insensitively against the root's op attribute; upd
			/// and add have no branch in ParseTriggerInfoXml, so they produce null.
			/// </summary>
			public const string OperationTriggered = "trg";
			public const string OperationExpired = "exp";
			public const string OperationDeleted = "del";
			public const string OperationUpdated = "upd";
			public const string OperationAdded = "add";

			public const string OperationError = "err";

			public const string OperationSuspended = "sps";
			public const string OperationResumed = "rsm";
		}

		public static AlertTriggerInfo ParseTriggerInfoXml(ServerEventMessage m)
		{
			string xmlTriggerInfo = m.Text;
			AlertTriggerInfo eventInfo = null;

			XmlDocument xmlDoc = new XmlDocument();
			// A null resolver stops LoadXml from fetching external DTDs or entities that the
			// message refers to.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlTriggerInfo);
		
			XmlNode alertNode = xmlDoc.DocumentElement;
			// The direct cast holds because an @ query returns either an attribute or null.
			XmlAttribute typeAttribute = (XmlAttribute)alertNode.SelectSingleNode(PrivateConsts.TypeQuery);
			if(typeAttribute != null && string.Compare(typeAttribute.Value, "PA", true)==0)
			{
				XmlAttribute operationAttribute = alertNode.SelectSingleNode(PrivateConsts.OperationQuery) as XmlAttribute;
				if (operationAttribute != null)
				{
					XmlNode descriptionNode = alertNode.SelectSingleNode(PrivateConsts.CommentQuery);
					string description = string.Empty;

					if (descriptionNode != null)
					{
						// Encoding runs before the line-feed replacement, so the inserted br tags
						// stay as markup while markup in the comment shows as text; for example
						// a<b, a line feed and c becomes a&lt;b<br>c.
						description = HttpUtility.HtmlEncode(descriptionNode.InnerText);
						description = description.Replace("\n", "<br>");
					}
					string operation = operationAttribute.Value;
					if (string.Compare(operation, PublicConsts.OperationTriggered, true) == 0)
					{
						eventInfo = CreateTriggeredEventInfo(m, alertNode, operation, description);
					}
					else if (string.Compare(operation, PublicConsts.OperationExpired, true) == 0)
					{
						eventInfo = CreateExpiredEventInfo(m, alertNode, operation, description);
					}
					else if (string.Compare(operation, PublicConsts.OperationDeleted, true) == 0)
					{
						eventInfo = CreateDeletedEventInfo(m, alertNode, operation, description);
					}
					else if (string.Compare(operation, PublicConsts.OperationError, true) == 0)
					{
						eventInfo = CreateErrorEventInfo(m, alertNode, operation, description);
					}
					else if (string.Compare(operation, PublicConsts.OperationSuspended, true) == 0)
					{
						eventInfo = CreateSuspendedEventInfo(m, alertNode, operation, description);
					}
					else if (string.Compare(operation, PublicConsts.OperationResumed, true) == 0)
					{
						eventInfo = CreateResumedEventInfo(m, alertNode, operation, description);
					}
				}
			}
			// Null when the type is not PA, op is missing, or op matches no branch.
			return eventInfo;
		}

		private static AlertTriggerInfo CreateErrorEventInfo(ServerEventMessage m, XmlNode rootNode, string operation, string description)
		{
			// Error and deleted notifications carry only the alert ID and description, so they
			// reuse the expired shape.
			return CreateExpiredEventInfo(m, rootNode, operation, description);
		}

		private static AlertTriggerInfo CreateDeletedEventInfo(ServerEventMessage m, XmlNode rootNode, string operation, string description)
		{
			return CreateExpiredEventInfo(m, rootNode, operation, description);
		}

		private static AlertTriggerInfo CreateExpiredEventInfo(ServerEventMessage m, XmlNode rootNode, string operation, string description)
		{
			// double.MinValue and DateTime.MinValue fill the value and time slots when no trigger
			// data exists; popup is false and both nullable flags are null.
			return new AlertTriggerInfo(CreateEmptyAlertDefinition(rootNode), double.MinValue, DateTime.MinValue, m, operation, false, null, null,description);
		}

		private static AlertTriggerInfo CreateTriggeredEventInfo(ServerEventMessage m, XmlNode rootNode, string operation, string description)
		{
			AlertDefinition definition = CreateEmptyAlertDefinition(rootNode);

			XmlNode timeNode = rootNode.SelectSingleNode(PrivateConsts.TimeQuery);
			// Invariant-culture text with no offset is taken as UTC, and text with an offset is
			// converted to UTC, so 12:00+02:00 becomes 10:00 UTC. A missing an/time leaves
			// timeNode null, which throws here.
			DateTime triggerTime = DateTime.SpecifyKind(DateTime.Parse(timeNode.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal), DateTimeKind.Utc);

			// Value and condition are read without the null checks that popup and isrcr get below.
			double triggerValue = Convert.ToDouble(rootNode.SelectSingleNode(PrivateConsts.ValueQuery).InnerText, CultureInfo.InvariantCulture);
			string condition = rootNode.SelectSingleNode(PrivateConsts.ConditionQuery).InnerText;
			XmlNode popupNode = rootNode.SelectSingleNode(PrivateConsts.PopupQuery);
			// Popup defaults to true when an/popup is absent; otherwise any number above zero
			// turns it on, so 0 gives false and 2 gives true.
			bool popupOnTrigger = true;
			if (popupNode != null)
			{
				popupOnTrigger = Convert.ToInt32(popupNode.InnerText, CultureInfo.InvariantCulture) > 0;
			}
			XmlNode isRecurringNode = rootNode.SelectSingleNode(PrivateConsts.IsRecurringQuery);
			// Recurring defaults to false when an/isrcr is absent, with the same above-zero rule.
			bool isRecurring = false;
			if (isRecurringNode != null)
			{
				isRecurring = Convert.ToInt32(isRecurringNode.InnerText, CultureInfo.InvariantCulture) > 0;
			}

			definition.TriggerCondition = condition;
			definition.IsRecurring = isRecurring;

			// isRecurring is stored on the definition and also passed again as the constructor's
			// nullable flag.
			AlertTriggerInfo eventInfo = new AlertTriggerInfo(definition, triggerValue, triggerTime, m, operation, popupOnTrigger, null, isRecurring, description);
			return eventInfo;
		}

		private static AlertTriggerInfo CreateSuspendedEventInfo(ServerEventMessage m, XmlNode rootNode, string operation, string description)
		{
			// Suspended and resumed differ only in the seventh argument: true here, false for
			// resumed.
			return new AlertTriggerInfo(CreateEmptyAlertDefinition(rootNode), double.MinValue, DateTime.MinValue, m, operation, false, true, null, description);
		}

		private static AlertTriggerInfo CreateResumedEventInfo(ServerEventMessage m, XmlNode rootNode, string operation, string description)
		{
			return new AlertTriggerInfo(CreateEmptyAlertDefinition(rootNode), double.MinValue, DateTime.MinValue, m, operation, false, false, null, description);
		}

		/// <summary>
		/// Throws when an/id is absent or its text is not an integer, so every recognised operation
		/// needs the ID.
		/// </summary>
		private static AlertDefinition CreateEmptyAlertDefinition(XmlNode rootNode)
		{
			// loads the id of the alert and creates an empty alert definition with only an ID
			int ID = Convert.ToInt32(rootNode.SelectSingleNode(PrivateConsts.IDQuery).InnerText, CultureInfo.InvariantCulture);
			AlertDefinition definition = new AlertDefinition { AlertDefinitionID = ID };
			return definition;
		}
	}
}
