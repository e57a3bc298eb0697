using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients {

	/// <summary>
	/// Class representing a data structure (out of box implementing <see cref="IList{OrderInfo}"/>) containing instances of <see cref="OrderInfo"/>.
	/// Class has additional indexing (by order id) which allows for fast retrival of targeted instance of <see cref="OrderInfo"/>.
	/// </summary>
	/// <remarks>
	/// As this list implements <see cref="IList{OrderInfo}"/> it can be handled as ordinary <see cref="IList{T}"/> structure (like <see cref="List{T}"/> or <see cref="OrderInfo[]"/>).
	/// In this case indexers operates (preferentialy) on ordinal positions on inside <see cref="List{T}"/> structure.
	/// </remarks>
	public sealed class OrderInfoList : IndexedListBase<int, OrderInfo> {

		/// <summary>
		/// Constructs a new instance of <see cref="OrderInfoList"/> class.
		/// </summary>
		public OrderInfoList() {
		}

		/// <summary>
		/// Constructs a new instance of <see cref="OrderInfoList"/> class and initializes its content with passed <paramref name="source"/>.
		/// </summary>
		/// <param name="source"><see cref="IEnumerable{OrderInfo}"/> that will be used to initialize <see cref="OrderInfoList"/> content.</param>
		/// <param name="readOnly">Indicates whether newly constructed instance should be set as read-only.</param>
		public OrderInfoList(IEnumerable<OrderInfo> source, bool readOnly = false) : base(source) {
			// Read-only is applied only after the base constructor has loaded the source, since
			// the items have to be added before the list is locked.
			if (readOnly)
				MakeReadOnly();
		}

		/// <summary>
		/// Returns <see cref="OrderInfoList"/> as a read-only.
		/// </summary>
		/// <returns>A new instance of read-only <see cref="OrderInfoList"/> created from this data structure.</returns>
		/// <remarks>If caller already handles a read-only <see cref="OrderInfoList"/> this method just returns it without any additional operations.</remarks>
		public OrderInfoList AsReadOnly() {
			// A list that is already read-only is handed back as the same instance, not a copy, so
			// repeated calls are cheap and callers share one object.
			if (IsReadOnly)
				return this;

			// The copy is a separate OrderInfoList, so making it read-only leaves this list
			// writable for its owner.
			var list = new OrderInfoList(this);
			list.MakeReadOnly();
			return list;
		}

		/// <summary>
		/// This key drives the fast lookup, so each record is found by its OrderId.
		/// </summary>
		protected override Int32 GetKey(OrderInfo orderInfo) {
			return orderInfo.OrderId;
		}
	}


	/// <summary>
	/// Class representing a data structure (out of box implementing <see cref="IList{MultiLegOrderInfo}"/>) containing instances of <see cref="MultiLegOrderInfo"/>.
	/// Class has additional indexing (by link id) which allows for fast retrival of targeted instance of <see cref="MultiLegOrderInfo"/>.
	/// </summary>
	/// <remarks>
	/// As this list implements <see cref="IList{MultiLegOrderInfo}"/> it can be handled as ordinary <see cref="IList{T}"/> structure (like <see cref="List{T}"/> or <see cref="MultiLegOrderInfo[]"/>).
	/// In this case indexers operates (preferentialy) on ordinal positions on inside <see cref="List{T}"/> structure.
	/// </remarks>
	public sealed class MultiLegOrderInfoList : IndexedListBase<int, MultiLegOrderInfo> {

		/// <summary>
		/// Constructs a new instance of <see cref="MultiLegOrderInfoList"/> class.
		/// </summary>
		public MultiLegOrderInfoList() {
		}

		/// <summary>
		/// Constructs a new instance of <see cref="MultiLegOrderInfoList"/> class and initializes its content with passed <paramref name="source"/>.
		/// </summary>
		/// <param name="source"><see cref="IEnumerable{MultiLegOrderInfo}"/> that will be used to initialize <see cref="MultiLegOrderInfoList"/> content.</param>
		/// <param name="readOnly">Indicates whether newly constructed instance should be set as read-only.</param>
		private MultiLegOrderInfoList(IEnumerable<MultiLegOrderInfo> source, bool readOnly = false) : base(source) {
			if (readOnly)
				MakeReadOnly();
		}

		/// <summary>
		/// Returns <see cref="MultiLegOrderInfoList"/> as a read-only.
		/// </summary>
		/// <returns>A new instance of read-only <see cref="MultiLegOrderInfoList"/> created from this data structure.</returns>
		/// <remarks>If caller already handles a read-only <see cref="MultiLegOrderInfoList"/> this method just returns it without any additional operations.</remarks>
		public MultiLegOrderInfoList AsReadOnly() {
			// A list that is already read-only is handed back as the same instance rather than
			// copied, so every caller holding it shares one object.
			if (IsReadOnly)
				return this;

			// The private constructor is called without readOnly, so the base fills the new list
			// first and the flag is set only afterwards on the next line.
			var list = new MultiLegOrderInfoList(this);
			list.MakeReadOnly();
			return list;
		}

		protected override Int32 GetKey(MultiLegOrderInfo orderInfo) {
			// Multi-leg records are keyed by LinkId, not OrderId, so lookups by key on this list
			// take a link number and the key-based indexer means something different from the one
			// on OrderInfoList.
			return orderInfo.LinkId;
		}
	}
}
