/*
 * Manages options board subscriptions over a shared connection and turns the server's replies into
 * events. Callers register layout (schema) subscriptions and data (price) subscriptions, and each
 * gets a locally counted positive ID. Every request goes out as an OptionBoard message whose first
 * byte is a sub-function code. Both subscription lists are kept so that a standard login can
 * replay them under their original IDs, and so that incoming messages can be matched to a
 * subscription by ID. TreatMessage dispatches server messages on their leading sub-function byte
 * to parsers that check lengths, build layout or price data and raise the matching event.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
	/// <summary>
	/// Class implementing the Options Board service interface.
	/// </summary>
	internal class ForexOptionsBoardFeed : ConnectionSubObject, IForexOptionsBoardFeed
	{
		#region Constants

		/// <summary>
		/// Texts for the ProtocolViolationException thrown by the schema, price and mid-price
		/// parsers; TreatMessage catches these and logs them as errors.
		/// </summary>
		private const string InvalidOptionBoardPriceMessage = "Invalid OptionBoard price message.";
		private const string InvalidOptionBoardSchemaMessage = "Invalid OptionBoard schema message.";
		private const string InvalidOptionBoardMidPriceMessage = "Invalid OptionBoard mid-price message.";

		/// <summary>
		/// Supported fields reported in a layout when a schema update ends without its optional
		/// supported-fields section.
		/// </summary>
		private static readonly BoardField[] s_defaultSupportedFields = new[]
		{
			BoardField.BidQuantity,
			BoardField.AskQuantity,
			BoardField.BidPrice,
			BoardField.AskPrice,
			BoardField.Volatility,
			BoardField.Delta,
			BoardField.Gamma,
			BoardField.Vega,
		};

		#endregion

		/// <summary>
		/// Counters are pre-incremented before use, so the first ID issued is 1, then 2, and so on.
		/// They are never reset, even by ClearSubscriptions, so an ID is not reused within one
		/// instance.
		/// </summary>
		private int _lastLayoutSubscriptionId;
		private int _lastDataSubscriptionId;

		/// <summary>
		/// List order is the order in which Resubscribe replays the subscriptions to the server.
		/// </summary>
		private readonly List<LayoutSubscription> _layoutSubscriptions = new List<LayoutSubscription>();
		private readonly List<DataSubscription> _dataSubscriptions = new List<DataSubscription>();

		#region Ctors & dtor

		public ForexOptionsBoardFeed(IConnectionInternal connection)
			: base(connection)
		{
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// Subscriptions are cleared and event handlers dropped first, so that no handler runs for
		/// this feed once disposal starts. The close message is sent before base.Dispose, because
		/// SendCloseMessage does nothing once IsDisposed is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearSubscriptions();
				ConnectionStateChanged = null;
				LayoutUpdate = null;
				LayoutUpdateError = null;
				SpotMidPriceUpdate = null;
				BoardDataUpdate = null;
				BoardDataUpdateError = null;

				// Note that although we send the OptionBoardCloseMessage
				// there is no guarantee that it will be actually
				// sent on the socket.

				SendCloseMessage();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region IForexOptionsBoardFeed implementation

		/// <see cref="IForexOptionsBoardFeed.Suspend"/>
		public void Suspend()
		{
			// Unlike Resume, a disposed feed makes Suspend a silent no-op rather than going
			// through CheckState. The message is the single Suspend sub-function byte.
			if (IsDisposed)
				return;

			MsgStream stream = new MsgStream(1);
			stream.WriteByte((byte)OptionBoardSubFunc.Suspend);

			Send(MessageTypes.OptionBoard, stream);
		}

		/// <see cref="IForexOptionsBoardFeed.Resume"/>
		public void Resume()
		{
			// The message is the single Resume sub-function byte, sent only after CheckState.
			CheckState();

			MsgStream stream = new MsgStream(1);
			stream.WriteByte((byte)OptionBoardSubFunc.Resume);

			Send(MessageTypes.OptionBoard, stream);
		}

		/// <see cref="IForexOptionsBoardFeed.IsSubscribed"/>
		public bool IsSubscribed(int layoutSubscriptionId, string symbol, ForexOptionStrategyTypes strategyType, string accountId)
		{
			// Non-positive IDs are never issued, so they cannot match and the list is not
			// searched.
			if (layoutSubscriptionId <= 0)
				return false;

			LayoutSubscription subscription = _layoutSubscriptions.Find(s => s.Id == layoutSubscriptionId);
			// Symbol, strategy and account must all equal the stored values. String == compares
			// ordinally, so a null accountId matches only a stored null.
			return subscription != null && subscription.Symbol == symbol && subscription.StrategyType == strategyType && subscription.AccountId == accountId;
		}

		/// <see cref="IForexOptionsBoardFeed.SubscribeLayout(string, ForexOptionStrategyTypes, string)"/>
		public int SubscribeLayout(string symbol, ForexOptionStrategyTypes strategyType, string accountId)
		{
			CheckState();

			if (symbol == null)
				throw new ArgumentNullException("symbol");
			if (symbol.Length == 0)
				throw new ArgumentException("Invalid instrument.", "symbol");
			if (accountId == null)
				throw new ArgumentNullException("accountId");

			// Only the four strategy types that MapStrategyTypeToServerSideValues can encode are
			// allowed through.
			ValidateStategy(strategyType);

			// An ID of -1 tells the private overload to allocate a fresh ID rather than reuse one.
			return SubscribeLayout(-1, symbol, strategyType, accountId);
		}

		/// <summary>
		/// Shared by new subscriptions and by Resubscribe. A positive ID means replay: the existing
		/// entry is looked up and is not added again. The payload is the Activate byte, the ID, the
		/// symbol, the server-side strategy code and the account ID.
		/// </summary>
		private int SubscribeLayout(int layoutSubscriptionId, string symbol, ForexOptionStrategyTypes strategyType, string accountId)
		{
			LayoutSubscription existingSubscription = null;

			if (layoutSubscriptionId <= 0)
			{
				// On a failed send this new ID is already consumed, so the next call skips it.
				layoutSubscriptionId = ++_lastLayoutSubscriptionId;
			}
			else
			{
				existingSubscription = _layoutSubscriptions.Find(s => s.Id == layoutSubscriptionId);
			}

			// Notify the server.
			MsgStream stream = new MsgStream();
			stream.WriteByte((byte)OptionBoardSubFunc.Activate);
			stream.WriteInt(layoutSubscriptionId);
			stream.WriteUnicodeString(symbol);
			stream.WriteInt(MapStrategyTypeToServerSideValues(strategyType));
			stream.WriteUnicodeString(accountId);

			if (!Send(MessageTypes.OptionBoard, stream))
			{
				// Send failure is reported as -1. A new subscription is then not recorded, while a
				// replayed one stays in the list.
				layoutSubscriptionId = -1;
			}
			else if (existingSubscription == null)
			{
				// Only successful first-time subscriptions are stored, which keeps replays from
				// duplicating entries.
				_layoutSubscriptions.Add(new LayoutSubscription(layoutSubscriptionId) { Symbol = symbol, StrategyType = strategyType, AccountId = accountId });
			}

			return layoutSubscriptionId;
		}

		/// <see cref="IForexOptionsBoardFeed.UnsubscribeLayout"/>
		public bool UnsubscribeLayout(int layoutSubscriptionId)
		{
			CheckState();

			// Invalid IDs throw, while a well-formed but unknown ID returns false without sending
			// anything.
			if (layoutSubscriptionId <= 0)
				throw new ArgumentException("Layout Subscription ID must be positive.", "layoutSubscriptionId");

			bool result = _layoutSubscriptions.Exists(s => s.Id == layoutSubscriptionId);
			if (!result)
				return false;

			// Notify the server.
			MsgStream stream = new MsgStream(6);
			stream.WriteByte((byte)OptionBoardSubFunc.Dectivate);
			stream.WriteByte((byte)OptionBoardDeactivateMode.Specified);
			stream.WriteInt(layoutSubscriptionId);

			result = Send(MessageTypes.OptionBoard, stream);

			// The local entry is removed even if the send failed, so the return value reports only
			// whether the message went out.
			_layoutSubscriptions.RemoveAll(s => s.Id == layoutSubscriptionId);

			return result;
		}

		/// <see cref="IForexOptionsBoardFeed.UnsubscribeAllLayouts"/>
		public bool UnsubscribeAllLayouts()
		{
			// Unlike UnsubscribeAllData, the Deactivate-all message is sent even when no layouts
			// are tracked.
			CheckState();
			// Notify the server.
			MsgStream stream = new MsgStream(2);
			stream.WriteByte((byte)OptionBoardSubFunc.Dectivate);
			stream.WriteByte((byte)OptionBoardDeactivateMode.All);

			bool sent = Send(MessageTypes.OptionBoard, stream);

			// The local list is cleared whatever Send returned.
			_layoutSubscriptions.Clear();

			return sent;
		}

		/// <see cref="IForexOptionsBoardFeed.SubscribeData"/>
		public int SubscribeData(BoardSubscriptionParameters parameters)
		{
			CheckState();

			// Parameters are fully checked before an ID is consumed.
			ValidateSubscriptionParameters(parameters);

			return SubscribeData(-1, parameters);
		}

		/// <summary>
		/// Payload order: Subscribe byte, ID, symbol, server strategy code, layout version, amount,
		/// account ID, four window indices as ushorts, a ushort field count and then one byte per
		/// field. The ushort casts fit because ValidateLayoutWindow caps the indices at 100 and
		/// 1000.
		/// </summary>
		private int SubscribeData(int subscriptionId, BoardSubscriptionParameters parameters)
		{
			DataSubscription existingSubscription = null;

			if (subscriptionId <= 0)
			{
				subscriptionId = ++_lastDataSubscriptionId;
			}
			else
			{
				// A replayed subscription passes its stored Parameters object, so the same object
				// is serialized and is not stored again.
				existingSubscription = _dataSubscriptions.Find(s => s.Id == subscriptionId);
			}

			// Notify the server.
			MsgStream stream = new MsgStream();
			stream.WriteByte((byte)OptionBoardSubFunc.Subscribe);
			stream.WriteInt(subscriptionId);
			stream.WriteUnicodeString(parameters.Symbol);
			stream.WriteInt(MapStrategyTypeToServerSideValues(parameters.StrategyType));
			stream.WriteInt(parameters.LayoutVersion);
			stream.WriteDouble(parameters.Amount);
			stream.WriteUnicodeString(parameters.AccountId);
			stream.WriteUShort((ushort)parameters.Window.FirstDateIndex);
			stream.WriteUShort((ushort)parameters.Window.LastDateIndex);
			stream.WriteUShort((ushort)parameters.Window.FirstValueIndex);
			stream.WriteUShort((ushort)parameters.Window.LastValueIndex);
			stream.WriteUShort((ushort)parameters.Fields.Count);

			foreach (var field in parameters.Fields)
			{
				stream.WriteByte((byte)field);
			}

			if (!Send(MessageTypes.OptionBoard, stream))
			{
				subscriptionId = -1;
			}
			else if (existingSubscription == null)
			{
				// The stored entry holds a BoardSubscriptionParameters built from the caller's
				// object rather than the caller's reference.
				_dataSubscriptions.Add(new DataSubscription(subscriptionId) { Parameters = new BoardSubscriptionParameters(parameters) });
			}

			return subscriptionId;
		}

		/// <see cref="IForexOptionsBoardFeed.ChangeSubscriptionWindow"/>
		public bool ChangeSubscriptionWindow(int subscriptionId, LayoutWindow window)
		{
			CheckState();

			// Unlike UnsubscribeData, an unknown ID here throws instead of returning false.
			DataSubscription dataSubscription = _dataSubscriptions.Find(fs => fs.Id == subscriptionId);
			if (dataSubscription == null)
				throw new ArgumentException("Invalid subscription ID", "subscriptionId");

			ValidateLayoutWindow(window);

			// Notify the server.
			MsgStream stream = new MsgStream();
			stream.WriteByte((byte)OptionBoardSubFunc.ChangeWindow);
			stream.WriteInt(subscriptionId);
			stream.WriteUShort((ushort)window.FirstDateIndex);
			stream.WriteUShort((ushort)window.LastDateIndex);
			stream.WriteUShort((ushort)window.FirstValueIndex);
			stream.WriteUShort((ushort)window.LastValueIndex);

			bool result = Send(MessageTypes.OptionBoard, stream);

			// The stored window is updated even if the send failed, so a later Resubscribe sends
			// the new window.
			dataSubscription.Parameters.Window = new LayoutWindow(window);

			return result;
		}

		/// <see cref="IForexOptionsBoardFeed.GetDataSubscription"/>
		public BoardSubscriptionParameters GetDataSubscription(int subscriptionId)
		{
			CheckState();

			// Unknown IDs return null rather than throwing.
			DataSubscription subscription = _dataSubscriptions.Find(fs => fs.Id == subscriptionId);
			if (subscription == null)
				return null;

			return subscription.Parameters.AsReadOnly();
		}

		/// <see cref="IForexOptionsBoardFeed.UnsubscribeData(int)"/>
		public bool UnsubscribeData(int subscriptionId)
		{
			CheckState();

			// Same contract as UnsubscribeLayout: non-positive IDs throw, unknown ones return
			// false, and the local entry goes whether or not the send succeeds.
			if (subscriptionId <= 0)
				throw new ArgumentException("Subscription ID must be positive.", "subscriptionId");

			bool result = _dataSubscriptions.Exists(fs => fs.Id == subscriptionId);
			if (!result)
				return false;

			// Notify the server.
			MsgStream stream = new MsgStream(6);
			stream.WriteByte((byte)OptionBoardSubFunc.Unsubscribe);
			stream.WriteByte((byte)OptionBoardUnsubscribeMode.Specified);
			stream.WriteInt(subscriptionId);

			result = Send(MessageTypes.OptionBoard, stream);

			_dataSubscriptions.RemoveAll(fs => fs.Id == subscriptionId);

			return result;
		}

		/// <see cref="IForexOptionsBoardFeed.UnsubscribeAllData"/>
		public bool UnsubscribeAllData()
		{
			CheckState();

			// With nothing tracked, nothing is sent and the call reports success.
			if (_dataSubscriptions.Count == 0)
				return true;

			// Notify server.
			MsgStream stream = new MsgStream(2);
			stream.WriteByte((byte)OptionBoardSubFunc.Unsubscribe);
			stream.WriteByte((byte)OptionBoardUnsubscribeMode.All);

			bool sent = Send(MessageTypes.OptionBoard, stream);

			_dataSubscriptions.Clear();

			return sent;
		}

		/// <see cref="IForexOptionsBoardFeed.UnsubscribeAll"/>
		public bool UnsubscribeAll()
		{
			// The &= operator does not short-circuit, so layouts are dropped even when the data
			// unsubscribe failed. The result is true only when both calls return true.
			bool sent = UnsubscribeAllData();
			sent &= UnsubscribeAllLayouts();
			return sent;
		}

		#endregion

		#region INotifyConnectionStateChange implementation

		/// <inheritdoc cref="INotifyConnectionStateChange.ConnectionStateChanged"/>
		public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

		#endregion

		#region IForexOptionsBoardFeed implementation

		/// <inheritdoc cref="IForexOptionsBoardFeed.LayoutUpdate"/>
		public event EventHandler<BoardLayoutUpdateEventArgs> LayoutUpdate;

		/// <inheritdoc cref="IForexOptionsBoardFeed.LayoutUpdateError"/>
		public event EventHandler<BoardLayoutUpdateErrorEventArgs> LayoutUpdateError;

		/// <inheritdoc cref="IForexOptionsBoardFeed.SpotMidPriceUpdate"/>
		public event EventHandler<SpotMidPriceUpdateEventArgs> SpotMidPriceUpdate;

		/// <inheritdoc cref="IForexOptionsBoardFeed.BoardDataUpdate"/>
		public event EventHandler<BoardDataUpdateEventArgs> BoardDataUpdate;

		/// <inheritdoc cref="IForexOptionsBoardFeed.BoardDataUpdateError"/>
		public event EventHandler<BoardDataErrorEventArgs> BoardDataUpdateError;

		#endregion

		#region Private methods

		#region Validation

		/// <summary>
		/// Accepts exactly VanillaCall, VanillaPut, OneTouch and NoTouch, the same set
		/// MapStrategyTypeToServerSideValues maps.
		/// </summary>
		private void ValidateStategy(ForexOptionStrategyTypes strategyType)
		{
			if (strategyType != ForexOptionStrategyTypes.VanillaCall &&
				strategyType != ForexOptionStrategyTypes.VanillaPut &&
				strategyType != ForexOptionStrategyTypes.OneTouch &&
				strategyType != ForexOptionStrategyTypes.NoTouch)
			{
				throw new ArgumentException("Invalid/unsupported strategy type.", "strategyType");
			}
		}

		/// <summary>
		/// Checks run in order, and the first failure throws. Amount and LayoutVersion may be zero
		/// but not negative, and the field list must hold between 1 and 10 entries, each accepted
		/// by ValidateBoardField.
		/// </summary>
		private void ValidateSubscriptionParameters(BoardSubscriptionParameters parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");
			if (String.IsNullOrEmpty(parameters.Symbol))
				throw new ArgumentException("Invalid instrument symbol.");
			if (String.IsNullOrEmpty(parameters.AccountId))
				throw new ArgumentException("Invalid account ID.");

			ValidateStategy(parameters.StrategyType);

			if (parameters.Amount < 0)
				throw new ArgumentOutOfRangeException("Amount");
			if (parameters.LayoutVersion < 0)
				throw new ArgumentOutOfRangeException("LayoutVersion");

			ValidateLayoutWindow(parameters.Window);

			if (parameters.Fields == null)
				throw new ArgumentNullException("Fields");
			if (parameters.Fields.Count == 0 || parameters.Fields.Count > 10)
				throw new ArgumentOutOfRangeException("Fields", "Invalid number of fields");

			foreach (var field in parameters.Fields)
			{
				ValidateBoardField(field);
			}
		}

		/// <summary>
		/// Date indices must lie in 0..100 and value indices in 0..1000, with each last index not
		/// below its first. For example, FirstDateIndex 5 with LastDateIndex 3 throws at the second
		/// check.
		/// </summary>
		private void ValidateLayoutWindow(LayoutWindow window)
		{
			if (window.FirstDateIndex < 0 || window.FirstDateIndex > 100)
				throw new ArgumentOutOfRangeException("FirstDateIndex");
			if (window.LastDateIndex < window.FirstDateIndex)
				throw new ArgumentOutOfRangeException("LastDateIndex");
			if (window.LastDateIndex < 0 || window.LastDateIndex > 100)
				throw new ArgumentOutOfRangeException("LastDateIndex");

			if (window.FirstValueIndex < 0 || window.FirstValueIndex > 1000)
				throw new ArgumentOutOfRangeException("FirstValueIndex");
			if (window.LastValueIndex < window.FirstValueIndex)
				throw new ArgumentOutOfRangeException("LastValueIndex");
			if (window.LastValueIndex < 0 || window.LastValueIndex > 1000)
				throw new ArgumentOutOfRangeException("LastDateIndex");
		}

		/// <summary>
		/// Eight fields are accepted. BidPrice and AskPrice are not among them, so a data
		/// subscription cannot request them, although they appear in s_defaultSupportedFields.
		/// </summary>
		private void ValidateBoardField(BoardField field)
		{
			switch (field)
			{
			case BoardField.Volatility:
			case BoardField.Barrier:
			case BoardField.BidQuantity:
			case BoardField.AskQuantity:
			case BoardField.Delta:
			case BoardField.Gamma:
			case BoardField.Vega:
			case BoardField.PositionRisk:
				break;
			default:
				throw new ArgumentException("Invalid field type.", "field");
			}
		}
		#endregion

		/// <summary>
		/// Clears only local state; no message is sent to the server.
		/// </summary>
		private void ClearSubscriptions()
		{
			_layoutSubscriptions.Clear();
			_dataSubscriptions.Clear();
		}

		/// <summary>
		/// Returns false without sending when disposed or not logged in; otherwise it sends the
		/// single Close byte.
		/// </summary>
		private bool SendCloseMessage()
		{
			if (IsDisposed)
				return false;

			if (!Connection.IsLoggedIn)
				return false;

			MsgStream stream = new MsgStream(1);
			stream.WriteByte((byte)OptionBoardSubFunc.Close);

			return Send(MessageTypes.OptionBoard, stream);
		}

		/// <summary>
		/// Layouts are replayed before data, each under its existing ID, so server messages keep
		/// matching the same entries. Each replayed ID finds its own entry, so nothing is added to
		/// the lists during the foreach that would break the enumeration.
		/// </summary>
		private void Resubscribe()
		{
			foreach (var layoutSubscription in _layoutSubscriptions)
			{
				SubscribeLayout(layoutSubscription.Id, layoutSubscription.Symbol, layoutSubscription.StrategyType, layoutSubscription.AccountId);
			}

			foreach (var dataSubscription in _dataSubscriptions)
			{
				SubscribeData(dataSubscription.Id, dataSubscription.Parameters);
			}
		}

		/// <inheritdoc cref="ISessionNotify.TreatLogInCompleted"/>
		public override void TreatLogInCompleted()
		{
			// Only a standard login triggers the replay and the state-change event.
			if (!Connection.IsLoggedInStandard)
				return;

			Resubscribe();

			RaiseConnectionStateChanged();
		}

		/// <inheritdoc cref="ISessionNotify.TreatDisconnected"/>
		public override void TreatDisconnected()
		{
			// Subscriptions are kept on disconnect, so the next standard login can replay them.
			if (IsDisposed)
				return;

			RaiseConnectionStateChanged();
		}

		/// <inheritdoc cref="ConnectionSubObject.IsMessageTypeSupported"/>
		public override bool IsMessageTypeSupported(MessageTypes type)
		{
			if (type == MessageTypes.OptionBoard)
				return true;

			return false;
		}

		/// <inheritdoc cref="ConnectionSubObject.TreatMessage"/>
		public override bool TreatMessage(MitsMessage message)
		{
			// Position is reset so parsing always starts at the sub-function byte, however far the
			// body was read before.
			if (!IsMessageTypeSupported(message.Type))
				return false;

			message.Body.Position = 0;

			// A body without even the sub-function byte is logged and rejected.
			if (!message.Body.CanReadBytes(1))
			{
				Log.Warn("ForexOptionsBoardFeed - Invalid protocol message.");
				return false;
			}

			bool result = false;

			try
			{
				// ProtocolViolationException from a parser is logged and the result stays false.
				// Critical exceptions are rethrown, and any other exception is logged with result
				// false.
				OptionBoardSubFunc subMsg = (OptionBoardSubFunc)message.Body.ReadByte();

				switch (subMsg)
				{
				case OptionBoardSubFunc.SchemaUpdate:
					result = TreatSchemaUpdate(message);
					break;
				case OptionBoardSubFunc.PriceUpdateFailure:
					result = TreatPriceUpdateFailure(message);
					break;
				case OptionBoardSubFunc.PriceUpdateFull:
					result = TreatPriceUpdateFull(message);
					break;
				case OptionBoardSubFunc.MidPriceUpdate:
					result = TreatMidPriceUpdate(message);
					break;
				default:
					// Sub-functions without a parser are logged and reported as unhandled.
					Log.Warn("ForexOptionsBoardFeed - unexpected msgOptionBoard message: '" + subMsg + "'.");
					result = false;
					break;
				}
			}
			catch (ProtocolViolationException pex)
			{
				Log.Error("ForexOptionsBoardFeed - error processing incoming message: " + message.Type, pex);
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.IsCriticalException(ex))
					throw;

				Log.Error("ForexOptionsBoardFeed - error handling incoming message.", ex);
			}

			return result;
		}

		internal override void InvalidateCachedData()
		{
			base.InvalidateCachedData();
			// Dropping the subscriptions here means none of them is replayed at the next login.
			ClearSubscriptions();
		}

		/// <summary>
		/// Expected layout: the subscription ID, a 24-byte header, dimension blocks, a contract
		/// table and an optional supported-fields list. An unknown ID is logged and counted as
		/// handled (true).
		/// </summary>
		private bool TreatSchemaUpdate(MitsMessage message)
		{
			if (!message.Body.CanReadInt())
				throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

			var subscriptionId = message.Body.ReadInt();

			LayoutSubscription layoutSubscription = _layoutSubscriptions.Find(s => s.Id == subscriptionId);
			if (layoutSubscription == null)
			{
				Log.Debug("ForexOptionsBoardFeed - received schema subscription data with unknown subscription ID");
				return true;
			}

			// The header is 4+4+4+8+4 = 24 bytes: error code, subscription count, layout ID, table
			// date as a double, and dimension count.
			if (!message.Body.CanReadBytes(24))
				throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

			var errorCode = (BoardSubscriptionError)message.Body.ReadInt();
			var layoutSubscriptionsCount = message.Body.ReadInt();
			var layoutId = message.Body.ReadInt();
			var table1Date = message.Body.ReadDouble();
			var dimensionCount = message.Body.ReadInt();

			// The error check comes before the dimension parsing, so an error reply needs only the
			// header.
			if (errorCode != BoardSubscriptionError.None)
			{
				// First subscribe message failed (schema part).
				if (layoutSubscription.ReceiveCount == 0)
				{
					// An error before any successful schema drops the subscription, so it is not
					// replayed; later errors keep it. The error event is raised in both cases.
					_layoutSubscriptions.RemoveAll(s => s.Id == subscriptionId);
				}

				RaiseShemaUpdateError(subscriptionId, errorCode);
				return true;
			}

			// Fewer than two dimensions is treated as a malformed message.
			if (dimensionCount < 2)
				throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

			var dimensionInfos = new BoardLayoutInfo.DimensionInfo[dimensionCount];

			// Data points.
			for (int i = 0; i < dimensionCount; i++)
			{
				// Each dimension header is 12 bytes: type, element count and element size, all as
				// ints.
				if (!message.Body.CanReadBytes(12))
					throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

				var dimensionType = (BoardDimension)message.Body.ReadInt();
				var elementCount = message.Body.ReadInt();
				var elementSize = message.Body.ReadInt();

				if (elementCount <= 0)
					throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

				List<Double> dimensionData = null;
				List<DateTime> dateDimensionData = null;

				BoardLayoutInfo.DimensionInfo dimensionInfo;

				// Date dimensions collect DateTime values, numeric ones collect doubles, and an
				// unrecognised type gets an UnknownDimensionInfo with no values.
				switch (dimensionType)
				{
				case BoardDimension.ExpirationDate:
				case BoardDimension.DealDate:
					dateDimensionData = new List<DateTime>(elementCount);
					dimensionInfo = new BoardLayoutInfo.DimensionInfo<DateTime>(dimensionType, dateDimensionData);
					break;
				case BoardDimension.Volatility:
				case BoardDimension.StrikePrice:
				case BoardDimension.Barrier:
					dimensionData = new List<Double>(elementCount);
					dimensionInfo = new BoardLayoutInfo.DimensionInfo<Double>(dimensionType, dimensionData);
					break;
				default:
					dimensionInfo = new BoardLayoutInfo.UnknownDimensionInfo();
					break;
				}


				// The whole dimension body is length-checked up front. For example, 5 elements of
				// size 8 need 40 bytes.
				if (!message.Body.CanReadBytes(elementCount * elementSize))
					throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

				for (int j = 0; j < elementCount; j++)
				{
					int actualReadSize = 0;

					switch (dimensionType)
					{
					case BoardDimension.ExpirationDate:
					case BoardDimension.DealDate:
						{
							double ed = message.Body.ReadDouble();
							// Date values arrive as OLE Automation date doubles.
							DateTime timestamp = DateTimeHelper.FromOADate(ed);
							dateDimensionData.Add(timestamp);
							actualReadSize = 8;
							break;
						}
					case BoardDimension.Volatility:
					case BoardDimension.StrikePrice:
					case BoardDimension.Barrier:
						{
							double value = message.Body.ReadDouble();
							dimensionData.Add(value);
							actualReadSize = 8;
							break;
						}
					}

					// Assigned on every element pass; elementCount is at least 1, so each slot is
					// set.
					dimensionInfos[i] = dimensionInfo;

					// Skip any unread data if the element size is greater than
					// the size of the components we can read above.
					if (actualReadSize < elementSize)
					{
						// An element larger than what was read is padded out. For example, a
						// strike element of size 12 reads 8 bytes and skips 4, and an unknown
						// dimension skips the whole element.
						message.Body.SkipBytes(elementSize - actualReadSize);
					}
				}
			}

			// Contract IDs.
			if (!message.Body.CanReadShort())
				throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

			// Contract table: a ushort count, then 12 bytes per contract (package ID, date index,
			// value index). For example, 3 contracts need 36 bytes.
			var contractCount = message.Body.ReadUShort();

			// With a count of zero, null is passed to BoardLayoutInfo rather than an empty array.
			BoardLayoutInfo.ContractInfo[] contractInfos = null;

			if (contractCount > 0)
			{
				contractInfos = new BoardLayoutInfo.ContractInfo[contractCount];

				if (!message.Body.CanReadBytes(contractCount * 12))
					throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);

				for (int i = 0; i < contractCount; i++)
				{
					int packageId = message.Body.ReadInt();
					int dateIndex = message.Body.ReadInt();
					int valueIndex = message.Body.ReadInt();
					contractInfos[i] = new BoardLayoutInfo.ContractInfo(packageId, dateIndex, valueIndex);
				}
			}

			// Supported fields.
			// This part is optional, defaulting to the initial set of fields.

			List<BoardField> supportedFields = new List<BoardField>();

			// Any byte left after the contracts is read as the field count, followed by one byte
			// per field. A count of zero yields an empty list, not the defaults.
			if (message.Body.CanReadBytes(1))
			{
				var supportedFieldsCount = message.Body.ReadByte();
				if (!message.Body.CanReadBytes(supportedFieldsCount))
				{
					throw new ProtocolViolationException(InvalidOptionBoardSchemaMessage);
				}

				for (int i = 0; i < supportedFieldsCount; i++)
				{
					BoardField field = (BoardField)message.Body.ReadByte();
					supportedFields.Add(field);
				}
			}
			else
			{
				// Not all the fields are included by default.
				supportedFields.AddRange(s_defaultSupportedFields);
			}

			var layoutInfo = new BoardLayoutInfo(layoutSubscription.Symbol, 
				layoutSubscription.StrategyType,
				layoutId, 
				layoutSubscriptionsCount, 
				table1Date, 
				dimensionInfos, 
				contractInfos,
				supportedFields);

			// Counting the schema only after a full parse means later errors no longer remove this
			// subscription.
			++layoutSubscription.ReceiveCount;

			RaiseSchemaUpdate(subscriptionId, layoutInfo);

			return true;
		}

		/// <summary>
		/// Expected layout: the layout subscription ID, then an 8-byte mid-price. An unknown ID is
		/// logged and counted as handled.
		/// </summary>
		private bool TreatMidPriceUpdate(MitsMessage message)
		{
			if (!message.Body.CanReadInt())
				throw new ProtocolViolationException(InvalidOptionBoardMidPriceMessage);

			var subscriptionId = message.Body.ReadInt();

			var layoutSubscription = _layoutSubscriptions.Find(s => s.Id == subscriptionId);
			if (layoutSubscription == null)
			{
				Log.Debug("ForexOptionsBoardFeed - received schema subscription data with unknown subscription ID");
				return true;
			}

			if (!message.Body.CanReadBytes(8))
				throw new ProtocolViolationException(InvalidOptionBoardMidPriceMessage);

			var midPrice = message.Body.ReadDouble();

			RaiseSpotMidPriceUpdate(layoutSubscription, midPrice);
			return true;
		}

		/// <summary>
		/// Expected layout: the data subscription ID, then an 8-byte mid-price, a skipped data-type
		/// byte and a ushort field count (11 bytes). Then come 2 bytes of metadata per field, a
		/// ushort contract count and the packed contract rows.
		/// </summary>
		private bool TreatPriceUpdateFull(MitsMessage message)
		{
			if (!message.Body.CanReadInt())
				throw new ProtocolViolationException(InvalidOptionBoardPriceMessage);

			var subscriptionId = message.Body.ReadInt();

			var dataSubscription = _dataSubscriptions.Find(s => s.Id == subscriptionId);
			if (dataSubscription == null)
			{
				Log.Debug("ForexOptionsBoardFeed - received subscription data with unknown subscription ID");
				return true;
			}

			if (!message.Body.CanReadBytes(11))
				throw new ProtocolViolationException(InvalidOptionBoardPriceMessage);

			double midPrice = message.Body.ReadDouble(); // mid-price
			message.Body.SkipByte(); // (data type)

			int fieldsCount = message.Body.ReadUShort();

			if (!message.Body.CanReadBytes(2*fieldsCount))
				throw new ProtocolViolationException(InvalidOptionBoardPriceMessage);

			var fieldInfos = new FieldInfo[fieldsCount];

			// Fields metadata.
			for (int i = 0; i < fieldsCount; i++)
			{
				fieldInfos[i].Field = (BoardField)message.Body.ReadByte();

				var packingInfo = message.Body.ReadByte();
				// The low nibble of the packing byte is the pack type, and the high nibble goes
				// through PackHelper.SignExtend4 to become the scale factor. For example, 0xF2
				// gives pack type 2 and passes 15 to SignExtend4.
				fieldInfos[i].PackType = (PackSizeType)(packingInfo & 0x0F);
				var signField = (packingInfo & 0xF0) >> 4;
				var signExtended = PackHelper.SignExtend4(signField);
				fieldInfos[i].ScaleFactor = signExtended;
			}

			if (!message.Body.CanReadBytes(2))
				throw new ProtocolViolationException(InvalidOptionBoardPriceMessage);

			// Data.
			var contractsCount = message.Body.ReadUShort();

			// Each row holds a 4-byte contract ID plus each field's packed size. For example,
			// field sizes 2 and 4 give 10 bytes per row, so 3 contracts need 30 bytes.
			var bytesPerContract = 4;
			foreach (var fi in fieldInfos)
			{
				bytesPerContract += PackHelper.GetDataSize(fi.PackType);
			}

			if (!message.Body.CanReadBytes(contractsCount*bytesPerContract))
				throw new ProtocolViolationException(InvalidOptionBoardPriceMessage);

			List<BoardContractData> data = new List<BoardContractData>(contractsCount);

			for (int i = 0; i < contractsCount; i++)
			{
				int contractId = message.Body.ReadInt(); // contract ID
				List<BoardFieldData> contractData = new List<BoardFieldData>(fieldsCount);

				for (int j = 0; j < fieldInfos.Length; j++)
				{
					// Values are read in metadata order, so the index in each contract's list
					// lines up with the index in the fields list.
					double packedValue = PackHelper.ReadPackedField(message.Body, fieldInfos[j].PackType,
																	fieldInfos[j].ScaleFactor);
					contractData.Add(new BoardFieldData(fieldInfos[j].Field, packedValue));
				}

				data.Add(new BoardContractData(contractId, contractData));
			}

			// After the first full update, a later failure message no longer removes the
			// subscription.
			++dataSubscription.ReceiveCount;

			List<BoardField> fields = new List<BoardField>(fieldsCount);
			for (int i = 0; i < fieldsCount; i++)
			{
				fields.Add(fieldInfos[i].Field);
			}

			RaiseFeedUpdate(dataSubscription, midPrice, fields, data);
			return true;
		}

		private bool TreatPriceUpdateFailure(MitsMessage message)
		{
			// The ID and error code, 4 bytes each, are both read before the lookup.
			if (!message.Body.CanReadBytes(8))
				throw new ProtocolViolationException("Invalid OptionBoard message.");

			var subscriptionId = message.Body.ReadInt();
			var errorCode = message.Body.ReadInt();

			var subscription = _dataSubscriptions.Find(s => s.Id == subscriptionId);
			if (subscription == null)
			{
				Log.Debug("ForexOptionsBoardFeed - received price subscription error with unknown subscription ID");
				return true;
			}

			// Only a failure before any data has arrived removes the subscription. The event is
			// still raised from the local reference to the removed entry.
			if (subscription.ReceiveCount <= 0)
			{
				// First subscribe message failed.
				_dataSubscriptions.RemoveAll(s => s.Id == subscriptionId);
			}

			RaisePriceUpdateFailure(subscription, errorCode);
			return true;
		}

		#endregion


		#region Event triggers

		private void RaiseConnectionStateChanged()
		{
			// Reading the handler into a local keeps the null check and the call on the same
			// delegate, even if handlers change in between.
			var h = ConnectionStateChanged;
			if (h != null)
			{
				// The event carries both the standard-login flag and the general logged-in flag of
				// the connection.
				RaiseConnectionEvent(h, new ConnectionStateChangedEventArgs(Connection.IsLoggedInStandard, Connection.IsLoggedIn),
									 "ForexOptionsBoardFeed.ConnectionStateChanged");
			}
		}

		private void RaiseSchemaUpdate(int subscriptionId, BoardLayoutInfo bli)
		{
			var h = LayoutUpdate;
			if (h != null)
			{
				RaiseConnectionEvent(h, new BoardLayoutUpdateEventArgs(subscriptionId, bli),
									 "ForexOptionsBoardFeed.LayoutUpdate");
			}
		}

		private void RaiseShemaUpdateError(int subscriptionId, BoardSubscriptionError errorCode)
		{
			var h = LayoutUpdateError;
			if (h != null)
			{
				RaiseConnectionEvent(h, new BoardLayoutUpdateErrorEventArgs(subscriptionId, errorCode),
									 "ForexOptionsBoardFeed.LayoutUpdateError");
			}
		}

		private void RaiseSpotMidPriceUpdate(LayoutSubscription ls, double midPrice)
		{
			var h = SpotMidPriceUpdate;
			if (h != null)
			{
				RaiseConnectionEvent(h, new SpotMidPriceUpdateEventArgs(ls.Id, ls.Symbol, ls.StrategyType, midPrice),
									 "ForexOptionsBoardFeed.SpotMidPriceUpdate");
			}
		}

		private void RaisePriceUpdateFailure(DataSubscription subscription, int error)
		{
			var h = BoardDataUpdateError;
			if (h != null)
			{
				var parameters = subscription.Parameters;
				// The raw int error code is cast to BoardSubscriptionError without a range check.
				RaiseConnectionEvent(h, new BoardDataErrorEventArgs(subscription.Id, parameters.Symbol,
																	  parameters.StrategyType,
																	  parameters.AccountId,
																	  parameters.Amount,
																	  (BoardSubscriptionError)error),
									 "ForexOptionsBoardFeed.BoardDataUpdateError");
			}
		}

		private void RaiseFeedUpdate(DataSubscription subscription, double midPrice, IList<BoardField> fields, IList<BoardContractData> data)
		{
			var h = BoardDataUpdate;
			if (h != null)
			{
				var subscriptionParams = subscription.Parameters;
				RaiseConnectionEvent(h, new BoardDataUpdateEventArgs(subscription.Id, 
																		subscriptionParams.Symbol, 
																		subscriptionParams.StrategyType, 
																		subscriptionParams.AccountId,
																		subscriptionParams.Amount,
																		midPrice,
																		fields,
																		data), 
																		"ForexOptionsBoardFeed.BoardDataUpdate");
			}
		}

		#endregion

		#region Support classes

		/// <summary>
		/// Server codes are VanillaCall 1, VanillaPut 2, OneTouch 3 and NoTouch 4; any other type
		/// throws.
		/// </summary>
		private static int MapStrategyTypeToServerSideValues(ForexOptionStrategyTypes strategyType)
		{
			int n;
			switch (strategyType)
			{
			case ForexOptionStrategyTypes.VanillaPut:
				n = 2;
				break;
			case ForexOptionStrategyTypes.VanillaCall:
				n = 1;
				break;
			case ForexOptionStrategyTypes.OneTouch:
				n = 3;
				break;
			case ForexOptionStrategyTypes.NoTouch:
				n = 4;
				break;
			default:
				throw new ArgumentException("Invalid/unsupported strategy type.", "strategyType");
			}

			return n;
		}

		/// <summary>
		/// Tracks one layout subscription. ReceiveCount is the number of schemas parsed
		/// successfully, and zero means none has arrived yet.
		/// </summary>
		private class LayoutSubscription
		{
			public LayoutSubscription(int subscriptionId)
			{
				Id = subscriptionId;
			}

			public int Id
			{
				get;
				private set;
			}

			public string Symbol
			{
				get; 
				set;
			}

			public ForexOptionStrategyTypes StrategyType
			{
				get; 
				set;
			}

			public string AccountId
			{
				get;
				set;
			}

			public int ReceiveCount
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Tracks one data subscription. Parameters is the stored object that Resubscribe
		/// serializes and ChangeSubscriptionWindow updates.
		/// </summary>
		private class DataSubscription
		{
			public DataSubscription(int subscriptionId)
			{
				Id = subscriptionId;
			}

			public int Id
			{
				get;
				private set;
			}

			public BoardSubscriptionParameters Parameters
			{
				get;
				set;
			}

			public int ReceiveCount
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Decoding info for one field of a price message. As a struct array element, it is
		/// assigned in place through fieldInfos[i].
		/// </summary>
		private struct FieldInfo
		{
			public BoardField Field;
			public PackSizeType PackType;
			public int ScaleFactor;
		}

		#endregion
	}
}
