// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: what
// the chart draws besides its series (annotations), and the data behind it (bars, open orders, positions).

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.NETChart.ChartDataFeed;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;

namespace Dalneza.FrontEnd.NETChart.ChartDrawingToolkit.Figures
{
	/// <summary>A horizontal line at a price, drawn by the user.</summary>
	[Serializable]
	public class Annotation
	{
		internal Guid _id = Guid.NewGuid();
		internal double _price;
		internal Color _color;
		internal int _weight;

		internal Annotation Copy()
		{
			Annotation copy = (Annotation)MemberwiseClone();
			copy._id = Guid.NewGuid();
			return copy;
		}
	}

	/// <summary>The annotations of the chart and the module's helpers for drawing prices and instruments.</summary>
	public class DrawingFacadeBase
	{
		public delegate string GetPriceString(string instrument, float price);
		public delegate string GetInstrumentDisplayText(string instrumentName);
		public delegate float GetInstrumentPip(string instrumentSymbol, double currentPrice);
		public delegate Image GetInstrumentImage(InstrumentInfo instrumentInfo);

		private readonly Func<PaneSettings> _pane;
		private readonly Action _changed;

		internal DrawingFacadeBase(Func<PaneSettings> pane, Action changed)
		{
			_pane = pane;
			_changed = changed;
		}

		/// <summary>Tells whether the primary instrument is a future whose prices are written in fractions.</summary>
		public Func<bool> IsSpecialFuturesDelegate { get; set; }

		public bool IsSelected
		{
			get { return Selected != null; }
		}

		internal Annotation Selected { get; set; }

		internal IEnumerable<Annotation> Annotations
		{
			get { return _pane()._annotations.Cast<Annotation>(); }
		}

		/// <summary>Puts the selected annotation on the clipboard.</summary>
		public void CopyAnnotation()
		{
			if (Selected != null)
			{
				DataObject data = new DataObject();
				data.SetData(DataFormats.GetFormat(typeof(Annotation).Name).Name, Selected.Copy());
				Clipboard.SetDataObject(data, true);
			}
		}

		public void PasteAnnotation(Annotation annotation)
		{
			Add(annotation.Copy());
		}

		/// <summary>After the chart was cloned: its annotations get ids of their own.</summary>
		public void OnCloned()
		{
			foreach (Annotation annotation in Annotations)
			{
				annotation._id = Guid.NewGuid();
			}
		}

		internal void Add(Annotation annotation)
		{
			_pane()._annotations.Add(annotation);
			Selected = annotation;
			_changed();
		}

		internal void DeleteSelected()
		{
			_pane()._annotations.Remove(Selected);
			Selected = null;
			_changed();
		}
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartInterfaces
{
	/// <summary>The bars of one instrument at the chart's time scale.</summary>
	public class InstrumentView
	{
		internal InstrumentView(InstrumentInfo instrument)
		{
			Instrument = instrument;
			Bars = new List<Bar>();
		}

		internal InstrumentInfo Instrument { get; private set; }

		internal List<Bar> Bars { get; set; }

		/// <summary>Whether the bars are a day or longer.</summary>
		public bool EOD { get; internal set; }
	}

	/// <summary>The chart's data: the primary instrument's bars and the open orders and positions to draw.</summary>
	public class DataSourceFacade
	{
		internal DataSourceFacade(Action changed)
		{
			OpenOrderTable = new OpenOrdersTable(false);
			OpenPositionTable = new OpenPositionTable(false);
			OpenOrderTable.Refreshed += (sender, e) => changed();
			OpenPositionTable.Refreshed += (sender, e) => changed();
			PrimaryInstrumentView = new InstrumentView(null);
		}

		public OpenOrdersTable OpenOrderTable { get; private set; }

		public OpenPositionTable OpenPositionTable { get; private set; }

		public InstrumentView PrimaryInstrumentView { get; internal set; }
	}
}
