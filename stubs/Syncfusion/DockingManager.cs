// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: docks controls at the
// edges of its host control, in tab groups, in floating windows or auto-hidden at an edge strip, and
// saves and loads that layout through an AppStateSerializer.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Runtime.Serialization;

namespace Syncfusion.Windows.Forms.Tools
{
	public enum DockingStyle
	{
		Left,
		Right,
		Top,
		Bottom,
		Tabbed,
		Fill
	}

	/// <summary>Where a control may be docked by the user.</summary>
	[Flags]
	public enum DockAbility
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 4,
		Bottom = 8,
		Tabbed = 16
	}

	/// <summary>What caused a change: Auto the docking windows' own buttons, Manual a call of the DockingManager.</summary>
	public enum DockingAction
	{
		Auto,
		Manual
	}

	/// <summary>Look of the drag feedback.</summary>
	public enum DragProviderStyle
	{
		VS2008
	}

	public class DragAllowEventArgs : CancelEventArgs
	{
		public DragAllowEventArgs(Control control)
		{
			Control = control;
		}

		public Control Control { get; private set; }
	}

	public class DockActivationChangedEventArgs : EventArgs
	{
		public DockActivationChangedEventArgs(Control control)
		{
			Control = control;
		}

		public Control Control { get; private set; }
	}

	public class DockStateChangeEventArgs : EventArgs
	{
		public DockStateChangeEventArgs(Control[] controls)
		{
			Controls = controls;
		}

		public Control[] Controls { get; private set; }
	}

	public class DockVisibilityChangedEventArgs : EventArgs
	{
		public DockVisibilityChangedEventArgs(Control control, DockingAction action)
		{
			Control = control;
			Action = action;
		}

		public Control Control { get; private set; }
		public DockingAction Action { get; private set; }
	}

	/// <summary>Raised before a docked control's context menu opens; the menu is shown if it has items and is not disposed.</summary>
	public class DockContextMenuEventArgs : EventArgs
	{
		public DockContextMenuEventArgs(Control owner, ContextMenuStrip contextMenu)
		{
			Owner = owner;
			ContextMenu = contextMenu;
		}

		public Control Owner { get; private set; }
		public ContextMenuStrip ContextMenu { get; private set; }
	}

	/// <summary>The saved place of one docked control.</summary>
	[Serializable]
	public class DockStateInfo
	{
		public string Name;
		public string Label;
		public bool Visible;
		public bool AutoHide;
		public bool Floating;
		public DockingStyle Style;
		public int Size;
		public Rectangle FloatBounds;
		public string Group;
		public int TabIndex;
		public bool Selected;
		public int Order;
	}

	/// <summary>Docks the controls given to it inside HostControl.</summary>
	public class DockingManager : Component, ISupportInitialize
	{
		private const string StateKey = "DockingManager.DockState";

		private readonly List<DockHostController> _controllers = new List<DockHostController>();
		private readonly Dictionary<DockingStyle, AutoHideBar> _autoHideBars = new Dictionary<DockingStyle, AutoHideBar>();
		private Control _activeControl;
		private bool _initializing;
		private bool _hidingPopup;
		private MemoryStream _pendingLayout;
		private bool _placing;

		// Whether floating a control shows its window (the Shell turns it off through reflection, then
		// shows the window with FloatingForm.Enable).
		private bool bLoadVisibility = true;

		public DockingManager(IContainer container)
		{
			if (container != null)
			{
				container.Add(this);
			}
			CaptionButtons = new CaptionButtonsCollection();
			ActiveCaptionFont = InActiveCaptionFont = SystemFonts.CaptionFont;
			BorderColor = SystemColors.ControlDark;
		}

		public event EventHandler<DragAllowEventArgs> DragAllow;
		public event EventHandler<DockActivationChangedEventArgs> DockControlActivated;
		public event EventHandler<DockActivationChangedEventArgs> DockControlDeactivated;
		public event EventHandler<DockStateChangeEventArgs> DockStateChanging;
		public event EventHandler<DockStateChangeEventArgs> DockStateChanged;
		public event EventHandler<DockVisibilityChangedEventArgs> DockVisibilityChanged;
		public event EventHandler<DockContextMenuEventArgs> DockContextMenu;

		public Control HostControl { get; set; }
		public ImageList ImageList { get; set; }
		/// <summary>
		/// The visual style is only stored in this stub and is never read, so captions and tabs
		/// always draw in system colors. Syncfusion's DockingManager instead draws its docking
		/// windows in the chosen style.
		/// </summary>
		public VisualStyle VisualStyle { get; set; }
		/// <summary>
		/// This value is only stored too, and this stub never draws drag feedback because it has no
		/// drag docking. In Syncfusion it picks the look of the docking hints shown while a window
		/// is being dragged.
		/// </summary>
		public DragProviderStyle DragProviderStyle { get; set; }
		public Font ActiveCaptionFont { get; set; }
		public Font InActiveCaptionFont { get; set; }
		public Color BorderColor { get; set; }

		/// <summary>The standard caption buttons (Close, Pin, Menu...) shown on every docked control.</summary>
		public CaptionButtonsCollection CaptionButtons { get; private set; }

		public Control ActiveControl
		{
			get { return _activeControl; }
		}

		public Control[] ControlsArray
		{
			get { return _controllers.Select(c => c.Control).ToArray(); }
		}

		public IEnumerator Controls
		{
			get { return ControlsArray.GetEnumerator(); }
		}

		/// <summary>The layout in binary form; setting it loads it (after EndInit while initializing).</summary>
		public MemoryStream DockLayoutStream
		{
			get
			{
				var stream = new MemoryStream();
				var serializer = new AppStateSerializer(SerializeMode.BinaryFmtStream, stream);
				SaveDockState(serializer);
				serializer.PersistNow();
				stream.Position = 0;
				return stream;
			}
			set
			{
				_pendingLayout = value;
				if (!_initializing)
				{
					LoadPendingLayout();
				}
			}
		}

		internal bool LoadVisibility
		{
			get { return bLoadVisibility; }
		}

		public void BeginInit()
		{
			_initializing = true;
		}

		public void EndInit()
		{
			_initializing = false;
			LoadPendingLayout();
		}

		public void SuspendLayout()
		{
			if (HostControl != null)
			{
				HostControl.SuspendLayout();
			}
		}

		public void ResumeLayout()
		{
			if (HostControl != null)
			{
				HostControl.ResumeLayout();
			}
		}

		#region docking

		/// <summary>Docks the control at an edge of HostControl, or with Tabbed into a tab group with another docked control.</summary>
		public void DockControl(Control control, Control host, DockingStyle style, int size)
		{
			var c = Register(control);
			var target = host == HostControl ? null : Find(host);
			Transition(target != null ? new[] { control, host } : new[] { control }, () =>
			{
				LeaveCurrentPlace(c);
				if (target != null && target != c && style == DockingStyle.Tabbed)
				{
					Tab(target, c);
				}
				else
				{
					c.DockToEdge(style == DockingStyle.Tabbed ? (target != null ? target.DockStyle : DockingStyle.Left) : style, size);
				}
			});
		}

		/// <summary>Floats the control in its own window so that it gets the bounds (screen coordinates).</summary>
		public void FloatControl(Control control, Rectangle bounds, bool show)
		{
			var c = Register(control);
			Transition(new[] { control }, () =>
			{
				LeaveCurrentPlace(c);
				c.Float(bounds, show);
				if (!bounds.Size.IsEmpty)
				{
					c.SizeContent(control, bounds.Size);
				}
			});
		}

		public void ActivateControl(Control control)
		{
			var c = Find(control);
			if (c != null)
			{
				if (c.AutoHide)
				{
					ShowPopup(c);
				}
				var page = c.Host.Parent as DockTabPage;
				if (page != null)
				{
					((TabControl)page.Parent).SelectedTab = page;
				}
				var form = c.Host.FindForm() as FloatingForm;
				if (form != null && form.Visible)
				{
					form.Activate();
				}
			}
			control.Focus();
			SetActive(control);
		}

		public void SetEnableDocking(Control control, bool enable)
		{
			if (enable)
			{
				Register(control);
				return;
			}
			var c = Find(control);
			if (c == null)
			{
				return;
			}
			LeaveCurrentPlace(c);
			c.Detach();
			c.Host.Controls.Remove(control);
			_controllers.Remove(c);
			c.DisposeForm();
			c.Host.Dispose();
			if (_activeControl == control)
			{
				_activeControl = null;
			}
		}

		public bool GetEnableDocking(Control control)
		{
			return Find(control) != null;
		}

		public bool IsFloating(Control control)
		{
			var c = Find(control);
			return c != null && c.Floating;
		}

		public bool IsTabbed(Control control)
		{
			var c = Find(control);
			return c != null && c.ParentController is DockTabController;
		}

		/// <summary>Index of the control's tab in its tab group, or -1.</summary>
		public int GetTabPosition(Control control)
		{
			var c = Find(control);
			var page = c == null ? null : c.Host.Parent as DockTabPage;
			return page == null ? -1 : ((TabControl)page.Parent).TabPages.IndexOf(page);
		}

		public void SetControlSize(Control control, Size size)
		{
			var c = Find(control);
			var group = c == null ? null : c.ParentController as DockTabController;
			// Asked while a docking change or another sizing lays the window out (the sizes read are not final
			// yet), or by a tab that is not shown: no change, else the window swings and a panel drops to size 0.
			if (c == null || _placing || (group != null && group.TabControl.SelectedTab != c.Host.Parent))
			{
				return;
			}
			size = new Size(Math.Max(size.Width, c.MinimumSize.Width), Math.Max(size.Height, c.MinimumSize.Height));
			if (c.AutoHide)
			{
				c.DockSize = c.DockStyle == DockingStyle.Left || c.DockStyle == DockingStyle.Right ? size.Width : size.Height;
				return;
			}
			_placing = true;
			try
			{
				((DockStateControllerBase)group ?? c).SizeContent(control, size);
			}
			finally
			{
				_placing = false;
			}
		}

		public void SetControlMinimumSize(Control control, Size size)
		{
			var c = Find(control);
			if (c != null)
			{
				c.MinimumSize = size;
				c.Splitter.MinSize = Math.Max(1, c.DockStyle == DockingStyle.Left || c.DockStyle == DockingStyle.Right ? size.Width : size.Height);
			}
		}

		public void SetFreezeResize(Control control, bool freeze)
		{
			var c = Find(control);
			if (c != null)
			{
				c.FreezeResize = freeze;
				c.Splitter.Enabled = !freeze;
			}
		}

		public void SetDockAbility(Control control, DockAbility ability)
		{
			var c = Find(control);
			if (c != null)
			{
				c.DockAbility = ability;
			}
		}

		public void SetOuterDockAbility(Control control, DockAbility ability)
		{
			var c = Find(control);
			if (c != null)
			{
				c.OuterDockAbility = ability;
			}
		}

		/// <summary>A float-only control cannot be docked back by the user.</summary>
		public void SetFloatOnly(Control control, bool floatOnly)
		{
			var c = Find(control);
			if (c != null)
			{
				c.FloatOnly = floatOnly;
			}
		}

		#endregion docking

		#region visibility, captions

		public bool GetDockVisibility(Control control)
		{
			var c = Find(control);
			return c != null && c.Visible;
		}

		public void SetDockVisibility(Control control, bool visible)
		{
			var c = Find(control);
			if (c != null)
			{
				SetVisible(c, visible, DockingAction.Manual);
			}
		}

		public string GetDockLabel(Control control)
		{
			var c = Find(control);
			return c == null ? string.Empty : c.Label;
		}

		public void SetDockLabel(Control control, string label)
		{
			var c = Find(control);
			if (c != null)
			{
				c.Label = label;
				c.UpdateControl();
			}
		}

		public void SetDockIcon(Control control, int imageIndex)
		{
			var c = Find(control);
			if (c != null)
			{
				c.IconIndex = imageIndex;
				c.UpdateControl();
			}
		}

		public bool GetAutoHideMode(Control control)
		{
			var c = Find(control);
			return c != null && c.AutoHide;
		}

		public void SetAutoHideMode(Control control, bool autoHide)
		{
			var c = Find(control);
			if (c != null)
			{
				SetAutoHide(c, autoHide);
			}
		}

		public bool GetAutoHideButtonVisibility(Control control)
		{
			var c = Find(control);
			return c != null && c.AutoHideButtonVisible;
		}

		public void SetAutoHideButtonVisibility(Control control, bool visible)
		{
			var c = Find(control);
			if (c != null)
			{
				c.AutoHideButtonVisible = visible;
				c.UpdateControl();
			}
		}

		public void SetCloseButtonVisibility(Control control, bool visible)
		{
			var c = Find(control);
			if (c != null)
			{
				c.CloseButtonVisible = visible;
				c.UpdateControl();
			}
		}

		/// <summary>The control's own caption buttons, shown left of the standard ones (null if it is not docked).</summary>
		public CaptionButtonsCollection GetCustomCaptionButtons(Control control)
		{
			var c = Find(control);
			return c == null ? null : c.CustomButtons;
		}

		public void SetCloseButtonToolTip(string toolTip)
		{
			SetToolTip(CaptionButtonType.Close, toolTip);
		}

		public void SetAutoHideButtonToolTip(string toolTip)
		{
			SetToolTip(CaptionButtonType.Pin, toolTip);
		}

		public void SetMenuButtonToolTip(string toolTip)
		{
			SetToolTip(CaptionButtonType.Menu, toolTip);
		}

		private void SetToolTip(CaptionButtonType type, string toolTip)
		{
			foreach (var button in CaptionButtons.Where(b => b.Type == type))
			{
				button.ToolTip = toolTip;
			}
		}

		#endregion visibility, captions

		#region layout state

		/// <summary>Stores the place of every docked control under one key of the serializer.</summary>
		public void SaveDockState(AppStateSerializer serializer)
		{
			var infos = new List<DockStateInfo>();
			foreach (var c in _controllers)
			{
				var group = c.ParentController as DockTabController;
				var unit = (DockStateControllerBase)group ?? c;
				unit.Remember();
				var page = c.Host.Parent as DockTabPage;
				infos.Add(new DockStateInfo
				{
					Name = c.Control.Name,
					Label = c.Label,
					Visible = c.Visible,
					AutoHide = c.AutoHide,
					Floating = unit.Root.Parent is FloatingForm,
					Style = unit.DockStyle,
					Size = unit.DockSize,
					FloatBounds = unit.FloatBounds,
					Group = group == null ? null : group.Members[0].Control.Name,
					TabIndex = group == null ? 0 : group.Members.IndexOf(c),
					Selected = page != null && page == ((TabControl)page.Parent).SelectedTab,
					Order = unit.Root.Parent != null && unit.Root.Parent == HostControl ? HostControl.Controls.GetChildIndex(unit.Root) : -1
				});
			}
			serializer.SerializeObject(StateKey, infos.OrderBy(i => i.Order).ThenBy(i => i.TabIndex).ToArray());
		}

		/// <summary>Puts the docked controls named in the saved state back in their places; false when there is no readable state.</summary>
		public bool LoadDockState(AppStateSerializer serializer)
		{
			DockStateInfo[] infos;
			try
			{
				infos = serializer.DeserializeObject(StateKey) as DockStateInfo[];
			}
			catch (Exception)
			{
				return false;
			}
			if (infos == null)
			{
				return false;
			}
			var found = infos.Select(i => new KeyValuePair<DockStateInfo, DockHostController>(i, _controllers.FirstOrDefault(c => c.Control.Name == i.Name))).Where(p => p.Value != null).ToList();
			var changed = new List<DockHostController>();
			Transition(found.Select(p => p.Value.Control).ToArray(), () =>
			{
				foreach (var pair in found)
				{
					LeaveCurrentPlace(pair.Value);
				}
				foreach (var pair in found)
				{
					var info = pair.Key;
					var c = pair.Value;
					if (c.Visible != info.Visible)
					{
						changed.Add(c);
					}
					c.Label = info.Label ?? c.Label;
					c.Visible = info.Visible;
					c.DockStyle = info.Style;
					c.DockSize = info.Size;
					c.FloatBounds = info.FloatBounds;
					var leader = info.Group == null ? null : found.Where(p => p.Key.Group == info.Group).OrderBy(p => p.Key.TabIndex).First().Value;
					if (leader != null && leader != c)
					{
						Tab(leader, c);
					}
					else if (info.Floating)
					{
						c.Float(info.FloatBounds, true);
					}
					else
					{
						c.DockToEdge(info.Style, info.Size);
					}
					if (info.AutoHide)
					{
						EnterAutoHide(c);
					}
					c.UpdateControl();
				}
				foreach (var pair in found.Where(p => p.Key.Selected))
				{
					ActivateTab(pair.Value);
				}
			});
			foreach (var c in changed)
			{
				DockVisibilityChanged?.Invoke(this, new DockVisibilityChangedEventArgs(c.Control, DockingAction.Manual));
			}
			return true;
		}

		private void LoadPendingLayout()
		{
			var layout = _pendingLayout;
			_pendingLayout = null;
			if (layout != null && layout.Length > 0)
			{
				layout.Position = 0;
				LoadDockState(new AppStateSerializer(SerializeMode.BinaryFmtStream, layout));
			}
		}

		#endregion layout state

		#region internals

		private DockHostController Find(Control control)
		{
			return _controllers.FirstOrDefault(c => c.Control == control);
		}

		// A control given docking lies first at the left edge.
		private DockHostController Register(Control control)
		{
			var c = Find(control);
			if (c == null)
			{
				c = new DockHostController(this, control);
				_controllers.Add(c);
				c.DockToEdge(DockingStyle.Left, Math.Max(control.Width, 50));
			}
			return c;
		}

		/// <summary>Raises DockStateChanging and DockStateChanged around a change of place.</summary>
		internal void Transition(Control[] controls, Action change)
		{
			DockStateChanging?.Invoke(this, new DockStateChangeEventArgs(controls));
			bool placing = _placing;
			_placing = true;
			try
			{
				change();
			}
			finally
			{
				_placing = placing;
			}
			DockStateChanged?.Invoke(this, new DockStateChangeEventArgs(controls));
		}

		/// <summary>Takes the control out of its auto-hide strip and its tab group.</summary>
		internal void LeaveCurrentPlace(DockHostController c)
		{
			if (c.AutoHide)
			{
				c.Detach();
				c.AutoHide = false;
				GetAutoHideBar(c.DockStyle).Hosts.Remove(c);
				GetAutoHideBar(c.DockStyle).UpdateBar();
			}
			var group = c.ParentController as DockTabController;
			if (group != null)
			{
				group.Remove(c);
			}
		}

		/// <summary>Puts the control back into the tab group it left last; false when that group is gone.</summary>
		internal bool Retab(DockHostController c)
		{
			var partner = c.PrevPartner;
			if (partner == null || partner == c || partner.AutoHide || !_controllers.Contains(partner))
			{
				return false;
			}
			Tab(partner, c);
			return true;
		}

		private void Tab(DockHostController target, DockHostController c)
		{
			if (target.AutoHide)
			{
				LeaveCurrentPlace(target);
				target.DockToEdge(target.DockStyle, target.DockSize);
			}
			var group = target.ParentController as DockTabController;
			if (group == null)
			{
				group = new DockTabController(this);
				group.TakePlaceOf(target);
				group.Add(target);
			}
			group.Add(c);
			ActivateTab(c);
		}

		private static void ActivateTab(DockHostController c)
		{
			var page = c.Host.Parent as DockTabPage;
			if (page != null)
			{
				var tabControl = (DockTabControl)page.Parent;
				tabControl.Syncing = true;
				tabControl.SelectedTab = page;
				tabControl.Syncing = false;
			}
		}

		internal void SetVisible(DockHostController c, bool visible, DockingAction action)
		{
			if (c.Visible == visible)
			{
				return;
			}
			c.Visible = visible;
			var group = c.ParentController as DockTabController;
			if (c.AutoHide)
			{
				GetAutoHideBar(c.DockStyle).UpdateBar();
				HidePopup(c);
			}
			else if (group != null)
			{
				group.Sync();
			}
			else
			{
				c.Show(visible);
			}
			DockVisibilityChanged?.Invoke(this, new DockVisibilityChangedEventArgs(c.Control, action));
		}

		internal void SetAutoHide(DockHostController c, bool autoHide)
		{
			if (c.AutoHide == autoHide || (autoHide && c.Floating))
			{
				return;
			}
			Transition(c.DockedControls, () =>
			{
				if (autoHide)
				{
					EnterAutoHide(c);
				}
				else
				{
					LeaveCurrentPlace(c);
					if (!Retab(c))
					{
						c.DockToEdge(c.DockStyle, c.DockSize);
					}
				}
			});
		}

		private void EnterAutoHide(DockHostController c)
		{
			var group = c.ParentController as DockTabController;
			if (group != null)
			{
				group.Remove(c);
			}
			c.Detach();
			if (c.DockStyle == DockingStyle.Fill || c.DockStyle == DockingStyle.Tabbed)
			{
				c.DockStyle = DockingStyle.Left;
			}
			c.AutoHide = true;
			var bar = GetAutoHideBar(c.DockStyle);
			bar.Hosts.Add(c);
			bar.UpdateBar();
		}

		private AutoHideBar GetAutoHideBar(DockingStyle side)
		{
			AutoHideBar bar;
			if (!_autoHideBars.TryGetValue(side, out bar))
			{
				bar = new AutoHideBar(this, side);
				_autoHideBars[side] = bar;
				HostControl.Controls.Add(bar);
			}
			return bar;
		}

		/// <summary>Keeps the auto-hide strips at the very edges, outside every docked control.</summary>
		internal void KeepAutoHideBarsOutside()
		{
			foreach (var bar in _autoHideBars.Values)
			{
				bar.SendToBack();
			}
		}

		internal void TogglePopup(DockHostController c)
		{
			if (c.Host.Parent == HostControl)
			{
				HidePopup(c);
			}
			else
			{
				ActivateControl(c.Control);
			}
		}

		// Slides an auto-hidden control out over the host control, next to its strip.
		private void ShowPopup(DockHostController c)
		{
			if (c.Host.Parent == HostControl)
			{
				return;
			}
			var bar = GetAutoHideBar(c.DockStyle);
			var host = c.Host;
			host.Dock = DockStyle.None;
			switch (c.DockStyle)
			{
				case DockingStyle.Right:
					host.Bounds = new Rectangle(bar.Left - c.DockSize, bar.Top, c.DockSize, bar.Height);
					break;
				case DockingStyle.Top:
					host.Bounds = new Rectangle(bar.Left, bar.Bottom, bar.Width, c.DockSize);
					break;
				case DockingStyle.Bottom:
					host.Bounds = new Rectangle(bar.Left, bar.Top - c.DockSize, bar.Width, c.DockSize);
					break;
				default:
					host.Bounds = new Rectangle(bar.Right, bar.Top, c.DockSize, bar.Height);
					break;
			}
			host.Visible = true;
			HostControl.Controls.Add(host);
			host.BringToFront();
		}

		internal void HidePopup(DockHostController c)
		{
			if (c.AutoHide && c.Host.Parent == HostControl && !_hidingPopup)
			{
				// Removing the focused host raises its Leave event, which comes back here.
				_hidingPopup = true;
				HostControl.Controls.Remove(c.Host);
				_hidingPopup = false;
			}
		}

		internal void SetActive(Control control)
		{
			if (_activeControl == control)
			{
				return;
			}
			var old = _activeControl;
			_activeControl = control;
			var oldController = old == null ? null : Find(old);
			if (oldController != null)
			{
				oldController.Host.Caption.Invalidate();
				DockControlDeactivated?.Invoke(this, new DockActivationChangedEventArgs(old));
			}
			var controller = Find(control);
			if (controller != null)
			{
				controller.Host.Caption.Invalidate();
			}
			DockControlActivated?.Invoke(this, new DockActivationChangedEventArgs(control));
		}

		internal void ShowForm(FloatingForm form)
		{
			if (form.Owner == null && HostControl != null)
			{
				form.Owner = HostControl.TopLevelControl as Form;
			}
			form.Show();
		}

		/// <summary>Shows the labels on tab pages and floating window titles.</summary>
		internal void UpdateTexts(DockStateControllerBase unit)
		{
			var c = unit as DockHostController;
			var page = c == null ? null : c.Host.Parent as DockTabPage;
			if (page != null)
			{
				page.Text = c.Label;
				page.ImageIndex = c.IconIndex;
				unit = c.ParentController;
			}
			var form = unit.Root.Parent as FloatingForm;
			if (form != null)
			{
				form.Text = string.Join(", ", unit.DockedControls.Select(x => Find(x)).Where(x => x != null && x.Visible).Select(x => x.Label));
			}
		}

		internal void FloatingFormActivated(FloatingForm form)
		{
			var inForm = _controllers.Where(x => x.Visible && x.Host.FindForm() == form).ToList();
			var c = inForm.FirstOrDefault(x => x.Host.ContainsFocus) ?? inForm.FirstOrDefault(x => x.Host.Visible);
			if (c != null)
			{
				SetActive(c.Control);
			}
		}

		internal void CloseFloatingForm(FloatingForm form)
		{
			foreach (var c in _controllers.Where(x => x.Visible && x.Host.FindForm() == form).ToList())
			{
				SetVisible(c, false, DockingAction.Auto);
			}
		}

		internal void ShowContextMenu(DockHostController c)
		{
			var menu = new ContextMenuStrip();
			DockContextMenu?.Invoke(this, new DockContextMenuEventArgs(c.Control, menu));
			if (menu.IsDisposed)
			{
				return;
			}
			if (menu.Items.Count == 0)
			{
				menu.Dispose();
				return;
			}
			menu.Closed += (s, e) => menu.Dispose();
			menu.Show(Control.MousePosition);
		}

		internal void PressCaptionButton(DockHostController c, CaptionButton button)
		{
			if (!button.PerformClick())
			{
				return;
			}
			switch (button.Type)
			{
				case CaptionButtonType.Close:
					SetVisible(c, false, DockingAction.Auto);
					break;
				case CaptionButtonType.Pin:
					SetAutoHide(c, !c.AutoHide);
					break;
				case CaptionButtonType.Menu:
					ShowContextMenu(c);
					break;
			}
		}

		/// <summary>Caption double click: floats a docked control, docks a floating one back where the abilities allow.</summary>
		internal void ToggleFloating(DockHostController c)
		{
			var args = new DragAllowEventArgs(c.Control);
			DragAllow?.Invoke(this, args);
			if (args.Cancel || c.AutoHide)
			{
				return;
			}
			var group = c.ParentController as DockTabController;
			var unit = (DockStateControllerBase)group ?? c;
			if (unit.Floating)
			{
				if (c.FloatOnly)
				{
					return;
				}
				if (group == null && c.PrevPartner != null ? (c.DockAbility & DockAbility.Tabbed) != 0 : MayDockAt(c, unit.DockStyle))
				{
					c.TransitToPrevDock();
				}
			}
			else if (c.OuterDockAbility != DockAbility.None)
			{
				if (group != null)
				{
					group.RemoveDockHostFromTab(c, true);
				}
				else
				{
					c.TransitToPrevFloat(true);
				}
			}
		}

		private static bool MayDockAt(DockHostController c, DockingStyle style)
		{
			switch (style)
			{
				case DockingStyle.Left:
					return (c.OuterDockAbility & DockAbility.Left) != 0;
				case DockingStyle.Right:
					return (c.OuterDockAbility & DockAbility.Right) != 0;
				case DockingStyle.Top:
					return (c.OuterDockAbility & DockAbility.Top) != 0;
				case DockingStyle.Bottom:
					return (c.OuterDockAbility & DockAbility.Bottom) != 0;
				default:
					return c.OuterDockAbility != DockAbility.None;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (var c in _controllers)
				{
					c.DisposeForm();
				}
			}
			base.Dispose(disposing);
		}

		#endregion internals
	}
}
