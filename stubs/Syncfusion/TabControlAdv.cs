// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: a tab control whose
// pages (TabPageAdv) are its child controls, with self-drawn headers, close buttons, hidden headers,
// scrolling and moving of headers.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>The pages of a TabControlAdv in header order, hidden headers included.</summary>
	public class TabPageAdvCollection : IEnumerable<TabPageAdv>
	{
		private readonly TabControlAdv _owner;
		private readonly List<TabPageAdv> _pages;

		internal TabPageAdvCollection(TabControlAdv owner, List<TabPageAdv> pages)
		{
			_owner = owner;
			_pages = pages;
		}

		public int Count
		{
			get { return _pages.Count; }
		}

		public TabPageAdv this[int index]
		{
			get { return _pages[index]; }
		}

		public void Add(TabPageAdv page)
		{
			_owner.Controls.Add(page);
		}

		public void Remove(TabPageAdv page)
		{
			_owner.Controls.Remove(page);
		}

		public void Clear()
		{
			foreach (var page in _pages.ToArray())
			{
				_owner.Controls.Remove(page);
			}
		}

		public int IndexOf(TabPageAdv page)
		{
			return _pages.IndexOf(page);
		}

		public IEnumerator<TabPageAdv> GetEnumerator()
		{
			return ((IEnumerable<TabPageAdv>)_pages.ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Tab control: every TabPageAdv added to Controls becomes a page; only the selected page is shown,
	/// below a strip of headers drawn by the TabStyle renderer.
	/// </summary>
	public class TabControlAdv : Control, ISupportInitialize
	{
		private const int ScrollButtonWidth = 14;

		private readonly List<TabPageAdv> _pages = new List<TabPageAdv>();
		private TabPageAdv _selected;
		private TabPageAdv _hot;
		private TabPageAdv _dragged;
		private int _first;
		private bool _showTabCloseButton;
		private bool _showCloseButtonForActiveTabOnly;
		private ImageList _imageList;
		private Font _activeTabFont;
		private Color _tabPanelBackColor = SystemColors.Control;
		private BorderStyle _borderStyle = BorderStyle.Fixed3D;
		private Type _tabStyle = typeof(TabRendererDockingWhidbey);
		private TabRendererBase _renderer = new TabRendererDockingWhidbey();

		public TabControlAdv()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			TabPages = new TabPageAdvCollection(this, _pages);
			Padding = new Point(6, 3);
			FocusOnTabClick = true;
			TextAlignment = StringAlignment.Center;
		}

		public event EventHandler SelectedIndexChanged;

		public TabPageAdvCollection TabPages { get; private set; }

		public int TabCount
		{
			get { return _pages.Count; }
		}

		public TabPageAdv SelectedTab
		{
			get { return _selected; }
			set { Select(value); }
		}

		public int SelectedIndex
		{
			get { return _pages.IndexOf(_selected); }
			set { Select(value >= 0 && value < _pages.Count ? _pages[value] : null); }
		}

		/// <summary>Space around a header's image and text (X across, Y above and below).</summary>
		public new Point Padding { get; set; }

		public bool FocusOnTabClick { get; set; }
		public bool HotTrack { get; set; }
		public bool UserMoveTabs { get; set; }
		/// <summary>
		/// RotateTextWhenVertical, ThemesEnabled and VSLikeScrollButton are only stored and never
		/// read in this stub, unlike Syncfusion's TabControlAdv, where they change how the headers
		/// and scroll buttons are drawn.
		/// </summary>
		public bool RotateTextWhenVertical { get; set; }
		public bool ThemesEnabled { get; set; }
		public bool VSLikeScrollButton { get; set; }
		public StringAlignment TextAlignment { get; set; }
		public Color FixedSingleBorderColor { get; set; }

		public BorderStyle BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; PerformLayout(); Invalidate(); }
		}

		public bool ShowTabCloseButton
		{
			get { return _showTabCloseButton; }
			set { _showTabCloseButton = value; Invalidate(); }
		}

		public bool ShowCloseButtonForActiveTabOnly
		{
			get { return _showCloseButtonForActiveTabOnly; }
			set { _showCloseButtonForActiveTabOnly = value; Invalidate(); }
		}

		public ImageList ImageList
		{
			get { return _imageList; }
			set { _imageList = value; PerformLayout(); Invalidate(); }
		}

		public Font ActiveTabFont
		{
			get { return _activeTabFont ?? Font; }
			set { _activeTabFont = value; PerformLayout(); Invalidate(); }
		}

		public Color TabPanelBackColor
		{
			get { return _tabPanelBackColor; }
			set { _tabPanelBackColor = value; Invalidate(); }
		}

		/// <summary>Type of the TabRendererBase that draws the headers.</summary>
		public Type TabStyle
		{
			get { return _tabStyle; }
			set { _renderer = (TabRendererBase)Activator.CreateInstance(value); _tabStyle = value; Invalidate(); }
		}

		public override Rectangle DisplayRectangle
		{
			get
			{
				int b = BorderWidth;
				int top = HeaderHeight + b;
				return new Rectangle(b, top, Math.Max(0, Width - 2 * b), Math.Max(0, Height - top - b));
			}
		}

		private int BorderWidth
		{
			get { return _borderStyle == BorderStyle.None ? 0 : _borderStyle == BorderStyle.FixedSingle ? 1 : 2; }
		}

		private int HeaderHeight
		{
			get { return Math.Max(Math.Max(Font.Height, ActiveTabFont.Height), _imageList != null ? _imageList.ImageSize.Height : 0) + 2 * Padding.Y + 4; }
		}

		public void BeginInit()
		{
			SuspendLayout();
		}

		public void EndInit()
		{
			ResumeLayout(true);
		}

		/// <summary>The page whose header is at the point (client coordinates), or null.</summary>
		public TabPageAdv GetTabPageAdvByPoint(Point point)
		{
			return LayoutHeaders().Where(h => h.Value.Contains(point)).Select(h => h.Key).FirstOrDefault();
		}

		/// <summary>Scrolls the header strip so that the selected page's header is shown.</summary>
		public void BringSelectedTabToView()
		{
			int index = VisiblePages().IndexOf(_selected);
			if (index < 0 || Width <= 0)
			{
				return;
			}
			if (index < _first)
			{
				_first = index;
			}
			while (_first < index && !LayoutHeaders().Any(h => h.Key == _selected && h.Value.Right <= HeaderLimit))
			{
				_first++;
			}
			Invalidate();
		}

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged != null)
			{
				SelectedIndexChanged(this, e);
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			var page = e.Control as TabPageAdv;
			if (page != null)
			{
				if (!_pages.Contains(page))
				{
					_pages.Add(page);
				}
				page.Dock = DockStyle.Fill;
				page.Visible = false;
				if (_selected == null && page.TabVisible)
				{
					Select(page);
				}
				Invalidate();
			}
			base.OnControlAdded(e);
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			var page = e.Control as TabPageAdv;
			if (page != null)
			{
				int index = _pages.IndexOf(page);
				_pages.Remove(page);
				if (page == _selected)
				{
					_selected = null;
					var next = _pages.Skip(index).Concat(_pages.Take(index).Reverse()).FirstOrDefault(p => p.TabVisible);
					Select(next);
					if (next == null)
					{
						OnSelectedIndexChanged(EventArgs.Empty);
					}
				}
				Invalidate();
			}
			base.OnControlRemoved(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			PerformLayout();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var g = e.Graphics;
			var strip = new Rectangle(0, 0, Width, HeaderHeight + BorderWidth);
			using (var back = new SolidBrush(_tabPanelBackColor))
			{
				g.FillRectangle(back, strip);
			}
			foreach (var header in LayoutHeaders())
			{
				DrawHeader(g, header.Key, header.Value);
			}
			if (Overflows())
			{
				ControlPaint.DrawScrollButton(g, LeftScrollButton, ScrollButton.Left, _first > 0 ? ButtonState.Flat : ButtonState.Inactive | ButtonState.Flat);
				ControlPaint.DrawScrollButton(g, RightScrollButton, ScrollButton.Right, ButtonState.Flat);
			}
			if (_borderStyle == BorderStyle.FixedSingle)
			{
				using (var pen = new Pen(FixedSingleBorderColor.IsEmpty ? SystemColors.ControlDark : FixedSingleBorderColor))
				{
					g.DrawRectangle(pen, 0, HeaderHeight, Width - 1, Height - HeaderHeight - 1);
				}
			}
			else if (_borderStyle == BorderStyle.Fixed3D)
			{
				ControlPaint.DrawBorder3D(g, new Rectangle(0, HeaderHeight, Width, Height - HeaderHeight), Border3DStyle.Sunken);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			if (Overflows() && LeftScrollButton.Contains(e.Location))
			{
				_first = Math.Max(0, _first - 1);
				Invalidate();
				return;
			}
			if (Overflows() && RightScrollButton.Contains(e.Location))
			{
				_first = Math.Min(VisiblePages().Count - 1, _first + 1);
				Invalidate();
				return;
			}
			var page = GetTabPageAdvByPoint(e.Location);
			if (page == null)
			{
				return;
			}
			if (HasCloseButton(page) && CloseButton(LayoutHeaders().First(h => h.Key == page).Value).Contains(e.Location))
			{
				var args = new TabPageAdvClosingEventArgs(page);
				page.OnClosing(args);
				if (!args.Cancel)
				{
					Controls.Remove(page);
				}
				return;
			}
			Select(page);
			if (FocusOnTabClick)
			{
				page.Focus();
			}
			_dragged = page;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var page = GetTabPageAdvByPoint(e.Location);
			if (HotTrack && page != _hot)
			{
				_hot = page;
				Invalidate();
			}
			if (UserMoveTabs && _dragged != null && page != null && page != _dragged && e.Button == MouseButtons.Left)
			{
				int index = _pages.IndexOf(page);
				_pages.Remove(_dragged);
				_pages.Insert(index, _dragged);
				Controls.SetChildIndex(_dragged, index);
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_dragged = null;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_hot != null)
			{
				_hot = null;
				Invalidate();
			}
		}

		private void Select(TabPageAdv page)
		{
			if (page == _selected)
			{
				return;
			}
			var old = _selected;
			_selected = page;
			if (page != null)
			{
				page.Visible = true;
			}
			if (old != null)
			{
				old.Visible = false;
			}
			BringSelectedTabToView();
			OnSelectedIndexChanged(EventArgs.Empty);
		}

		private List<TabPageAdv> VisiblePages()
		{
			return _pages.Where(p => p.TabVisible).ToList();
		}

		private bool HasCloseButton(TabPageAdv page)
		{
			return _showTabCloseButton && (!_showCloseButtonForActiveTabOnly || page == _selected);
		}

		private static Rectangle CloseButton(Rectangle header)
		{
			return new Rectangle(header.Right - 16, header.Top + (header.Height - 12) / 2, 12, 12);
		}

		private int HeaderLimit
		{
			get { return Overflows() ? LeftScrollButton.Left : Width; }
		}

		private Rectangle LeftScrollButton
		{
			get { return new Rectangle(Width - 2 * ScrollButtonWidth, 2, ScrollButtonWidth, HeaderHeight - 4); }
		}

		private Rectangle RightScrollButton
		{
			get { return new Rectangle(Width - ScrollButtonWidth, 2, ScrollButtonWidth, HeaderHeight - 4); }
		}

		private bool Overflows()
		{
			return _first > 0 || VisiblePages().Sum(p => HeaderWidth(p)) + 2 > Width;
		}

		private int HeaderWidth(TabPageAdv page)
		{
			int width = 2 * Padding.X + _renderer.LeadingInset + TextRenderer.MeasureText(page.Text, ActiveTabFont).Width;
			if (HasImage(page))
			{
				width += _imageList.ImageSize.Width + 2;
			}
			if (HasCloseButton(page))
			{
				width += 16;
			}
			return width;
		}

		private bool HasImage(TabPageAdv page)
		{
			return _imageList != null && page.ImageIndex >= 0 && page.ImageIndex < _imageList.Images.Count;
		}

		// Header rectangles of the visible pages from the first scrolled-to one; scrolls back while the
		// earlier headers fit.
		private List<KeyValuePair<TabPageAdv, Rectangle>> LayoutHeaders()
		{
			var result = new List<KeyValuePair<TabPageAdv, Rectangle>>();
			var visible = VisiblePages();
			var widths = visible.Select(p => HeaderWidth(p)).ToList();
			_first = Math.Max(0, Math.Min(_first, visible.Count - 1));
			while (_first > 0 && widths.Skip(_first - 1).Sum() + 2 <= Width - 2 * ScrollButtonWidth)
			{
				_first--;
			}
			int x = 2;
			for (int i = _first; i < visible.Count; i++)
			{
				result.Add(new KeyValuePair<TabPageAdv, Rectangle>(visible[i], new Rectangle(x, 2, widths[i], HeaderHeight - 2)));
				x += widths[i];
			}
			return result;
		}

		private void DrawHeader(Graphics g, TabPageAdv page, Rectangle r)
		{
			bool selected = page == _selected;
			_renderer.DrawTab(g, r, selected, page == _hot);
			var content = new Rectangle(r.Left + Padding.X + _renderer.LeadingInset, r.Top, r.Width - 2 * Padding.X - _renderer.LeadingInset, r.Height);
			if (HasImage(page))
			{
				var size = _imageList.ImageSize;
				_imageList.Draw(g, content.Left, r.Top + (r.Height - size.Height) / 2, page.ImageIndex);
				content.X += size.Width + 2;
				content.Width -= size.Width + 2;
			}
			if (HasCloseButton(page))
			{
				var close = CloseButton(r);
				content.Width -= 16;
				g.DrawLine(SystemPens.ControlText, close.Left + 2, close.Top + 2, close.Right - 3, close.Bottom - 3);
				g.DrawLine(SystemPens.ControlText, close.Left + 2, close.Bottom - 3, close.Right - 3, close.Top + 2);
			}
			using (var format = new StringFormat { Alignment = TextAlignment, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
			using (var brush = new SolidBrush(ForeColor))
			{
				g.DrawString(page.Text, selected ? ActiveTabFont : Font, brush, content, format);
			}
		}
	}
}
