using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalneza.Mits2.Communication.Clients.Internal;
using static Dalneza.Mits2.Communication.Logger;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// The Disclaimer subsystem operates against the Disclaimer server. Disclaimers require the user's acknowledgement to proceed with certain operations.
	/// This class caches disclaimers received during the course of a client session, enabling them to be reused without making a new request to the server.
	/// </summary>
	internal class DisclaimerSystem : ConnectionSubObject, IDisclaimerSystem, IDisposable
	{
		#region Constructors

		public DisclaimerSystem(IConnectionInternal connection) : base(connection)
		{
		}
		#endregion Constructors

		/// <summary>
		/// Occurs when the server has supplied disclaimers to the client. 
		/// </summary>
		public event EventHandler<DisclaimerRequestReceivedEventArgs> DisclaimersUpdated;

		#region IDisclaimerSystem implementation
		/// <summary>
		/// Cached disclaimers. Updated whenever disclaimers are received from the server.
		/// </summary>
		public DisclaimerInfoList DisclaimerList
		{
			get
			{
				if (_disclaimerList == null)
				{
					_disclaimerList = new DisclaimerInfoList();
					_disclaimerList.MakeReadOnly();
				}
				return _disclaimerList;
			}
		}

		/// <summary>
		/// Requests disclaimers from the server.
		/// </summary>
		/// <param name="requestId">A unique id for this request.</param>
		/// <param name="disclaimerType">Specifies type of disclaimer. <see cref="DisclaimerTypes"/></param>
		/// <param name="reducedData">True to ask Server to send only essential data.</param>
		/// <param name="disclaimerKey">Key of required disclaimer. Optional; sent as an empty string if not specified.</param>
		/// <param name="groupKey">Group key of required disclaimers. Optional; sent as an empty string if not specified.</param>
		/// <returns>true if the request was sent, false if not.</returns>
		public bool RequestDisclaimers(out int requestId, DisclaimerTypes disclaimerType, bool reducedData, string disclaimerKey = null, string groupKey = null)
		{
			requestId = GetNextRequestId();
			Log.Debug($"DisclaimerSystem.RequestDisclaimers() - requestId={requestId}, disclaimertype={disclaimerType}, reducedData={reducedData}, disclaimerKey={disclaimerKey}, groupKey={groupKey}.");

			var outMessage = new MsgStream();
			outMessage.WriteByte((byte) DisclaimerSystemSubCommands.Request);
			outMessage.WriteInt32(requestId);
			outMessage.WriteByte((byte) (reducedData ? 1 : 0));
			outMessage.WriteInt32((int) disclaimerType);
			outMessage.WriteUnicodeString(disclaimerKey ?? "");
			outMessage.WriteUnicodeString(groupKey ?? "");
			return Send(MessageTypes.Disclaimers, outMessage.ToBytes());
		}

		/// <summary>
		/// Sends the user's response to a disclaimer to the server.
		/// </summary>
		/// <param name="disclaimerId">Unique disclaimer ID</param>
		/// <param name="responseType">User disclaimer response. <see cref="DisclaimerResponseTypes"/></param>
		/// <param name="version">Disclaimer version number.</param>
		/// <param name="revision">Disclaimer revision number.</param>
		/// <param name="langaugeCode">Language code of the disclaimer.</param>
		/// <returns>true if the response was sent, false if not.</returns>
		public bool Respond(int disclaimerId, DisclaimerResponseTypes responseType, int version, int revision, string langaugeCode)
		{
			Log.Debug($"DisclaimerSystem.Respond() - DisclaimerID={disclaimerId}, ResponseType={responseType}, version={version}, revision={revision}, languageCode={langaugeCode}.");
			var outMessage = new MsgStream();
			outMessage.WriteByte((byte) DisclaimerSystemSubCommands.Respond);
			outMessage.WriteInt32(disclaimerId);
			outMessage.WriteByte((byte) responseType);
			outMessage.WriteInt32(version);
			outMessage.WriteInt32(revision);
			outMessage.WriteUnicodeString(langaugeCode);
			return Send(MessageTypes.Disclaimers, outMessage.ToBytes());
		}

		/// <summary>
		/// Removes disclaimer specified by disclaimerId from DisclaimerList.
		/// This method can be used by the client when it wants to exclude a disclaimer which is cached in the client side.
		/// </summary>
		/// <param name="disclaimerId">Unique disclaimer ID</param>
		public void RemoveDisclaimer(int disclaimerId)
		{
			// A missing id leaves the cache untouched, and no list copy is made.
			if (_disclaimerList == null || !_disclaimerList.Any(d => d.DisclaimerId == disclaimerId))
				return;
			// Builds a new list rather than editing in place, because the cached list is read-only
			// and callers may still hold the old instance.
			var newlist = new DisclaimerInfoList(_disclaimerList);
			newlist.Remove(_disclaimerList.Find(d => d.DisclaimerId == disclaimerId));
			_disclaimerList = newlist;
			_disclaimerList.MakeReadOnly();
		}
		#endregion IDisclaimerSystem implementation

		#region Internal methods
		/// <summary>
		/// Determines if the specified message type is of interest for this subsystem. Called from within the Connection.
		/// </summary>
		/// <param name="type">Message type to test.</param>
		/// <returns>True if this subsystem must be notified of the message, false if the message must be ignored by this subsystem.
		/// </returns>
		public override bool IsMessageTypeSupported(MessageTypes type)
		{
			return type == MessageTypes.Disclaimers;
		}

		/// <summary>
		/// Called if this subsystem has to process the specified message. Called from within the Connection.
		/// </summary>
		/// <param name="message">MITS message to be treated by this subsystem</param>
		/// <returns>true if the message was accepted and treated, false if not.</returns>
		public override bool TreatMessage(MitsMessage message)
		{
			if (!IsMessageTypeSupported(message.Type))
				return false;

			Log.DebugFormat("DisclaimerSystem msg: Type={0} Length={1}", message.Type, message.Length);

			var handled = false;
			try
			{
				// The 3-byte check only guards the sub-command read. Each handler checks its own
				// length again.
				if (message.Body.CanReadBytes(3) == false)
					throw new ProtocolViolationException(string.Format(Strings.InvalidMessage1, message.Type));

				// An undefined sub-command byte becomes 0, which falls to the default branch
				// unless 0 is a defined member.
				var byteSubCommand = message.Body.ReadByte();
				DisclaimerSystemSubCommands subCommand;
				if (Enum.IsDefined(typeof(DisclaimerSystemSubCommands), byteSubCommand))
					subCommand = (DisclaimerSystemSubCommands) byteSubCommand;
				else
					subCommand = 0;

				switch (subCommand)
				{
					case DisclaimerSystemSubCommands.DisclaimerData:
						handled = TreatRequestMessage(message);
						break;
					case DisclaimerSystemSubCommands.ResponseAcknowledge:
						handled = TreatResponseMessage(message);
						break;
					default:
						LogError($"DisclaimerSystem.TreatMessage() - unknown DisclaimerSubCommand in incoming message. Value = {byteSubCommand}");
						handled = false;
						break;
				}
			}
			catch (ProtocolViolationException exc)
			{
				LogError($"DisclaimerSystem.TreatMessage() - error processing incoming message.", exc);
			}
			catch (Exception exc)
			{
				// Critical exceptions propagate. Any other failure is logged and reported as not
				// handled.
				if (ExceptionHelper.IsCriticalException(exc))
					throw;
				LogError($"DisclaimerSystem.TreatMessage() - error handling incoming message.", exc);
			}
			return handled;
		}

		/// <summary>
		/// Resets all subsystem event argument caches.
		/// </summary>
		internal override void InvalidateCachedData()
		{
			base.InvalidateCachedData();
			_disclaimerList = null;
		}
		#endregion Internal methods

		#region Private methods
		private bool TreatRequestMessage(MitsMessage message)
		{
			if (!IsMessageTypeSupported(message.Type))
				return false;

			// The 6 bytes cover the Int32 request id and the Int16 error code.
			if (message.Body.CanReadBytes(6) == false)
				throw new ProtocolViolationException(string.Format(Strings.InvalidMessage1, message.Type));

			var requestId = message.Body.ReadInt32();
			var errorCode = message.Body.ReadInt16();

			var moreDataToBeSent = false;
			var disclaimers = new List<IDisclaimerInfo>();
			// Server does not always send this table
			if (message.Body.CanReadBytes(4))
			{
				// Returning false here leaves the earlier return value intact and raises no event.
				if (!ReadDataTableFromMultipartAdoFormat(message.Body, false, DisclaimersDataTableName, disclaimers, row => new DisclaimerInfo(row), out moreDataToBeSent))
					return false;
			}

			// A partial multipart table defers merging and notification until the last part
			// arrives. The exact signalling is done by MoreDataExpected.
			if (moreDataToBeSent)
				MoreDataExpected();
			else
			{
				//
				// Merge occurrences of the same disclaimer. There can be more rows of a disclaimer if the server splits its body text
				// into several rows, and the rows may arrive out of sequence. For instance the client receives this:
				// |DisclaimerID|RowID|Body|
				// |51  |0|abc|
				// |51  |1|def|
				// |52  |0|123|
				// |53  |0|1234|
				// |51  |2|ghi|
				// The rows are sorted by DisclaimerID and RowID, and the bodies of the rows with RowID > 0
				// are appended to the row with RowID 0. In the above example after merging:
				// |DisclaimerID|RowID|Body|
				// |51  |0|abcdefghi|
				// |52  |0|123|
				// |53  |0|1234|
				//
				var sortedMerged = new List<IDisclaimerInfo>();
				// Sorting by RowId ensures continuation bodies are appended in row order, for
				// example 1 then 2, giving "abc"+"def"+"ghi".
				disclaimers.Sort(DisclaimerComparison);	// sort by DisclaimerID, RowID
				// Rows with RowId above 0 whose disclaimer has no RowId 0 row are dropped, because
				// only first rows are kept.
				using (var disclaimerEnumerator = disclaimers.Where(d => d.RowId == 0).GetEnumerator())
				{
					while (disclaimerEnumerator.MoveNext())
					{
						var disclaimer = (DisclaimerInfo) disclaimerEnumerator.Current;
						sortedMerged.Add(disclaimer);
						foreach (var record in disclaimers.Where(d => disclaimer.DisclaimerId == d.DisclaimerId && d.RowId > 0))
						{
							// This mutates the first-row object in place. A duplicate RowId is
							// appended twice.
							disclaimer.Body += record.Body;
						}
					}
				}
				HandleDisclaimersUpdated(requestId, errorCode, sortedMerged);
			}
			return true;
		}

		/// <summary>
		/// Subtraction can overflow for ids of opposite sign far apart. Ordering assumes ids in a
		/// moderate range.
		/// </summary>
		private int DisclaimerComparison(IDisclaimerInfo d1, IDisclaimerInfo d2)
		{
			if (d1.DisclaimerId != d2.DisclaimerId)
				return d1.DisclaimerId - d2.DisclaimerId;
			if (d1.RowId != d2.RowId)
				return d1.RowId - d2.RowId;
			return 0;
		}

		/// <summary>
		/// Sorts by SequenceNo (disclaimers without SequenceNo come last), then by DisclaimerId.
		/// </summary>
		private int DisclaimerSequenceComparison(IDisclaimerInfo d1, IDisclaimerInfo d2)
		{
			// A missing SequenceNo maps to int.MaxValue, so it sorts last. For example, 3, 7, null
			// gives 3, 7, then null.
			var s1 = d1.SequenceNo ?? int.MaxValue;
			var s2 = d2.SequenceNo ?? int.MaxValue;
			if (s1 != s2)
				return s1 - s2;
			return d1.DisclaimerId.CompareTo(d2.DisclaimerId);
		}

		private bool TreatResponseMessage(MitsMessage message)
		{
			if (!IsMessageTypeSupported(message.Type))
				return false;

			// 19 bytes = Int16 error + Int32 id + 1 response byte + three Int32 values (version,
			// revision, counted).
			if (message.Body.CanReadBytes(19) == false)
				throw new ProtocolViolationException(string.Format(Strings.InvalidMessage1, message.Type));

			var errorCode = message.Body.ReadInt16();
			var disclaimerId = message.Body.ReadInt32();
			var responseType = DisclaimerResponseTypes.Undefined;
			var responseByte = message.Body.ReadByte();
			// An unknown response byte stays Undefined, and the acknowledgement is still
			// processed.
			if (Enum.IsDefined(typeof(DisclaimerResponseTypes), responseByte))
				responseType = (DisclaimerResponseTypes) responseByte;
			var version = message.Body.ReadInt32();
			var revision = message.Body.ReadInt32();
			var counted = message.Body.ReadInt32();

			HandleResponseAcknowledged(errorCode, disclaimerId, responseType, version, revision, counted);
			return true;
		}

		private void HandleResponseAcknowledged(short errorCode, int disclaimerId, DisclaimerResponseTypes responseType, int version, int revision, int counted)
		{
			// Looks up the cache through the property, so a null cache yields an empty list rather
			// than an exception.
			var updatedDisclaimer = DisclaimerList.FirstOrDefault(d => d.DisclaimerId == disclaimerId) as DisclaimerInfo;
			if (errorCode != 0)
			{
				Log.Error($"DisclaimerSystem.HandleResponseAcknowledged() - DisclaimerID={disclaimerId}, ResponseType={responseType}, version={version}, revision={revision}, counted={counted}. Error code={errorCode}.");
				if (updatedDisclaimer != null)
				{
					// On error the cached disclaimer is passed back unchanged, and Counted is not
					// updated.
					var updatedDisclaimers = new DisclaimerInfoList { updatedDisclaimer };
					//the server failed to register the client's response -- this was an error then
					RaiseDisclaimersUpdated(-1, errorCode, updatedDisclaimers.AsReadOnly());
				}
			}
			else
			{
				Log.Debug($"DisclaimerSystem.HandleResponseAcknowledged() - DisclaimerID={disclaimerId}, ResponseType={responseType}, version={version}, revision={revision}, counted={counted}.");
				if (updatedDisclaimer != null)
				{
					// The cached object itself is mutated, so holders of the current read-only
					// list see the new count.
					updatedDisclaimer.Counted = counted;
					var updatedDisclaimers = new DisclaimerInfoList { updatedDisclaimer };
					// -1 as requestId marks an event caused by an acknowledgement, not by a
					// request.
					RaiseDisclaimersUpdated(-1, errorCode, updatedDisclaimers.AsReadOnly());
				}
				else
				{
					//this shouldn't happen
					Log.Error($"DisclaimerSystem.HandleResponseAcknowledged() - Acknowledge received for unknown disclaimer. DisclaimerID={disclaimerId}, ResponseType={responseType}, version={version}, revision={revision}, counted={counted}.");
				}
			}
		}

		private void HandleDisclaimersUpdated(int requestId, short errorCode, List<IDisclaimerInfo> list)
		{
			// On a server error, listeners get an empty list and the cache is left unchanged.
			if (errorCode != 0)
			{
				Log.Error($"DisclaimerSystem.HandleDisclaimersUpdated() - ErrorCode={errorCode}, RequestID={requestId}");
				list = new List<IDisclaimerInfo>();
			}
			else
			{
				if (list == null)
					list = new List<IDisclaimerInfo>();
				Log.Debug($"DisclaimerSystem.HandleDisclaimersUpdated() - Received {list.Count} disclaimers. RequestID={requestId}");
				if (list != null)
					list.Sort(DisclaimerSequenceComparison);
				// Update already cached disclaimers
				if (_disclaimerList == null) // if previously empty cached list, just assign the received disclaimer list
					_disclaimerList = new DisclaimerInfoList(list);
				else // otherwise update each disclaimer of previously cached list if necessary
				{
					var newMergedList = new DisclaimerInfoList(_disclaimerList);

					foreach (var disclaimer in list)
					{
						// Replaces by DisclaimerId, so a re-sent disclaimer supersedes the cached
						// copy instead of duplicating it.
						var index = newMergedList.FindIndex(d => d.DisclaimerId == disclaimer.DisclaimerId);
						if (index != -1)
							newMergedList.RemoveAt(index);
						newMergedList.Add(disclaimer);
					}

					// The list is sorted again because appended items land at the end.
					newMergedList.Sort(DisclaimerSequenceComparison);
					_disclaimerList = newMergedList;
				}
				_disclaimerList.MakeReadOnly();
			}
			// Listeners receive only this reply's disclaimers, not the whole merged cache.
			RaiseDisclaimersUpdated(requestId, errorCode, list);
		}

		private void RaiseDisclaimersUpdated(int requestId, short errorCode, IList<IDisclaimerInfo> list)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			var handler = DisclaimersUpdated;
			if (handler != null)
			{
				// Each event gets its own list copy, so listeners cannot alter the list passed in.
				var e = new DisclaimerRequestReceivedEventArgs(requestId, errorCode, new DisclaimerInfoList(list));
				RaiseConnectionEvent(handler, e, "DisclaimerSystem.DisclaimersUpdated");
			}
		}

		/// <summary>Next unique request ID</summary>
		private static int GetNextRequestId()
		{
			// The increment is not atomic. Concurrent requests on separate threads could receive
			// the same id.
			return s_requestId++;
		}

		private static void LogWarn(string message)
		{
			Logger.Log.Warn(message);
		}

		private static void LogWarnFormat(string format, params object[] args)
		{
			Logger.Log.WarnFormat(format, args);
		}

		private static void LogError(string message, Exception ex = null)
		{
			if (ex != null)
				Logger.Log.Error(message, ex);
			else Logger.Log.Error(message);
		}

		private static void LogErrorFormat(string format, params object[] args)
		{
			Logger.Log.ErrorFormat(format, args);
		}
		#endregion Private methods

		#region Private fields
		private const string DisclaimersDataTableName = "Disclaimers";

		// Request ID used for requests from the client
		private static int s_requestId = 42;

		//Buffer of all disclaimers received from the server.
		private DisclaimerInfoList _disclaimerList;
		#endregion Private fields
	}
}
