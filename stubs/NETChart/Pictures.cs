// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// image lists a module fills for the chart's menus, and the images a module places on the chart.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.NETChart.ChartControl.ConfigurationDialog.Controls
{
	/// <summary>
	/// The chart's images, one list per menu; an image's position in a list is its command's position in the
	/// command's enum.
	/// </summary>
	public class PictureManager
	{
		public enum DrawingImages
		{
			Auction_Order,
			SpreadIcon,
			SpreadMultilegIcon,
			SpreadMultilegLegsSpecificIcon,
			StockIcon,
			IndexIcon,
			IndexNotCalculatedIcon,
			OptionIcon
		}

		public enum TradePicture
		{
			BID,
			OFFER,
			PlaceOrder,
			OpenOrder,
			CancelOrder,
			CreateOrder
		}

		public enum CustomToolbarManagerButtons
		{
		}

		public enum CustomToolbarIcons
		{
		}

		private static readonly PictureManager s_instance = new PictureManager();
		private readonly List<string> _missedImages = new List<string>();

		private PictureManager()
		{
			ImagesForChart = new ImageList();
			ImagesForEdit = new ImageList();
			ImagesForView = new ImageList();
			ImagesForChartTypes = new ImageList();
			ImagesForStudies = new ImageList();
			ImagesForAnnotations = new ImageList();
			ImagesForSettings = new ImageList();
			ImagesForToolBar = new ImageList();
			ImagesForGrid = new ImageList();
			ImagesForDrawing = new ImageList();
			ImagesForTrade = new ImageList();
			ImagesForCustomToolbarManager = new ImageList();
			ImagesForCustomToolbar = new ImageList();
		}

		public static PictureManager Instance
		{
			get { return s_instance; }
		}

		/// <summary>Set by the module once it has filled the lists.</summary>
		public static bool Cs2ResourcesLoaded { get; set; }

		public ImageList ImagesForChart { get; private set; }
		public ImageList ImagesForEdit { get; private set; }
		public ImageList ImagesForView { get; private set; }
		public ImageList ImagesForChartTypes { get; private set; }
		public ImageList ImagesForStudies { get; private set; }
		public ImageList ImagesForAnnotations { get; private set; }
		public ImageList ImagesForSettings { get; private set; }
		public ImageList ImagesForToolBar { get; private set; }
		public ImageList ImagesForGrid { get; private set; }
		public ImageList ImagesForDrawing { get; private set; }
		public ImageList ImagesForTrade { get; private set; }
		public ImageList ImagesForCustomToolbarManager { get; private set; }
		public ImageList ImagesForCustomToolbar { get; private set; }

		/// <summary>Notes an image the module had none for.</summary>
		public void SetMissedImage(string name)
		{
			lock (_missedImages)
			{
				_missedImages.Add(name);
			}
		}

		/// <summary>The image at the position of the enum value in its list, or none.</summary>
		internal static Image Get(ImageList list, Enum value)
		{
			int index = Array.IndexOf(Enum.GetValues(value.GetType()), value);
			return index >= 0 && index < list.Images.Count ? list.Images[index] : null;
		}
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartControl.Pictures
{
	/// <summary>An image placed on the chart at a time and price.</summary>
	public class Mark
	{
		public DateTime Time { get; set; }
		public double Price { get; set; }
		public Image Image { get; set; }
	}
}
