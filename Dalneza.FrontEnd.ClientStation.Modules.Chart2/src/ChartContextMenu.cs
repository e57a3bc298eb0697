/*
 * Builds the chart's WinForms Settings context menu from a ChartViewModel. Six toggle items flip
 * boolean options on the view model's ChartConfigurationOptionsEventProxy. Command items run the
 * view model's ICommands, with save, copy, print, preview and clone grouped in a print submenu.
 * Both kinds of item wrap their click so that critical exceptions are rethrown and any other
 * exception is logged and reported to the user. Icons come from the chart control assembly's
 * compiled ".g" resources and are decoded into a static cache keyed by lowercased resource name:
 * CacheChartIcons can fill it in bulk, and GetChartIcon loads any miss on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Components;
using DravaRia.Control;
using DravaRia.Control.ViewModel;
using DravaRia.Control.ViewModel.Operation;
using System.Windows.Input;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public class ChartContextMenu
	{
		/// <summary>
		/// Shared by every menu built in the process. CacheChartIcons fills it in bulk,
		/// GetChartIcon adds one entry per miss, and nothing here ever removes an entry.
		/// </summary>
		private static readonly Dictionary<string, Image> s_iconCache = new Dictionary<string, Image>();

		public static ToolStripMenuItem_WithClickCleanup CreateSettingsMenu(ModulePlugIn modulePlugin, ChartViewModel viewModel, ImageList imageList)
		{
			// The checkmark takes this value once, at build time. The click lambda reads the proxy
			// again when clicked, so a click flips whatever the option is at that moment, not this
			// snapshot.
			bool showTrades = viewModel.ChartConfigurationOptionsEventProxy.ShowTrades;
			ToolStripMenuItem_WithClickCleanup showHideTradesMenu = CreateToggleMenu(
				modulePlugin, viewModel,
				GetDisplayName(UIOperations.ShowTrades),
				showTrades,
				(s, e) =>
				{
					bool currentValue = viewModel.ChartConfigurationOptionsEventProxy.ShowTrades;
					viewModel.ChartConfigurationOptionsEventProxy.ShowTrades = !currentValue;
				});
			showHideTradesMenu.Image = GetChartOperationIcon(UIOperations.ShowTrades);

			bool showOpenOrders = viewModel.ChartConfigurationOptionsEventProxy.ShowOpenOrders;
			ToolStripMenuItem_WithClickCleanup showHideOpenOrdersMenu = CreateToggleMenu(
				modulePlugin, viewModel,
				GetDisplayName(UIOperations.ShowOpenOrders),
				showOpenOrders,
				(s, e) =>
				{
					bool currentValue = viewModel.ChartConfigurationOptionsEventProxy.ShowOpenOrders;
					viewModel.ChartConfigurationOptionsEventProxy.ShowOpenOrders = !currentValue;
				});
			showHideOpenOrdersMenu.Image = GetChartOperationIcon(UIOperations.ShowOpenOrders);

			bool showToolbar = viewModel.ChartConfigurationOptionsEventProxy.ShowToolbar;
			ToolStripMenuItem_WithClickCleanup showHideToolbarMenu = CreateToggleMenu(
				modulePlugin, viewModel,
				GetDisplayName(UIOperations.ShowToolbar),
				showToolbar,
				(s, e) =>
				{
					bool currentValue = viewModel.ChartConfigurationOptionsEventProxy.ShowToolbar;
					viewModel.ChartConfigurationOptionsEventProxy.ShowToolbar = !currentValue;
				});
			showHideToolbarMenu.Image = GetChartOperationIcon(UIOperations.ShowToolbar);

			bool showInfoBox = viewModel.ChartConfigurationOptionsEventProxy.InfoBoxVisible;
			ToolStripMenuItem_WithClickCleanup showHideInfoBoxMenu = CreateToggleMenu(
				modulePlugin, viewModel,
				GetDisplayName(UIOperations.ShowInfoBox),
				showInfoBox,
				(s, e) =>
				{
					bool currentValue = viewModel.ChartConfigurationOptionsEventProxy.InfoBoxVisible;
					viewModel.ChartConfigurationOptionsEventProxy.InfoBoxVisible = !currentValue;
				});
			showHideInfoBoxMenu.Image = GetChartOperationIcon(UIOperations.ShowInfoBox);


			// This item's label comes straight from Strings rather than from GetDisplayName, and
			// its icon is the ShowSpotPrice operation's icon.
			bool showCurrentPriceLine = viewModel.ChartConfigurationOptionsEventProxy.ShowCurrentPriceLine;
			ToolStripMenuItem_WithClickCleanup showHideCurrentPriceLineMenu = CreateToggleMenu(
				modulePlugin, viewModel,
				Strings.UIOperations_ShowCurrentPrice,
				showCurrentPriceLine,
				(s, e) =>
				{
					bool currentValue = viewModel.ChartConfigurationOptionsEventProxy.ShowCurrentPriceLine;
					viewModel.ChartConfigurationOptionsEventProxy.ShowCurrentPriceLine = !currentValue;
				});
			showHideCurrentPriceLineMenu.Image = GetChartOperationIcon(UIOperations.ShowSpotPrice);

			bool logarithmicPrices = viewModel.ChartConfigurationOptionsEventProxy.LogarithmicPrices;
			ToolStripMenuItem_WithClickCleanup logarithmicPricesMenu = CreateToggleMenu(
				modulePlugin, viewModel,
				GetDisplayName(UIOperations.LogarithmicPrices),
				logarithmicPrices,
				(s, e) =>
				{
					bool currentValue = viewModel.ChartConfigurationOptionsEventProxy.LogarithmicPrices;
					viewModel.ChartConfigurationOptionsEventProxy.LogarithmicPrices = !currentValue;
				});
			logarithmicPricesMenu.Image = GetChartOperationIcon(UIOperations.LogarithmicPrices);

			ToolStripMenuItem_WithClickCleanup printMenu = CreatePrintingMenu(modulePlugin, viewModel);


			ToolStripMenuItem_WithClickCleanup configurationWindowMenu = CreateCommandMenu(
				modulePlugin,
				viewModel,
				GetDisplayName(UIOperations.ShowConfigurationWindow),
				viewModel.ShowConfigurationWindowCommand);
			configurationWindowMenu.Image = GetChartOperationIcon(UIOperations.ShowConfigurationWindow);

			// The two separators split the items into three groups: the trade and order overlays,
			// the display options, and the print submenu with the configuration window.
			var settingsMenu = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenu_Settings);
			settingsMenu.DropDownItems.AddRange(new ToolStripItem[] {
				showHideTradesMenu,
				showHideOpenOrdersMenu,
				new ToolStripSeparator(),
				showHideToolbarMenu,
				showHideInfoBoxMenu,
				showHideCurrentPriceLineMenu,
				logarithmicPricesMenu,
				new ToolStripSeparator(),
				printMenu,
				configurationWindowMenu
			});

			return settingsMenu;
		}

		/// <summary>
		/// Builds the print submenu. Its items appear as print, preview, save, copy, clone, which
		/// differs from the order in which they are created below.
		/// </summary>
		static ToolStripMenuItem_WithClickCleanup CreatePrintingMenu(ModulePlugIn modulePlugin, ChartViewModel viewModel)
		{
			var saveMenu = CreateCommandMenu(modulePlugin, viewModel, GetDisplayName(UIOperations.SaveChart), viewModel.SaveChartCommand);
			saveMenu.Image = GetChartOperationIcon(UIOperations.SaveChart);

			var copyMenu = CreateCommandMenu(modulePlugin, viewModel, GetDisplayName(UIOperations.CopyChart), viewModel.CopyChartCommand);
			copyMenu.Image = GetChartOperationIcon(UIOperations.CopyChart);

			var printMenu = CreateCommandMenu(modulePlugin, viewModel, GetDisplayName(UIOperations.PrintChart), viewModel.PrintChartCommand);
			printMenu.Image = GetChartOperationIcon(UIOperations.PrintChart);
			// Print stays enabled only if its command's CanExecute was true and no print is
			// running. For example, CanExecute true with Printing true gives false.
			printMenu.Enabled &= !viewModel.Printing;

			var printpreviewMenu = CreateCommandMenu(modulePlugin, viewModel, Strings.UIOperations_PrintPreviewChart, viewModel.PrintPreviewChartCommand);
			printpreviewMenu.Image = GetChartOperationIcon(UIOperations.PrintPreviewChart);
			// Preview's own CanExecute result is overwritten by print's final state, so preview is
			// enabled or disabled by the same two conditions.
			printpreviewMenu.Enabled = printMenu.Enabled;

			var cloneMenu = CreateCommandMenu(modulePlugin, viewModel, GetDisplayName(UIOperations.CloneChart), viewModel.CloneChartCommand);
			cloneMenu.Image = GetChartOperationIcon(UIOperations.CloneChart);

			var printMenuGroup = new ToolStripMenuItem_WithClickCleanup(Strings.UIOperations_PrintChartMenu);
			printMenuGroup.DropDownItems.AddRange(new ToolStripItem[] { printMenu, printpreviewMenu, saveMenu, copyMenu, cloneMenu });
			return printMenuGroup;
		}

		/// <summary>
		/// The caller's handler does the actual toggling. CheckOnClick is left at its default, so
		/// this code does not change the checkmark after a click.
		/// </summary>
		public static ToolStripMenuItem_WithClickCleanup CreateToggleMenu(ModulePlugIn modulePlugin, ChartViewModel viewModel, string menuDisplayName, bool isChecked, EventHandler onClickHandler)
		{
			var menu = new ToolStripMenuItem_WithClickCleanup(menuDisplayName);
			menu.Checked = isChecked;

			menu.Click += (s, e) =>
			{
				try
				{
					onClickHandler.Invoke(s, e);
				}
				catch(Exception ex)
				{
					// Exceptions that Util.IsCriticalException flags propagate out of the click.
					// Any other failure is logged with the item's label and shown as a generic
					// warning, so it does not escape the Click event.
					if (Util.IsCriticalException(ex)) throw;
					ClientStation.Log.Error(string.Format("Chart2Module: Error processing toggle menu action '{0}'.", menuDisplayName), ex);
					UIMessageUtils.ShowMessage(modulePlugin, Strings.ChartErrorType_UnhandledError, UIMessageUtils.MessageType.Warning);
				}
			};

			return menu;
		}

		/// <summary>
		/// Enabled reflects CanExecute(null) at build time only and is not updated later. The
		/// command is always executed with a null parameter.
		/// </summary>
		public static ToolStripMenuItem_WithClickCleanup CreateCommandMenu(ModulePlugIn modulePlugin, ChartViewModel viewModel, string menuDisplayName, ICommand command)
		{
			var menu = new ToolStripMenuItem_WithClickCleanup(menuDisplayName);
			menu.Enabled = command.CanExecute(null);

			menu.Click += (s, e) =>
			{
				try
				{
					command.Execute(null);
				}
				catch(Exception ex)
				{
					if (Util.IsCriticalException(ex)) throw;
					ClientStation.Log.Error(string.Format("Chart2Module: Error processing command menu action '{0}'.", menuDisplayName), ex);
					UIMessageUtils.ShowMessage(modulePlugin, Strings.ChartErrorType_UnhandledError, UIMessageUtils.MessageType.Warning);
				}
			};

			return menu;
		}

		private static string GetDisplayName(string operationName)
		{
			return UIOperations.GetChartOperation(operationName).GetDisplayName();
		}

		private static Image GetChartOperationIcon(string operationName)
		{
			return GetChartIcon(UIOperations.GetChartOperation(operationName).IconUri);
		}

		/// <summary>
		/// Returns immediately if the cache holds any entry at all. So a second call, or a call
		/// made after GetChartIcon has cached even one icon, loads nothing.
		/// </summary>
		internal static void CacheChartIcons()
		{
			if (s_iconCache.Count > 0)
				return;
			// Reads the invariant-culture resource set, creating it if needed and allowing parent
			// fallback. It decodes each entry whose key ends in "png" and skips all other entries.
			using(var resources = GetResourceManager().GetResourceSet(CultureInfo.InvariantCulture, true, true))
			{
				foreach (DictionaryEntry resource in resources)
				{
					if (resource.Key is string key && key.EndsWith("png"))
						s_iconCache[key] = ImageFromResourceStream(resource.Value as Stream);
				}
			}
		}

		/// <summary>
		/// GDI+ needs the source stream to stay open for the Image's lifetime. The resource stream
		/// is therefore copied into a MemoryStream that the returned Image keeps, which lets
		/// callers dispose the original stream.
		/// </summary>
		private static Image ImageFromResourceStream(Stream stream)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			return Image.FromStream(ms);
		}

		/// <summary>
		/// The uri is lowercased before lookup, so differently cased URIs share one cache entry. A
		/// missing resource returns null and is not cached, so later calls look it up again.
		/// </summary>
		private static Image GetChartIcon(string uri)
		{
			uri = uri.ToLower(CultureInfo.InvariantCulture);
			if (s_iconCache.TryGetValue(uri, out Image image))
				return image;

			using(var stream = GetResourceManager().GetObject(uri) as Stream)
			{
				if (stream == null)
					return null;
				image = ImageFromResourceStream(stream);
				s_iconCache[uri] = image;
				return image;
			}
		}

		/// <summary>
		/// Creates a new ResourceManager on every call, pointing at the chart control assembly's
		/// compiled resources named "&lt;assembly name&gt;.g".
		/// </summary>
		private static ResourceManager GetResourceManager()
		{
			var chartAssembly = Assembly.GetAssembly(typeof(ChartControl));
			return new ResourceManager(chartAssembly.GetName().Name + ".g", chartAssembly);
		}
	}
}
