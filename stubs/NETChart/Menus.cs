// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// chart's menus and commands, the module's own menu shown in the chart's menus, and the names the module
// loads images for.

using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands.Parameters;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Menus;
using Dalneza.FrontEnd.NETChart.ChartControl.Settings;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.Menu;

namespace Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces
{
	/// <summary>Studies the chart draws: a simple moving average and Bollinger bands.</summary>
	public enum Studies
	{
		MA,
		BOLL
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartToolBar
{
	public enum ChartToolBarButtons
	{
		Bookmark,
		Open_Orders,
		BBA_History,
		Order_Book,
		ChartChange_1_Minute,
		ChartChange_30_Second,
		Study_Settings,
		Level_II_Server,
		Time_Sales_Server
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartInterfaces.Menu
{
	public interface ICommand
	{
		/// <summary>Carries the command out on the chart given.</summary>
		void Execute(object chartControl);
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl.Menu
{
	/// <summary>Tags of the settings items a module puts in the chart's context menu.</summary>
	public enum DALNEZAContextMenu
	{
		PanelMode,
		ToolbarMode,
		DisplayInfo,
		CursorInformation,
		AdditionalLine,
		Background,
		Font,
		Line,
		Personalized_Volume,
		Trading,
		Open_orders
	}

	public enum ChartFileCommands
	{
		Save,
		Load,
		Export,
		Print
	}

	public enum Grids
	{
		Grid_Solid,
		Grid_Dotted,
		Grid_NoLine1
	}

	public enum Annotations
	{
		Horizontal_Line,
		Studies,
		Dynamic_settings,
		Studies_settings
	}

	/// <summary>Which of the settings a module changed (ChartControl.OnSettingsUpdate).</summary>
	public enum Option
	{
		IndicatorOptionsChanged,
		CursorInformationChanged,
		BackColorChanged,
		FontPropertyChanged,
		GridChanged
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands
{
	[Serializable]
	public class GridCommandParameters
	{
		internal Grids _gridCommand;
	}

	/// <summary>The state of the chart's menu commands: the view options and the grid line style.</summary>
	[Serializable]
	public class MenuCommandBatch
	{
		private ArrayList _viewCommands = new ArrayList
		{
			new ViewCommandParameters(ViewMenuCommands.View_ShowOpenOrders, true),
			new ViewCommandParameters(ViewMenuCommands.View_ShowTrades, true),
			new ViewCommandParameters(ViewMenuCommands.View_LogarithmicPrices, false),
			new ViewCommandParameters(ViewMenuCommands.View_StaticInformation, true),
			new ViewCommandParameters(ViewMenuCommands.View_FreeFormCrosshairs, false)
		};
		private GridCommandParameters _gridCommand = new GridCommandParameters();

		/// <summary>The command's parameters, null when the command was never used.</summary>
		public ViewCommandParameters this[ViewMenuCommands command]
		{
			get { return _viewCommands.Cast<ViewCommandParameters>().FirstOrDefault(parameters => parameters.ViewCommand == command); }
		}

		public ICommand GetViewCommand(ViewMenuCommands command)
		{
			ViewCommandParameters parameters = this[command];
			if (parameters == null)
			{
				parameters = new ViewCommandParameters(command, false);
				_viewCommands.Add(parameters);
			}
			return parameters;
		}

		internal bool IsChecked(ViewMenuCommands command)
		{
			ViewCommandParameters parameters = this[command];
			return parameters != null && parameters.IsChecked;
		}

		internal Grids Grid
		{
			get { return _gridCommand._gridCommand; }
			set { _gridCommand._gridCommand = value; }
		}
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands.Parameters
{
	/// <summary>A view command with its state; executing it on a chart switches it or applies its period.</summary>
	[Serializable]
	public class ViewCommandParameters : ICommand
	{
		private ViewMenuCommands _viewCommand;
		private bool _isChecked;
		private int _period;

		internal ViewCommandParameters(ViewMenuCommands viewCommand, bool isChecked)
		{
			_viewCommand = viewCommand;
			_isChecked = isChecked;
		}

		internal ViewMenuCommands ViewCommand
		{
			get { return _viewCommand; }
		}

		internal bool IsChecked
		{
			get { return _isChecked; }
			set { _isChecked = value; }
		}

		/// <summary>Bars in view, for the Period and AutoSizePeriod commands.</summary>
		public int Period
		{
			get { return _period; }
			set { _period = value; }
		}

		public void Execute(object chartControl)
		{
			((ChartControl)chartControl).ExecuteViewCommand(this);
		}
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl.Menu.Menus
{
	public enum ViewMenuCommands
	{
		View_ShowOpenOrders,
		View_ShowTrades,
		View_LogarithmicPrices,
		View_StaticInformation,
		View_FreeFormCrosshairs,
		Fullscreen,
		Period,
		AutoSizePeriod,
		Time_and_Sales,
		Level_II_Info,
		Next_Chart,
		Previous_Chart,
		Place_Ask_Order,
		Place_Bid_Order,
		Open_Orders,
		Open_Orders_Window,
		Order_Book,
		BBA_History,
		_15_min_preopen_mode
	}

	/// <summary>
	/// A module's own menu in the chart: its items join the chart's context menu while that is open, and
	/// the module's menu item itself sits in the chart's File menu.
	/// </summary>
	public class DALNEZAMenu
	{
		private readonly ToolStripMenuItem _menu;
		private ToolStrip _lentTo;
		private bool _lock;

		public DALNEZAMenu(ToolStripMenuItem menu)
		{
			_menu = menu;
			TSMI = menu.DropDownItems.Cast<ToolStripItem>().ToArray();
		}

		public ToolStripItem[] TSMI { get; private set; }

		/// <summary>A locked menu is shown disabled.</summary>
		public bool LockDalneZaMenu
		{
			get { return _lock; }
			set
			{
				_lock = value;
				foreach (ToolStripItem item in TSMI)
				{
					item.Enabled = !value;
				}
			}
		}

		/// <summary>Checks the items whose tag is a panel mode in force, and the display info item when the info shows.</summary>
		public void SynchronizeDALNEZAMenu(ChartSettings chartSettings)
		{
			Synchronize(TSMI, chartSettings.options.GeneralSettings);
		}

		private static void Synchronize(IEnumerable items, GeneralSettings settings)
		{
			foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
			{
				string tag = item.Tag as string;
				PanelModes modes;
				if (tag == DALNEZAContextMenu.DisplayInfo.ToString())
				{
					item.Checked = settings.IsDisplayInfo;
				}
				else if (!string.IsNullOrEmpty(tag) && !char.IsDigit(tag[0]) && Enum.TryParse(tag, out modes))
				{
					PanelFlags flags = new PanelFlags(settings.PanelMode);
					flags.PanelModes = modes;
					item.Checked = flags.PanelModes == settings.PanelMode;
				}
				Synchronize(item.DropDownItems, settings);
			}
		}

		/// <summary>Moves the items into the chart's context menu.</summary>
		internal void Lend(ToolStrip contextMenu)
		{
			if (_menu.IsDisposed)
			{
				return;
			}
			_lentTo = contextMenu;
			Move(_menu.DropDownItems, contextMenu.Items);
		}

		/// <summary>Takes the items back from the chart's context menu.</summary>
		internal void TakeBack()
		{
			if (!_menu.IsDisposed && _lentTo != null)
			{
				Move(_lentTo.Items, _menu.DropDownItems);
			}
		}

		/// <summary>Mono keeps an item's old parent (and leaves it unpainted) unless it is removed before being added.</summary>
		private void Move(ToolStripItemCollection from, ToolStripItemCollection to)
		{
			ToolStripItem[] items = TSMI.Where(item => !item.IsDisposed).ToArray();
			foreach (ToolStripItem item in items)
			{
				from.Remove(item);
			}
			to.AddRange(items);
		}
	}

	/// <summary>The chart's File menu.</summary>
	public class ChartFileMenu : ToolStripMenuItem
	{
		private ToolStripMenuItem _dalnezaMenu;

		internal ChartFileMenu(string text)
			: base(text)
		{
		}

		/// <summary>Puts the module's menu at the end of the File menu, in place of an earlier one.</summary>
		public void AddDALNEZAMenu(ToolStripMenuItem menu)
		{
			if (_dalnezaMenu != null)
			{
				DropDownItems.Remove(_dalnezaMenu);
			}
			_dalnezaMenu = menu;
			if (string.IsNullOrEmpty(menu.Text))
			{
				menu.Text = Strings.GetString("DALNEZA_Menu");
			}
			menu.Enabled = !LockDalneZaMenu;
			DropDownItems.Add(menu);
		}

		public bool LockDalneZaMenu
		{
			get { return _dalnezaMenu != null && !_dalnezaMenu.Enabled; }
			set
			{
				if (_dalnezaMenu != null)
				{
					_dalnezaMenu.Enabled = !value;
				}
			}
		}
	}

	/// <summary>The chart's View menu: the view options and the full screen switch.</summary>
	public class ChartViewMenu : ToolStripMenuItem
	{
		internal ChartViewMenu(string text)
			: base(text)
		{
			FullScreen = new ToolStripMenuItem(Strings.GetString("Fullscreen")) { Tag = ViewMenuCommands.Fullscreen };
		}

		public ToolStripMenuItem FullScreen { get; private set; }
	}

	/// <summary>The chart's Period menu; each item's tag is its time scale in minutes.</summary>
	public class ChartTimeScaleMenu : ToolStripMenuItem
	{
		internal ChartTimeScaleMenu(string text)
			: base(text)
		{
		}

		/// <summary>The time scale whose item is checked.</summary>
		public int TimeScale
		{
			get
			{
				ToolStripMenuItem item = DropDownItems.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Checked);
				return item != null ? (int)item.Tag : 0;
			}
			set
			{
				foreach (ToolStripMenuItem item in DropDownItems.OfType<ToolStripMenuItem>())
				{
					item.Checked = (int)item.Tag == value;
				}
			}
		}

		/// <summary>Clicks the item of the time scale, as the user would.</summary>
		public void PerformClick(int timeScale)
		{
			ToolStripMenuItem item = DropDownItems.OfType<ToolStripMenuItem>().FirstOrDefault(i => (int)i.Tag == timeScale);
			if (item != null)
			{
				item.PerformClick();
			}
		}
	}

	public class ChartShell
	{
		internal ChartShell(ChartControl chartControl)
		{
			MenuManager = new MenuManager(chartControl);
		}

		public MenuManager MenuManager { get; private set; }
	}

	public class MenuManager
	{
		private readonly ChartControl _chartControl;

		internal MenuManager(ChartControl chartControl)
		{
			_chartControl = chartControl;
		}

		/// <summary>Shows bars of the given minutes; pointsNumber (bars in view) and shift (bars scrolled back) apply when not -1.</summary>
		public void SetCustomTimescaleGroup(int customTimeScale, int pointsNumber, int shift)
		{
			_chartControl.SetTimeScale(customTimeScale);
			if (pointsNumber > 0)
			{
				_chartControl.SetInitialPointsNumber(pointsNumber);
			}
			if (shift >= 0)
			{
				_chartControl.ScrollBack(shift);
			}
		}
	}
}
