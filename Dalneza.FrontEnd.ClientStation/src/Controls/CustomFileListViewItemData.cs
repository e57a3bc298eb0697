namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// What a CustomFileListViewItem shows: its text, name, tooltip, image key and tag.
	/// </summary>
	public class CustomFileListViewItemData
	{
		public string Text { get; set; }
		public string Name { get; set; }
		public string ToolTipText { get; set; }
		public string ImageKey { get; set; }
		public object Tag { get; set; }
	}
}
