// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// chart's pane: drawing with GDI+, the mouse and keys, and the pane's context menu.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Menus;
using Dalneza.FrontEnd.NETChart.ChartControl.Pictures;
using Dalneza.FrontEnd.NETChart.ChartControl.Settings;
using Dalneza.FrontEnd.NETChart.ChartDataFeed;
using Dalneza.FrontEnd.NETChart.ChartDrawingToolkit.Figures;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;

namespace Dalneza.FrontEnd.NETChart.ChartControl
{
	public partial class ChartControl
	{
		private const int AxisWidth = 72;
		private const int TimeAxisHeight = 18;
		private const int HitDistance = 4;

		/// <summary>The pane: it draws through the chart and passes mouse and keys to it.</summary>
		private sealed class PlotArea : Control
		{
			private readonly ChartControl _chart;

			internal PlotArea(ChartControl chart)
			{
				_chart = chart;
				SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
				TabStop = true;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				_chart.PaintChart(e.Graphics, ClientSize);
			}

			protected override bool IsInputKey(Keys keyData)
			{
				return (keyData & Keys.KeyCode) == Keys.Left || (keyData & Keys.KeyCode) == Keys.Right || base.IsInputKey(keyData);
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);
				_chart.OnPlotKeyDown(e);
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown(e);
				Focus();
				_chart.OnPlotMouseDown(e);
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);
				_chart.OnPlotMouseMove(e);
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				base.OnMouseUp(e);
				_chart._dragStart = null;
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				_chart._mouse = null;
				Invalidate();
			}

			protected override void OnMouseWheel(MouseEventArgs e)
			{
				base.OnMouseWheel(e);
				_chart.SetInitialPointsNumber(e.Delta > 0 ? _chart._pointsCount * 4 / 5 : _chart._pointsCount * 5 / 4 + 1);
			}

			protected override void OnResize(EventArgs e)
			{
				base.OnResize(e);
				if (_chart != null && _chart._settings.options.GeneralSettings.AutoSize && Width > AxisWidth)
				{
					_chart.SetInitialPointsNumber();
				}
			}
		}

		/// <summary>Where the visible bars and prices are on the pane.</summary>
		private sealed class Layout
		{
			internal Rectangle Plot;
			internal List<Bar> Bars;
			internal int First;
			internal int Last;
			internal float Step;
			internal double Min;
			internal double Max;
			internal bool Log;

			internal float X(int index)
			{
				return Plot.Right - (Last - index + 0.5f) * Step;
			}

			internal float Y(double price)
			{
				double position = Log ? (Math.Log(price) - Math.Log(Min)) / (Math.Log(Max) - Math.Log(Min)) : (price - Min) / (Max - Min);
				return Plot.Bottom - (float)(position * Plot.Height);
			}

			internal double Price(float y)
			{
				double position = (Plot.Bottom - y) / Plot.Height;
				return Log ? Math.Exp(Math.Log(Min) + position * (Math.Log(Max) - Math.Log(Min))) : Min + position * (Max - Min);
			}

			internal int Index(float x)
			{
				return Math.Max(First, Math.Min(Last, Last - (int)Math.Floor((Plot.Right - x) / Step)));
			}
		}

		private Layout _layout;

		internal void PaintChart(Graphics graphics, Size size)
		{
			GeneralSettings settings = Settings;
			Font font = settings.TextFont ?? Font;
			graphics.Clear(settings.BackColor);
			Rectangle plot = new Rectangle(0, 0, Math.Max(1, size.Width - AxisWidth), Math.Max(1, size.Height - TimeAxisHeight));
			using (Brush axisBrush = new SolidBrush(settings._axisBg))
			using (Pen axisPen = new Pen(settings._axisLineColor))
			{
				graphics.FillRectangle(axisBrush, plot.Right, 0, AxisWidth, size.Height);
				graphics.FillRectangle(axisBrush, 0, plot.Bottom, plot.Width, TimeAxisHeight);
				graphics.DrawLine(axisPen, plot.Right, 0, plot.Right, plot.Bottom);
				graphics.DrawLine(axisPen, 0, plot.Bottom, plot.Right, plot.Bottom);
			}
			List<Bar> bars = _hidden ? new List<Bar>() : PrimaryView.Bars;
			_layout = null;
			if (bars.Count == 0 || Primary == null)
			{
				using (Brush textBrush = new SolidBrush(settings.TextColor))
				{
					string text = _message ?? Strings.GetString(_blocked ? "Blocked" : "Loading");
					SizeF textSize = graphics.MeasureString(text, font);
					graphics.DrawString(text, font, textBrush, (plot.Width - textSize.Width) / 2, (plot.Height - textSize.Height) / 2);
				}
				return;
			}

			Layout layout = new Layout { Plot = plot, Bars = bars, Log = Commands.IsChecked(ViewMenuCommands.View_LogarithmicPrices) };
			layout.Last = Math.Max(0, bars.Count - 1 - Math.Min(_scroll, bars.Count - 1));
			layout.First = Math.Max(0, layout.Last - _pointsCount + 1);
			layout.Step = plot.Width / (float)_pointsCount;
			List<KeyValuePair<ChartItemSettings, double[]>> series = Series(bars);
			IEnumerable<double> prices = Enumerable.Range(layout.First, layout.Last - layout.First + 1).SelectMany(i => new[] { bars[i].High, bars[i].Low }
				.Concat(series.Select(s => s.Value[i]).Where(v => !double.IsNaN(v))));
			layout.Min = prices.Min();
			layout.Max = prices.Max();
			double padding = Math.Max((layout.Max - layout.Min) * 0.05, Math.Abs(layout.Max) * 0.0005 + 1e-9);
			layout.Min -= padding;
			layout.Max += padding;
			layout.Log &= layout.Min > 0;
			_layout = layout;

			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			PaintGrid(graphics, layout, font);
			PaintSeries(graphics, layout, series);
			PaintOrdersAndPositions(graphics, layout, font);
			foreach (Annotation annotation in ChartManager.DrawingFacade.Annotations)
			{
				bool selected = annotation == ChartManager.DrawingFacade.Selected;
				using (Pen pen = new Pen(selected ? _settings.options.HighlightColor : annotation._color, annotation._weight + (selected ? 1 : 0)))
				{
					graphics.DrawLine(pen, plot.Left, layout.Y(annotation._price), plot.Right, layout.Y(annotation._price));
				}
			}
			foreach (Mark mark in Marks ?? new Mark[0])
			{
				int index = bars.FindIndex(bar => bar.Time + _settings.options.TimeZone.TimeZoneOffset >= mark.Time);
				if (mark.Image != null && index >= layout.First && index <= layout.Last)
				{
					graphics.DrawImage(mark.Image, layout.X(index) - mark.Image.Width / 2f, layout.Y(mark.Price) - mark.Image.Height / 2f);
				}
			}
			if (settings.AdditionalLine.IsEnabled)
			{
				PaintPriceLine(graphics, layout, bars[bars.Count - 1].Close, settings.AdditionalLine.Color, settings.AdditionalLine.DashStyle, settings.LastPriceBg, font);
			}
			PaintCursor(graphics, layout, font);
		}

		/// <summary>Each instrument's closes (comparatives scaled to the primary at the comparative point) and each study's values, by bar of the primary.</summary>
		private List<KeyValuePair<ChartItemSettings, double[]>> Series(List<Bar> bars)
		{
			List<KeyValuePair<ChartItemSettings, double[]>> series = new List<KeyValuePair<ChartItemSettings, double[]>>();
			double[] closes = bars.Select(bar => bar.Close).ToArray();
			int reference = Math.Max(0, bars.FindIndex(bar => bar.Time >= _settings.Pane.ComparativePointTime - _settings.options.TimeZone.TimeZoneOffset));
			foreach (ChartItemSettings item in _settings.Pane._chartItemSettings)
			{
				InstrumentInfo instrument = item._baseInfo as InstrumentInfo;
				StudyInfo study = item._baseInfo as StudyInfo;
				double[] values = Enumerable.Repeat(double.NaN, bars.Count).ToArray();
				if (instrument != null && !instrument.IsPrimary)
				{
					Dictionary<DateTime, double> comparative = View(instrument).Bars.GroupBy(bar => bar.Time).ToDictionary(g => g.Key, g => g.First().Close);
					double referenceClose;
					if (comparative.TryGetValue(bars[reference].Time, out referenceClose) || comparative.Count > 0 && (referenceClose = comparative.Values.First()) != 0)
					{
						for (int i = 0; i < bars.Count; i++)
						{
							double close;
							values[i] = comparative.TryGetValue(bars[i].Time, out close) ? close * closes[reference] / referenceClose : double.NaN;
						}
					}
				}
				else if (study != null)
				{
					int period = study.Study == Studies.BOLL ? study._average : study._period;
					for (int i = period - 1; i < bars.Count - study._shift && period > 0; i++)
					{
						double mean = 0;
						for (int j = i - period + 1; j <= i; j++)
						{
							mean += closes[j];
						}
						mean /= period;
						values[i + study._shift] = mean;
					}
				}
				else
				{
					continue;
				}
				series.Add(new KeyValuePair<ChartItemSettings, double[]>(item, values));
				if (study != null && study.Study == Studies.BOLL)
				{
					double[] upper = Enumerable.Repeat(double.NaN, bars.Count).ToArray();
					double[] lower = Enumerable.Repeat(double.NaN, bars.Count).ToArray();
					for (int i = 0; i < bars.Count; i++)
					{
						if (!double.IsNaN(values[i]) && i - study._shift - study._average + 1 >= 0)
						{
							int end = i - study._shift;
							double deviation = Math.Sqrt(Enumerable.Range(end - study._average + 1, study._average).Average(j => (closes[j] - values[i]) * (closes[j] - values[i])));
							upper[i] = values[i] + study._deviation * deviation;
							lower[i] = values[i] - study._deviation * deviation;
						}
					}
					series.Add(new KeyValuePair<ChartItemSettings, double[]>(item, upper));
					series.Add(new KeyValuePair<ChartItemSettings, double[]>(item, lower));
				}
			}
			return series;
		}

		private void PaintGrid(Graphics graphics, Layout layout, Font font)
		{
			GeneralSettings settings = Settings;
			Grids grid = Commands.Grid;
			using (Pen pen = new Pen(settings.GridColor, Math.Max(1, settings.GridWeight)) { DashStyle = grid == Grids.Grid_Dotted ? DashStyle.Dot : settings.TypeLine })
			using (Brush textBrush = new SolidBrush(settings._axisTextColor))
			{
				for (int line = 0; line <= 5; line++)
				{
					float y = layout.Plot.Top + layout.Plot.Height * line / 5f;
					if (grid != Grids.Grid_NoLine1)
					{
						graphics.DrawLine(pen, layout.Plot.Left, y, layout.Plot.Right, y);
					}
					graphics.DrawString(FormatPrice(layout.Price(y)), font, textBrush, layout.Plot.Right + 3, Math.Min(y, layout.Plot.Bottom - font.Height) - (line == 0 ? 0 : font.Height / 2f));
				}
				int every = Math.Max(1, (int)(110 / layout.Step));
				string format = TimeScale >= 1440 ? "dd MMM yy" : "dd MMM HH:mm";
				for (int i = layout.Last; i >= layout.First; i -= every)
				{
					float x = layout.X(i);
					if (grid != Grids.Grid_NoLine1)
					{
						graphics.DrawLine(pen, x, layout.Plot.Top, x, layout.Plot.Bottom);
					}
					string text = (layout.Bars[i].Time + _settings.options.TimeZone.TimeZoneOffset).ToString(format, CultureInfo.InvariantCulture);
					graphics.DrawString(text, font, textBrush, x - graphics.MeasureString(text, font).Width / 2, layout.Plot.Bottom + 2);
				}
			}
		}

		private void PaintSeries(Graphics graphics, Layout layout, List<KeyValuePair<ChartItemSettings, double[]>> series)
		{
			ChartItemSettings primaryItem = _settings.Pane._chartItemSettings.Cast<ChartItemSettings>().First(item => item._baseInfo == Primary);
			DrawingInfo drawing = primaryItem._drawingInfo;
			float halfWidth = Math.Max(1, layout.Step * 0.35f);
			for (int i = layout.First; i <= layout.Last && Settings._chartType != ChartType.LineClosed && Settings._chartType != ChartType.BBA; i++)
			{
				Bar bar = layout.Bars[i];
				bool up = bar.Close >= bar.Open;
				float x = layout.X(i);
				if (Settings._chartType == ChartType.Candles)
				{
					using (Pen shadow = new Pen(up ? drawing._upShadowColor : drawing._downShadowColor))
					using (Brush body = new SolidBrush(up ? drawing._upOutlineColor : drawing._downOutlineColor))
					{
						graphics.DrawLine(shadow, x, layout.Y(bar.High), x, layout.Y(bar.Low));
						float top = layout.Y(Math.Max(bar.Open, bar.Close));
						graphics.FillRectangle(body, x - halfWidth, top, halfWidth * 2, Math.Max(1, layout.Y(Math.Min(bar.Open, bar.Close)) - top));
					}
				}
				else
				{
					using (Pen pen = new Pen(up ? drawing._upOutlineColor : drawing._downOutlineColor, drawing._weight))
					{
						graphics.DrawLine(pen, x, layout.Y(bar.High), x, layout.Y(bar.Low));
						graphics.DrawLine(pen, x - halfWidth, layout.Y(bar.Open), x, layout.Y(bar.Open));
						graphics.DrawLine(pen, x, layout.Y(bar.Close), x + halfWidth, layout.Y(bar.Close));
					}
				}
			}
			if (Settings._chartType == ChartType.LineClosed || Settings._chartType == ChartType.BBA)
			{
				PaintLine(graphics, layout, layout.Bars.Select(bar => bar.Close).ToArray(), drawing._firstLineColor, drawing._weight);
			}
			foreach (KeyValuePair<ChartItemSettings, double[]> line in series)
			{
				DrawingInfo lineDrawing = line.Key._drawingInfo;
				bool band = line.Key._baseInfo is StudyInfo && ((StudyInfo)line.Key._baseInfo).Study == Studies.BOLL;
				Color color = line.Key._baseInfo is InstrumentInfo ? lineDrawing._firstLineColor : band && line.Value != series.First(s => s.Key == line.Key).Value ? lineDrawing._secondLineColor : band ? lineDrawing._firstLineColor : lineDrawing._mainColor;
				PaintLine(graphics, layout, line.Value, color, lineDrawing._weight);
			}
		}

		private static void PaintLine(Graphics graphics, Layout layout, double[] values, Color color, int weight)
		{
			List<PointF> points = new List<PointF>();
			using (Pen pen = new Pen(color, Math.Max(1, weight)))
			{
				for (int i = layout.First; i <= layout.Last + 1; i++)
				{
					if (i <= layout.Last && !double.IsNaN(values[i]))
					{
						points.Add(new PointF(layout.X(i), layout.Y(values[i])));
					}
					else if (points.Count > 0)
					{
						if (points.Count > 1)
						{
							graphics.DrawLines(pen, points.ToArray());
						}
						points.Clear();
					}
				}
			}
		}

		private void PaintOrdersAndPositions(Graphics graphics, Layout layout, Font font)
		{
			if (Commands.IsChecked(ViewMenuCommands.View_ShowOpenOrders))
			{
				foreach (OpenOrder order in Rows<OpenOrder>(ChartManager.DataSourceFacade.OpenOrderTable))
				{
					string text = (order.IsBuy ? "Buy " : "Sell ") + order.Amount.ToString("#,0.##", CultureInfo.CurrentCulture) + " #" + order.OrderID;
					PaintPriceLine(graphics, layout, order.Price, order.IsBuy ? Color.RoyalBlue : Color.Firebrick, DashStyle.Dash, Settings.BackColor, font, text);
				}
			}
			if (Commands.IsChecked(ViewMenuCommands.View_ShowTrades))
			{
				foreach (OpenPosition position in Rows<OpenPosition>(ChartManager.DataSourceFacade.OpenPositionTable))
				{
					string text = (position.IsBuy ? "Long " : "Short ") + position.Amount.ToString("#,0.##", CultureInfo.CurrentCulture) + " #" + position.ID;
					PaintPriceLine(graphics, layout, position.Price, position.IsBuy ? Color.SeaGreen : Color.DarkOrange, DashStyle.Solid, Settings.BackColor, font, text);
				}
			}
		}

		/// <summary>The rows for the primary instrument, copied under the table's lock (the module fills the tables from other threads).</summary>
		private List<T> Rows<T>(DataTable table) where T : DataRow
		{
			lock (table)
			{
				return table.Rows.Cast<T>().Where(row => string.Equals((string)row["Instrument"], Primary.Symbol, table.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)).ToList();
			}
		}

		private void PaintPriceLine(Graphics graphics, Layout layout, double price, Color color, DashStyle dashStyle, Color labelBack, Font font, string text = null)
		{
			float y = layout.Y(price);
			if (y < layout.Plot.Top || y > layout.Plot.Bottom)
			{
				return;
			}
			using (Pen pen = new Pen(color) { DashStyle = dashStyle })
			using (Brush back = new SolidBrush(labelBack))
			using (Brush textBrush = new SolidBrush(color))
			{
				graphics.DrawLine(pen, layout.Plot.Left, y, layout.Plot.Right, y);
				graphics.FillRectangle(back, layout.Plot.Right + 1, y - font.Height / 2f, AxisWidth - 1, font.Height);
				graphics.DrawString(FormatPrice(price), font, textBrush, layout.Plot.Right + 3, y - font.Height / 2f);
				if (text != null)
				{
					graphics.DrawString(text, font, textBrush, layout.Plot.Left + 4, y - font.Height - 1);
				}
			}
		}

		/// <summary>The crosshair at the mouse (on the bar's close unless free form) and the bar's values in the corner.</summary>
		private void PaintCursor(Graphics graphics, Layout layout, Font font)
		{
			int index = _mouse.HasValue && layout.Plot.Contains(_mouse.Value) ? layout.Index(_mouse.Value.X) : layout.Last;
			Bar bar = layout.Bars[index];
			if (_mouse.HasValue && layout.Plot.Contains(_mouse.Value))
			{
				float x = Commands.IsChecked(ViewMenuCommands.View_FreeFormCrosshairs) ? _mouse.Value.X : layout.X(index);
				float y = Commands.IsChecked(ViewMenuCommands.View_FreeFormCrosshairs) ? _mouse.Value.Y : layout.Y(bar.Close);
				using (Pen pen = new Pen(_settings.options.HighlightColor) { DashStyle = DashStyle.Dot })
				{
					graphics.DrawLine(pen, layout.Plot.Left, y, layout.Plot.Right, y);
					graphics.DrawLine(pen, x, layout.Plot.Top, x, layout.Plot.Bottom);
				}
			}
			string info = BarText(bar);
			if (Settings.IsDisplayInfo || Commands.IsChecked(ViewMenuCommands.View_StaticInformation))
			{
				Image image = _image != null ? _image(Primary) : null;
				if (image != null)
				{
					graphics.DrawImage(image, 4, 4, 16, 16);
				}
				using (Brush textBrush = new SolidBrush(Settings.TextColor))
				{
					graphics.DrawString(info, font, textBrush, image != null ? 24 : 4, 4);
					int row = 1;
					foreach (ChartItemSettings item in _settings.Pane._chartItemSettings.Cast<ChartItemSettings>().Where(item => item._baseInfo != Primary))
					{
						using (Brush itemBrush = new SolidBrush(item._baseInfo is InstrumentInfo ? item._drawingInfo._firstLineColor : item._drawingInfo._mainColor))
						{
							graphics.DrawString(item._baseInfo is InstrumentInfo ? DisplayText(((InstrumentInfo)item._baseInfo).Symbol) : item._drawingInfo._description, font, itemBrush, 4, 4 + font.Height * row++);
						}
					}
				}
			}
			if (_mouse.HasValue && _toolTip.GetToolTip(_plot) != info)
			{
				_toolTip.SetToolTip(_plot, info);
			}
		}

		private string BarText(Bar bar)
		{
			return DisplayText(Primary.Symbol) + "  " + TimeScaleCaption(TimeScale) + "  "
				+ (bar.Time + _settings.options.TimeZone.TimeZoneOffset).ToString("g", CultureInfo.CurrentCulture)
				+ "  O " + FormatPrice(bar.Open) + "  H " + FormatPrice(bar.High) + "  L " + FormatPrice(bar.Low) + "  C " + FormatPrice(bar.Close);
		}

		private string DisplayText(string symbol)
		{
			return _displayText != null ? _displayText(symbol) : symbol;
		}

		private string FormatPrice(double price)
		{
			if (_priceString != null)
			{
				return _priceString(Primary.Symbol, (float)price);
			}
			float pip = _pip != null ? _pip(Primary.Symbol, price) : 0;
			int decimals = pip > 0 ? Math.Max(0, (int)Math.Ceiling(-Math.Log10(pip))) : 5;
			return price.ToString("F" + decimals, CultureInfo.CurrentCulture);
		}

		#region Mouse and keys

		private void OnPlotMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && _layout != null)
			{
				ChartManager.DrawingFacade.Selected = AnnotationAt(e.Y);
				_dragStart = e.Location;
				_dragScroll = _scroll;
				_plot.Invalidate();
			}
		}

		private void OnPlotMouseMove(MouseEventArgs e)
		{
			_mouse = e.Location;
			if (_dragStart.HasValue && _layout != null && e.Button == MouseButtons.Left)
			{
				ScrollBack(_dragScroll + (int)((e.X - _dragStart.Value.X) / _layout.Step));
			}
			bool hoverTop = e.Y < (_hoverTop ? 40 : 4);
			if (hoverTop != _hoverTop)
			{
				_hoverTop = hoverTop;
				UpdatePanel();
			}
			_plot.Invalidate();
		}

		private void OnPlotKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete && ChartManager.DrawingFacade.IsSelected)
			{
				ChartManager.DrawingFacade.DeleteSelected();
				Raise(ChartModuleEventType.DeleteAnnotationShortcut);
			}
			else if (e.Control && e.KeyCode == Keys.C)
			{
				Raise(ChartModuleEventType.CopyCommand);
			}
			else if (e.Control && e.KeyCode == Keys.V)
			{
				Raise(ChartModuleEventType.PasteCommand);
			}
			else if (e.KeyCode == Keys.PageUp || e.KeyCode == Keys.Left)
			{
				ScrollBack(_scroll + Math.Max(1, _pointsCount / 4));
				Raise(ChartModuleEventType.HistoryUpShortcut);
			}
			else if (e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Right)
			{
				ScrollBack(_scroll - Math.Max(1, _pointsCount / 4));
				Raise(ChartModuleEventType.HistoryDownShortcut);
			}
			else if (!e.Control && (e.KeyCode == Keys.Menu || e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z || e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9))
			{
				Raise(new ChartModuleEventArgs(ChartModuleEventType.QuickSelectionApply) { Key = e.KeyCode, Modifiers = e.Modifiers });
			}
		}

		private Annotation AnnotationAt(int y)
		{
			return _layout == null ? null : ChartManager.DrawingFacade.Annotations.FirstOrDefault(annotation => Math.Abs(_layout.Y(annotation._price) - y) <= HitDistance);
		}

		/// <summary>The pane's menu: what applies to the order, position or annotation under the mouse, then the module's menu.</summary>
		private void PaneContextMenu_Opening(object sender, CancelEventArgs e)
		{
			if (DALNEZAMenu != null)
			{
				DALNEZAMenu.TakeBack();
			}
			_paneContextMenu.Items.Clear();
			Point point = _plot.PointToClient(Cursor.Position);
			if (_layout != null)
			{
				double price = _layout.Price(point.Y);
				OpenOrder order = Rows<OpenOrder>(ChartManager.DataSourceFacade.OpenOrderTable).FirstOrDefault(o => Math.Abs(_layout.Y(o.Price) - point.Y) <= HitDistance);
				OpenPosition position = Rows<OpenPosition>(ChartManager.DataSourceFacade.OpenPositionTable).FirstOrDefault(p => Math.Abs(_layout.Y(p.Price) - point.Y) <= HitDistance);
				Annotation annotation = AnnotationAt(point.Y);
				if (order != null && Commands.IsChecked(ViewMenuCommands.View_ShowOpenOrders))
				{
					ToolStripMenuItem edit = MenuItem("Edit_order", () => Raise(new ChartModuleEventArgs(ChartModuleEventType.EditLimitOrderEvent) { OpenOrder = order, InstrumentInfo = Primary }));
					Raise(new ChartModuleEventArgs(ChartModuleEventType.AssociateOpenOrderEditIcon) { ToolStripMenuItem = edit });
					_paneContextMenu.Items.Add(edit);
					_paneContextMenu.Items.Add(MenuItem("Cancel_order", () => Raise(new ChartModuleEventArgs(ChartModuleEventType.CancelOpenOrderAllEvent) { OpenOrder = order, InstrumentInfo = Primary })));
				}
				if (position != null && Commands.IsChecked(ViewMenuCommands.View_ShowTrades))
				{
					ToolStripMenuItem close = MenuItem("Close_position", () => Raise(new ChartModuleEventArgs(ChartModuleEventType.ClosePositionEvent) { OpenPosition = position, InstrumentInfo = Primary }));
					Raise(new ChartModuleEventArgs(ChartModuleEventType.AssociateClosePositionIcon) { ToolStripMenuItem = close });
					_paneContextMenu.Items.Add(close);
					_paneContextMenu.Items.Add(MenuItem("Edit_position", () => Raise(new ChartModuleEventArgs(ChartModuleEventType.EditClosePositionEvent) { OpenPosition = position, InstrumentInfo = Primary })));
				}
				if (annotation != null)
				{
					_paneContextMenu.Items.Add(MenuItem("Delete_line", () =>
					{
						ChartManager.DrawingFacade.Selected = annotation;
						ChartManager.DrawingFacade.DeleteSelected();
					}));
				}
				_paneContextMenu.Items.Add(MenuItem("Draw_horizontal_line", () => ChartManager.DrawingFacade.Add(new Annotation
				{
					_price = price,
					_color = ChartItemSettingsFactory.AnnotationColor,
					_weight = Math.Max(1, ChartItemSettingsFactory.AnnotationWeight)
				})));
			}
			if (DALNEZAMenu != null && !DALNEZAMenu.LockDalneZaMenu)
			{
				DALNEZAMenu.Lend(_paneContextMenu);
			}
			e.Cancel = _paneContextMenu.Items.Count == 0;
		}

		#endregion
	}
}
