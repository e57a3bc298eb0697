using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	/// <summary>
	/// One headline row of the news grid, made by the module from a feed headline. DisplayOrder is
	/// the row key: it gives every row added to the grid its own number, in arrival order.
	/// </summary>
	public class News2HeadlineModelItem
	{
		public string Id { get; set; }
		public int DisplayOrder { get; set; }
		public DateTime DateTime { get; set; }
		public string HeadlineText { get; set; }
		public bool IsHot { get; set; }
		public string Provider { get; set; }
		/// <summary>
		/// The headline's instruments as the feed gives them (News2Utils.AssetStringToInstrumentData reads it).
		/// </summary>
		public string Assets { get; set; }
	}
}
