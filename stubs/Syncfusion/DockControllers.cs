// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: the controllers that
// place a docked window (DockHostController) or a group of tabbed windows (DockTabController) at an
// edge of the DockingManager's host control or in a floating window.

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>
	/// A unit the DockingManager places: docked at an edge of the host control (with a splitter),
	/// or alone in its floating window.
	/// </summary>
	public abstract class DockStateControllerBase
	{
		// The floating window of this unit, kept while the unit is docked for the next float. The
		// Shell clears it through reflection (GetField on the derived type) once it is disposed.
		protected FloatingForm m_sharedForm;

		internal readonly DockingManager Manager;
		internal Splitter Splitter = new Splitter();
		internal DockingStyle DockStyle = DockingStyle.Left;
		internal int DockSize = 200;
		internal Rectangle FloatBounds;
		internal bool FreezeResize;
		internal Size MinimumSize;

		protected DockStateControllerBase(DockingManager manager)
		{
			Manager = manager;
		}

		/// <summary>True while the unit lies in its floating window.</summary>
		public virtual bool Floating
		{
			get { return Root.Parent != null && Root.Parent == m_sharedForm; }
		}

		/// <summary>The control that is placed: the DockHost, or the tab control of a group.</summary>
		internal abstract Control Root { get; }

		/// <summary>The docked controls of the unit.</summary>
		internal abstract Control[] DockedControls { get; }

		internal abstract bool AnyVisible { get; }

		internal void DockToEdge(DockingStyle style, int size)
		{
			Detach();
			var host = Manager.HostControl;
			DockStyle = style;
			DockSize = size > 0 ? size : DockSize;   // no size given (-1): the unit keeps its own
			Root.Dock = ToDockStyle(style);
			if (style == DockingStyle.Left || style == DockingStyle.Right)
			{
				Root.Width = DockSize;
			}
			else
			{
				Root.Height = DockSize;
			}
			host.SuspendLayout();
			if (style != DockingStyle.Fill)
			{
				Splitter.Dock = Root.Dock;
				Splitter.Enabled = !FreezeResize;
				Splitter.MinSize = System.Math.Max(1, style == DockingStyle.Left || style == DockingStyle.Right ? MinimumSize.Width : MinimumSize.Height);
				host.Controls.Add(Splitter);
			}
			host.Controls.Add(Root);
			Manager.KeepAutoHideBarsOutside();
			host.ResumeLayout();
			Show(AnyVisible);
		}

		/// <summary>Moves the unit into its floating window at the given window bounds (empty: where it was last).</summary>
		internal void Float(Rectangle bounds, bool show)
		{
			Detach();
			if (m_sharedForm == null || m_sharedForm.IsDisposed)
			{
				m_sharedForm = new FloatingForm(Manager);
			}
			if (bounds.IsEmpty)
			{
				bounds = FloatBounds.IsEmpty ? new Rectangle(Cursor.Position, new Size(System.Math.Max(Root.Width, 200), System.Math.Max(Root.Height, 150))) : FloatBounds;
			}
			Root.Dock = System.Windows.Forms.DockStyle.Fill;
			Root.Visible = true;
			m_sharedForm.Bounds = bounds;
			m_sharedForm.Controls.Add(Root);
			FloatBounds = bounds;
			Manager.UpdateTexts(this);
			if (show && AnyVisible && Manager.LoadVisibility)
			{
				Manager.ShowForm(m_sharedForm);
			}
		}

		/// <summary>Sizes the unit so that the given docked control gets the size.</summary>
		internal void SizeContent(Control content, Size size)
		{
			int dw = size.Width - content.Width, dh = size.Height - content.Height;
			var form = Root.Parent as FloatingForm;
			if (form != null)
			{
				form.ClientSize = new Size(form.ClientSize.Width + dw, form.ClientSize.Height + dh);
				FloatBounds = form.Bounds;
			}
			else if (Root.Dock == System.Windows.Forms.DockStyle.Left || Root.Dock == System.Windows.Forms.DockStyle.Right)
			{
				Root.Width += dw;
			}
			else if (Root.Dock == System.Windows.Forms.DockStyle.Top || Root.Dock == System.Windows.Forms.DockStyle.Bottom)
			{
				Root.Height += dh;
			}
			Remember();
		}

		internal void Show(bool visible)
		{
			var form = Root.Parent as FloatingForm;
			if (form != null)
			{
				if (visible)
				{
					Manager.ShowForm(form);
				}
				else
				{
					form.Hide();
				}
				return;
			}
			Root.Visible = visible;
			Splitter.Visible = visible;
		}

		/// <summary>Notes the current docked size or floating bounds.</summary>
		internal void Remember()
		{
			if (Root.Parent is FloatingForm)
			{
				FloatBounds = Root.Parent.Bounds;
			}
			else if (Root.Parent != null && (Root.Dock == System.Windows.Forms.DockStyle.Left || Root.Dock == System.Windows.Forms.DockStyle.Right))
			{
				DockSize = Root.Width;
			}
			else if (Root.Parent != null && (Root.Dock == System.Windows.Forms.DockStyle.Top || Root.Dock == System.Windows.Forms.DockStyle.Bottom))
			{
				DockSize = Root.Height;
			}
		}

		/// <summary>Takes the unit out of where it lies.</summary>
		internal void Detach()
		{
			var parent = Root.Parent;
			if (parent == null)
			{
				return;
			}
			Remember();
			parent.Controls.Remove(Root);
			if (Splitter.Parent != null)
			{
				Splitter.Parent.Controls.Remove(Splitter);
			}
			if (parent is FloatingForm && parent.Controls.Count == 0)
			{
				parent.Hide();
			}
		}

		/// <summary>Puts this (detached) unit where the other lies, and takes over its splitter and window.</summary>
		internal void TakePlaceOf(DockStateControllerBase other)
		{
			Detach();
			DockStyle = other.DockStyle;
			DockSize = other.DockSize;
			FloatBounds = other.FloatBounds;
			var form = m_sharedForm;
			m_sharedForm = other.m_sharedForm;
			other.m_sharedForm = form;
			var splitter = Splitter;
			Splitter = other.Splitter;
			other.Splitter = splitter;
			var parent = other.Root.Parent;
			if (parent == null)
			{
				return;
			}
			Root.Dock = other.Root.Dock;
			Root.Bounds = other.Root.Bounds;
			Root.Visible = other.Root.Visible;
			parent.Controls.Add(Root);
			parent.Controls.SetChildIndex(Root, parent.Controls.GetChildIndex(other.Root));
			parent.Controls.Remove(other.Root);
			Manager.UpdateTexts(this);
		}

		internal void DisposeForm()
		{
			if (m_sharedForm != null)
			{
				m_sharedForm.Dispose();
			}
		}

		internal static System.Windows.Forms.DockStyle ToDockStyle(DockingStyle style)
		{
			switch (style)
			{
				case DockingStyle.Right:
					return System.Windows.Forms.DockStyle.Right;
				case DockingStyle.Top:
					return System.Windows.Forms.DockStyle.Top;
				case DockingStyle.Bottom:
					return System.Windows.Forms.DockStyle.Bottom;
				case DockingStyle.Fill:
					return System.Windows.Forms.DockStyle.Fill;
				default:
					return System.Windows.Forms.DockStyle.Left;
			}
		}
	}

	/// <summary>Places one docked control, in its DockHost; inside a tab group its ParentController is the group.</summary>
	public class DockHostController : DockStateControllerBase
	{
		internal readonly Control Control;
		internal readonly DockHost Host;
		internal readonly CaptionButtonsCollection CustomButtons = new CaptionButtonsCollection();
		internal string Label;
		internal int IconIndex = -1;
		internal bool Visible = true;
		internal bool AutoHide;
		internal bool CloseButtonVisible = true;
		internal bool AutoHideButtonVisible = true;
		internal bool FloatOnly;
		internal DockAbility DockAbility = DockAbility.Left | DockAbility.Right | DockAbility.Top | DockAbility.Bottom | DockAbility.Tabbed;
		internal DockAbility OuterDockAbility = DockAbility.Left | DockAbility.Right | DockAbility.Top | DockAbility.Bottom;

		// The tab group this control left last, which it returns to.
		internal DockTabController PrevGroup;

		internal DockHostController(DockingManager manager, Control control) : base(manager)
		{
			Control = control;
			Label = control.Text;
			DockSize = control.Width;
			Host = new DockHost(this);
			CustomButtons.Changed = UpdateControl;
		}

		public DockStateControllerBase ParentController { get; internal set; }

		public bool AutoHideMode
		{
			get { return AutoHide; }
		}

		public bool HideCaption
		{
			get { return Host.HideCaption; }
			set { Host.HideCaption = value; }
		}

		public override bool Floating
		{
			get { return base.Floating || (ParentController != null && ParentController.Floating); }
		}

		internal override Control Root
		{
			get { return Host; }
		}

		internal override Control[] DockedControls
		{
			get { return new[] { Control }; }
		}

		internal override bool AnyVisible
		{
			get { return Visible; }
		}

		/// <summary>A control of the tab group left last (the one left alone if the group broke up), or null.</summary>
		internal DockHostController PrevPartner
		{
			get { return PrevGroup == null ? null : PrevGroup.Members.Count > 0 ? PrevGroup.Members[0] : PrevGroup.Survivor; }
		}

		public void ToggleAutoHideMode()
		{
			Manager.SetAutoHide(this, !AutoHide);
		}

		/// <summary>Floats the control where it floated last (out of its tab group or auto-hide strip).</summary>
		public void TransitToPrevFloat(bool activate)
		{
			Manager.Transition(DockedControls, () =>
			{
				Manager.LeaveCurrentPlace(this);
				Float(Rectangle.Empty, true);
			});
			if (activate)
			{
				Manager.ActivateControl(Control);
			}
		}

		/// <summary>Docks the control (or its floating tab group) where it was docked last.</summary>
		public void TransitToPrevDock()
		{
			var group = ParentController as DockTabController;
			if (group != null)
			{
				group.TransitToPrevDock();
				return;
			}
			Manager.Transition(DockedControls, () =>
			{
				Manager.LeaveCurrentPlace(this);
				if (!Manager.Retab(this))
				{
					DockToEdge(DockStyle, DockSize);
				}
			});
		}

		/// <summary>Redraws the caption, tab and window title after a change of label, icon or buttons.</summary>
		public void UpdateControl()
		{
			Host.Caption.Invalidate();
			Manager.UpdateTexts(this);
		}
	}

	/// <summary>A group of docked controls shown as pages of one tab control.</summary>
	public class DockTabController : DockStateControllerBase
	{
		internal readonly List<DockHostController> Members = new List<DockHostController>();

		// The member left alone when the group broke up.
		internal DockHostController Survivor;

		internal DockTabController(DockingManager manager) : base(manager)
		{
			TabControl = new DockTabControl(manager);
		}

		public DockTabControl TabControl { get; private set; }

		internal override Control Root
		{
			get { return TabControl; }
		}

		internal override Control[] DockedControls
		{
			get { return Members.Select(m => m.Control).ToArray(); }
		}

		internal override bool AnyVisible
		{
			get { return Members.Any(m => m.Visible); }
		}

		/// <summary>Takes the host out of the group; it floats, or else docks alone at the group's edge.</summary>
		public void RemoveDockHostFromTab(DockHostController dockHost, bool floatHost)
		{
			Manager.Transition(DockedControls, () =>
			{
				Remove(dockHost);
				if (floatHost)
				{
					dockHost.Float(Rectangle.Empty, true);
				}
				else
				{
					dockHost.DockToEdge(dockHost.DockStyle, dockHost.DockSize);
				}
			});
		}

		internal void TransitToPrevDock()
		{
			Manager.Transition(DockedControls, () => DockToEdge(DockStyle, DockSize));
		}

		internal void Add(DockHostController member)
		{
			member.Detach();
			member.ParentController = this;
			Members.Add(member);
			Sync();
		}

		/// <summary>Takes a member out; the last one left takes the group's place.</summary>
		internal void Remove(DockHostController member)
		{
			Remember();
			member.Detach();
			Members.Remove(member);
			member.ParentController = null;
			member.PrevGroup = this;
			member.DockStyle = DockStyle;
			member.DockSize = DockSize;
			if (Members.Count == 1)
			{
				var last = Members[0];
				Survivor = last;
				Members.Clear();
				last.ParentController = null;
				last.TakePlaceOf(this);
				last.Show(last.Visible);
			}
			Sync();
		}

		/// <summary>Gives each visible member a page, in member order.</summary>
		internal void Sync()
		{
			var visible = Members.Where(m => m.Visible).ToList();
			TabControl.Syncing = true;
			foreach (var page in TabControl.TabPages.Cast<DockTabPage>().ToList())
			{
				if (!visible.Contains(page.dhcClient))
				{
					page.Controls.Remove(page.dhcClient.Host);
					TabControl.TabPages.Remove(page);
					page.Dispose();
				}
			}
			for (int i = 0; i < visible.Count; i++)
			{
				if (!(visible[i].Host.Parent is DockTabPage))
				{
					TabControl.TabPages.Insert(i, new DockTabPage(visible[i]));
				}
			}
			TabControl.Syncing = false;
			Manager.UpdateTexts(this);
			if (Members.Count > 0)
			{
				Show(visible.Count > 0);
			}
		}
	}

	/// <summary>The tab control of a tab group; choosing a tab activates its control.</summary>
	public class DockTabControl : TabControl
	{
		private readonly DockingManager _manager;

		internal bool Syncing;

		internal DockTabControl(DockingManager manager)
		{
			_manager = manager;
			Alignment = TabAlignment.Bottom;
			ImageList = manager.ImageList;
		}

		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			var page = SelectedTab as DockTabPage;
			if (!Syncing && page != null && _manager.ActiveControl != page.dhcClient.Control)
			{
				_manager.ActivateControl(page.dhcClient.Control);
			}
		}
	}

	/// <summary>A page of a tab group, holding one member's DockHost.</summary>
	public class DockTabPage : TabPage
	{
		public DockHostController dhcClient;

		internal DockTabPage(DockHostController client)
		{
			dhcClient = client;
			Text = client.Label;
			ImageIndex = client.IconIndex;
			client.Host.Dock = System.Windows.Forms.DockStyle.Fill;
			client.Host.Visible = true;
			Controls.Add(client.Host);
		}
	}
}
