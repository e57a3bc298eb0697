/*
 * Joins two TradableBitmask sets, one for instrument ids and one for option-root ids, and answers
 * tradability queries from them. Incoming messages go to a set according to the message type and,
 * for option messages, a leading subtype byte. Requests send each set's current hash, or the
 * length 16 and 16 zero bytes when a set holds no hash yet.
 */
namespace Dalneza.Mits2.Communication.InstrumentBitmask
{
	class TradableInstruments : ITradableInstrumentsConfig, ITradableInstruments
	{
		readonly TradableBitmask _uicBitmask = new TradableBitmask();
		readonly TradableBitmask _optionRootBitmask = new TradableBitmask();

		/// <summary>
		/// Constructs TradableInstruments instance.
		/// </summary>
		public TradableInstruments()
		{
		}

		/// <summary>
		/// Returns true if both bitmasks are ready. Instruments are then tradable.
		/// </summary>
		public bool IsReady
		{
			// Each set is checked under its own lock, one after the other, so the pair is not read
			// as a single step.
			get { return _uicBitmask.IsReady && _optionRootBitmask.IsReady; }
		}

		/// <summary>
		/// Returns tradable of OptionRoot
		/// </summary>
		/// <param name="optionRootId">OptionRootId</param>
		/// <returns>True if tradable.</returns>
		public bool IsOptionRootTradable(int optionRootId)
		{
			return _optionRootBitmask.IsTradable(optionRootId);
		}

		/// <summary>
		/// Discard assets received. Storages became un-available
		/// </summary>
		public void Invalidate()
		{
			_uicBitmask.Invalidate();
			_optionRootBitmask.Invalidate();
		}

		/// <summary>
		/// This method asks the server for current or up-to-date tradable information.
		/// </summary>
		/// <param name="conn"></param>
		/// <returns></returns>
		public bool RequestTradable(ConnectionBase conn)
		{
			// && stops early: option roots are requested only if the instrument request was sent.
			var ret = RequestUic(conn) && RequestOptionRoots(conn);
			return ret;
		}

		/// <summary>
		/// Stores Bitmask.
		/// </summary>
		/// <param name="msg">A bitmask.</param>
		/// <returns>True if it status was previously not ready, ie. some new bitmask data has been send.</returns>
		public bool ReceiveTradableMsg(MitsMessage msg)
		{
			var readyChanged = false;
			// Option messages are taken only with the tradable-roots subtype; ReadByte consumes
			// that byte, so BitmaskMessage parses from the byte after it. Any other message is
			// ignored.
			if (msg.Type == MessageTypes.msgTradableInstruments)
			{
				readyChanged = _uicBitmask.ReceiveTradableMsg(msg);
			}
			else if (msg.Type == MessageTypes.msgContractOptionInstruments
				&& msg.Data.ReadByte() == (int)Enums.ContractOptionMessageSubTypes.ContractOptionTradableRoots)
			{
				readyChanged = _optionRootBitmask.ReceiveTradableMsg(msg);
			}

			// True only when this message made its own set ready and the other set is ready too.
			// Example: instruments finishing first gives false; roots finishing later then gives
			// true.
			return readyChanged && IsReady;
		}

		/// <summary>
		/// Check if an instrument is tradable.
		/// </summary>
		/// <param name="uic">Instrument ID</param>
		/// <returns>True if tradable.</returns>
		public bool IsUicTradable(int uic)
		{
			return _uicBitmask.IsTradable(uic);
		}

		private bool RequestUic(ConnectionBase conn)
		{
			var stream = new MsgStream();
			// The request body is the hash length followed by the hash bytes.
			if (_uicBitmask.Hash.Length != 0)
			{
				stream.WriteInt(_uicBitmask.Hash.Length);
				stream.WriteByteArray(_uicBitmask.Hash);
			}
			else
			{
				stream.WriteInt(16);
				stream.WriteByteArray(new byte[16]);
			}

			return conn.Send(0, MessageTypes.msgTradableInstruments, (byte[])stream);
		}

		private bool RequestOptionRoots(ConnectionBase conn)
		{
			var stream = new MsgStream();
			// The subtype byte comes first, matching the byte ReceiveTradableMsg reads before
			// parsing.
			stream.WriteByte((byte)Enums.ContractOptionMessageSubTypes.ContractOptionTradableRoots);
			if (_optionRootBitmask.Hash.Length != 0)
			{
				stream.WriteInt(_optionRootBitmask.Hash.Length);
				stream.WriteByteArray(_optionRootBitmask.Hash);
			}
			else
			{
				stream.WriteInt(16);
				stream.WriteByteArray(new byte[16]);
			}

			return conn.Send(0, MessageTypes.msgContractOptionInstruments, (byte[])stream);
		}
	}

}
