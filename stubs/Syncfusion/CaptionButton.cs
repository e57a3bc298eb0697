// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the buttons on the
// caption bar of a docked window.

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>Kind of caption button; the standard kinds act on the window, Custom only raises Click.</summary>
	public enum CaptionButtonType
	{
		Close,
		Pin,
		Menu,
		Maximize,
		Restore,
		Custom
	}

	/// <summary>A button drawn on a docked window's caption bar.</summary>
	public class CaptionButton
	{
		public CaptionButton()
		{
		}

		public CaptionButton(CaptionButtonType type, string name)
		{
			Type = type;
			Name = name;
		}

		public CaptionButtonType Type { get; set; }
		public string Name { get; set; }
		public string ToolTip { get; set; }

		/// <summary>Colour of the image that is drawn transparent.</summary>
		public Color TransparentImageColor { get; set; }

		/// <summary>Index of the image in the DockingManager's ImageList.</summary>
		public int ImageIndex { get; set; } = -1;

		/// <summary>Raised when the button is pressed; setting Cancel stops a standard button's own action.</summary>
		public event CancelEventHandler Click;

		internal bool PerformClick()
		{
			var e = new CancelEventArgs();
			if (Click != null)
			{
				Click(this, e);
			}
			return !e.Cancel;
		}
	}

	/// <summary>Caption buttons, also found by name (null when there is none of that name).</summary>
	public class CaptionButtonsCollection : Collection<CaptionButton>
	{
		/// <summary>Called when buttons are added or removed, so the caption is redrawn.</summary>
		internal System.Action Changed;

		protected override void InsertItem(int index, CaptionButton item)
		{
			base.InsertItem(index, item);
			Changed?.Invoke();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Changed?.Invoke();
		}

		public CaptionButton this[string name]
		{
			get { return this.FirstOrDefault(b => b.Name == name); }
		}
	}
}
