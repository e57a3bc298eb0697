/*
 * Sends one account balance request at a time and hands its single reply to the caller's callback.
 * RequestBalance stores the callback, encodes the client id and entity id, and sends
 * msgAccountData2. TreatMessage accepts only that message type, TreatAccountData2 parses the reply
 * into a name-to-double dictionary, and RaiseBalanceUpdated posts it to the stored callback and
 * then clears it. The _callback field is the shared state: while it is non-null a request counts
 * as pending, and it is cleared on delivery, on send failure, on a protocol violation and on
 * dispose.
 */
using System;

namespace Dalneza.Mits2.Communication
{
	public class BalanceService : ConnectionSubObjectBase, IBalanceService
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="BalanceService"/> class.
		/// </summary>
		public BalanceService(IConnectionBase connection)
			: base(connection)
		{ }

		#endregion

		#region Dispose

		/// <summary>
		/// Releases the pending callback.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The pending callback is dropped only on explicit disposal, not when called from the
			// finalizer.
			if(disposing)
			{
				_callback = null;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Requests

		public bool RequestBalance(int clientId, string calculationEntityId, EventHandler<BalanceRequestEventArgs> callback)
		{
			CheckState();
			// A second request while one is pending returns false instead of being queued; this
			// check runs before argument validation, so a null callback is not reported while
			// another request is pending.
			if(_callback != null)
			{
				LogWarn("BalanceService.RefreshBalance() - allready in use.");
				return false;
			}
			if(callback == null)
			{
				throw new ArgumentNullException("callback");
			}
			if(clientId == 0)
			{
				throw new ArgumentException("clientId cannot be 0", "clientId");
			}
			// The callback is stored before sending so it is already in place when the reply is
			// treated.
			_callback = callback;

			Log.DebugFormat("BalanceInformation.RefreshBalance() clientId={0}, accountId={1}", clientId, calculationEntityId);

			// A null id is sent as an empty string, which also keeps the length computation below
			// from failing.
			if(calculationEntityId == null)
				calculationEntityId = string.Empty;
			// Capacity is 4 bytes for the int plus 2 bytes per UTF-16 character plus 4 more bytes;
			// for example, "AB" gives 4 + 4 + 2 + 2 = 12.
			Dalneza.Mits2.Communication.MsgStream buffer = new Dalneza.Mits2.Communication.MsgStream(4 + calculationEntityId.Length * 2 + 2 + 2);
			buffer.WriteInt(clientId);
			buffer.WriteUnicodeString(calculationEntityId);
			// A failed send clears the callback so the service can accept the next request.
			if(!Send(MessageTypes.msgAccountData2, (byte[])buffer))
			{
				_callback = null;
				return false;
			}

			return true;
		}

		#endregion

		#region ConnectionSubObjectBase overrides

		/// <summary>
		/// SubObjects that receives callbacks from non-UI threads return false.
		/// All others return true.
		/// </summary>
		public override bool RequireThreadSyncForTreatMessage
		{
			// With false, the message is treated directly on the thread that forwards it, without
			// marshalling to a synchronizing object.
			get { return false; }
		}

		/// <summary>
		/// Layout: int client id, Unicode string id, one error-code byte, and on NoError at least
		/// 15 doubles followed by optional groups of 4, 2 and 6 doubles; a short mandatory part
		/// throws ProtocolViolationException.
		/// </summary>
		private bool TreatAccountData2(MitsMessage message)
		{
			if(!message.Body.CanReadBytes(4))
				throw new System.Net.ProtocolViolationException(string.Format("Invalid {0} message.", message.Type));
			int clientId = message.Body.ReadInt();
			if(!message.Body.CanReadString())
				throw new System.Net.ProtocolViolationException(string.Format("Invalid {0} message.", message.Type));
			string calculationEntityId = message.Body.ReadUnicodeString();
			if(!message.Body.CanReadBytes(1))
				throw new System.Net.ProtocolViolationException(string.Format("Invalid {0} message.", message.Type));
			BalanceRequestErrorCode reqCode = (BalanceRequestErrorCode)message.Body.ReadByte();

			// An error code is delivered with no balance data, and no doubles are read.
			if(reqCode != BalanceRequestErrorCode.NoError)
			{
				RaiseBalanceUpdated(new BalanceRequestEventArgs(calculationEntityId, reqCode));
				return false;
			}

			if(!message.Body.CanReadDoubleArray(15))
				throw new System.Net.ProtocolViolationException(string.Format("Invalid {0} message.", message.Type));

			System.Collections.Generic.Dictionary<string, double> responseData = new System.Collections.Generic.Dictionary<string, double>();

			responseData["CollateralMarketValue"] = message.Body.ReadDouble();
			responseData["MarginProductsPL"] = message.Body.ReadDouble();
			responseData["CostToClosePositions"] = message.Body.ReadDouble();
			responseData["CashBalance"] = message.Body.ReadDouble();
			responseData["TransactionsNotBooked"] = message.Body.ReadDouble();
			responseData["Securities"] = message.Body.ReadDouble();
			responseData["MaintenanceCollateralDeduction"] = message.Body.ReadDouble();
			responseData["MaintenanceMarginRequired"] = message.Body.ReadDouble();
			responseData["NetExposure"] = message.Body.ReadDouble();
			responseData["MaintenanceRealLinePct"] = message.Body.ReadDouble();
			responseData["MarginTradingAllowed"] = message.Body.ReadDouble();
			responseData["MaintenanceNetFreeBalance"] = message.Body.ReadDouble();
			responseData["MaintenanceNetEquityForMargin"] = message.Body.ReadDouble();
			// Reading this value advances past it so the following field is read from the right
			// position.
			double undi = message.Body.ReadDouble(); // not used
			responseData["MaintenanceIntradayMarginDiscount"] = message.Body.ReadDouble();

			// safe check for optional values
			if(message.Body.CanReadDoubleArray(4))
			{
				// Each optional group is read only if it is fully present; a missing group and all
				// later ones become NaN, so every successful reply has the same 25 keys (14
				// mandatory ones plus 11 optional ones).
				responseData["MarginProductsPLOpen"] = message.Body.ReadDouble();
				responseData["MarginProductsPLClosed"] = message.Body.ReadDouble();
				responseData["MarketValueOptionPositions"] = message.Body.ReadDouble();
				// This value replaces the CollateralMarketValue read from the mandatory part.
				responseData["CollateralMarketValue"] = message.Body.ReadDouble();
				if(message.Body.CanReadDoubleArray(2))
				{
					responseData["VariationMargin"] = message.Body.ReadDouble();
					responseData["VariationThreshold"] = message.Body.ReadDouble();
					if(message.Body.CanReadDoubleArray(6))
					{
						responseData["InitialCollateralDeduction"] = message.Body.ReadDouble();
						responseData["InitialIntradayMarginDiscount"] = message.Body.ReadDouble();
						responseData["InitialMarginRequired"] = message.Body.ReadDouble();
						responseData["InitialNetEquityForMargin"] = message.Body.ReadDouble();
						responseData["InitialNetFreeBalance"] = message.Body.ReadDouble();
						responseData["InitialRealLinePct"] = message.Body.ReadDouble();

					}
					else
					{
						responseData["InitialCollateralDeduction"] = Double.NaN;
						responseData["InitialIntradayMarginDiscount"] = Double.NaN;
						responseData["InitialMarginRequired"] = Double.NaN;
						responseData["InitialNetEquityForMargin"] = Double.NaN;
						responseData["InitialNetFreeBalance"] = Double.NaN;
						responseData["InitialRealLinePct"] = Double.NaN;

					}
				}
				else
				{
					responseData["VariationMargin"] = Double.NaN;
					responseData["VariationThreshold"] = Double.NaN;
					responseData["InitialCollateralDeduction"] = Double.NaN;
					responseData["InitialIntradayMarginDiscount"] = Double.NaN;
					responseData["InitialMarginRequired"] = Double.NaN;
					responseData["InitialNetEquityForMargin"] = Double.NaN;
					responseData["InitialNetFreeBalance"] = Double.NaN;
					responseData["InitialRealLinePct"] = Double.NaN;

				}

			}
			else
			{
				responseData["MarginProductsPLOpen"] = Double.NaN;
				responseData["MarginProductsPLClosed"] = Double.NaN;
				responseData["MarketValueOptionPositions"] = Double.NaN;
				responseData["VariationMargin"] = Double.NaN;
				responseData["VariationThreshold"] = Double.NaN;
				responseData["InitialCollateralDeduction"] = Double.NaN;
				responseData["InitialIntradayMarginDiscount"] = Double.NaN;
				responseData["InitialMarginRequired"] = Double.NaN;
				responseData["InitialNetEquityForMargin"] = Double.NaN;
				responseData["InitialNetFreeBalance"] = Double.NaN;
				responseData["InitialRealLinePct"] = Double.NaN;

			}

			RaiseBalanceUpdated(new BalanceRequestEventArgs(calculationEntityId, responseData));

			return true;
		}

		private bool IsMessageTypeSupported(MessageTypes type)
		{
			if(type == MessageTypes.msgAccountData2)
				return true;
			return false;
		}

		public override bool TreatMessage(MitsMessage message)
		{
			// Other message types are declined without logging so they can be handled elsewhere.
			if(!IsMessageTypeSupported(message.Type))
				return false;
			Log.DebugFormat("BalanceInformation msg: Type={0} Length={1}", message.Type, message.Length);
			bool bRes = false;
			try
			{
				if(message.Type == MessageTypes.msgAccountData2)
				{
					bRes = TreatAccountData2(message);
				}
			}
			catch(System.Net.ProtocolViolationException ex)
			{
				// A malformed reply clears the pending callback without invoking it, so the caller
				// gets no notification but may send a new request.
				LogError("BalanceInformation.TreatMessage() - error processing incoming message.", ex);
				_callback = null;
			}
			catch(System.Exception ex)
			{
				// Critical exceptions are rethrown; other exceptions are only logged and leave
				// _callback as it is.
				if(ExceptionHelper.IsCriticalException(ex))
					throw;
				LogError("BalanceInformation.TreatMessage() - error handling incoming message.", ex);
			}

			return bRes;
		}
		#endregion

		#region Event handlers

		private void RaiseBalanceUpdated(BalanceRequestEventArgs args)
		{
			// The current callback is passed in before it is cleared on the next line, which frees
			// the service for the next request.
			RaiseConnectionEvent(EventSynchronization.Post, _callback, args, "BalanceService.BalanceUpdated");
			_callback = null;
		}

		#endregion

		#region Private Members

		private EventHandler<BalanceRequestEventArgs> _callback;

		private void LogWarn(string message)
		{
			Log.Warn(message);
		}

		private void LogError(string message, Exception ex)
		{
			Log.Error(message, ex);
		}

		#endregion
	}
}
