using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
	/// <summary>
	/// A GridViewGroupHeaderStyle embellishes a GridViewStyle with additional information that's unique to configuring
	/// the look and feel of group headers.
	/// </summary>
	public class GridViewGroupHeaderStyle : GridViewStyle
	{
		/// <summary>
		/// A border style created here belongs to this header style alone, so changing it does not
		/// affect other group header styles.
		/// </summary>
		public GridViewGroupHeaderStyle()
		{
			// Have our own instance of the border style so that it's unique per instance of group header style
			BorderStyle = new GridViewBorderStyle();
		}

		/// <summary>
		/// The background color used when painting the group header in the cell's background. 
		/// </summary>
		public Color GradientBackColor
		{
			get { return (Color) GetProperty(StyleProperty.GradientBackColor); }
			set { SetProperty(StyleProperty.GradientBackColor, value); }
		}

		public GroupHeaderType HeaderType
		{
			get { return (GroupHeaderType) GetProperty(StyleProperty.GroupHeaderType); }
			set { SetProperty(StyleProperty.GroupHeaderType, value); }
		}

		[DefaultValue(ImageScalingMode.NotSet)]
		public ImageScalingMode ImageScalingMode
		{
			get { return (ImageScalingMode) GetProperty(StyleProperty.ImageScalingMode); }
			set { SetProperty(StyleProperty.ImageScalingMode, value); }
		}

		[DefaultValue(null)]
		public Image Image
		{
			get { return (Image) GetProperty(StyleProperty.Image); }
			set { SetProperty(StyleProperty.Image, value); }
		}

		public DataGridViewContentAlignment ImageAlignment
		{
			get { return (DataGridViewContentAlignment) GetProperty(StyleProperty.ImageAlignment); }
			set { SetProperty(StyleProperty.ImageAlignment, value); }
		}

		public new GridViewBorderStyle BorderStyle
		{
			get { return (GridViewBorderStyle) GetProperty(StyleProperty.BorderStyle); }
			set { SetProperty(StyleProperty.BorderStyle, value); }
		}

		[Browsable(false)]
		[DefaultValue(null)]
		public IGroupHeaderRowRenderer HeaderRowRenderer
		{
			// The renderer saved with the setter is used only for header types other than the
			// three built-in ones.
			get
			{
				// Built-in header types share one renderer instance per AppDomain; other types use the renderer
				// saved in the style property dictionary
				switch (HeaderType)
				{
					case GroupHeaderType.FullWidth:
						return s_fullWidthRowRenderer;

					case GroupHeaderType.Indented:
						return s_indentedRowRenderer;

					case GroupHeaderType.SummaryData:
						// SummaryData headers share the indented renderer.
						return s_indentedRowRenderer;

					default:
						return (IGroupHeaderRowRenderer) GetProperty(StyleProperty.GroupHeaderRowRenderer);
				}
			}
			set { SetProperty(StyleProperty.GroupHeaderRowRenderer, value); }
		}

		private static IGroupHeaderRowRenderer s_fullWidthRowRenderer = new FullWidthGroupHeaderRowRenderer();
		private static IGroupHeaderRowRenderer s_indentedRowRenderer = new IndentedGroupHeaderRowRenderer();

		/// <summary>
		/// Every header type except CustomDrawnFullWidth shows the indented expander tree, which
		/// also decides whether clicks in the expand column count as hits.
		/// </summary>
		public bool UsesIndentedExpandCollapseTree
		{
			get { return HeaderType != GroupHeaderType.CustomDrawnFullWidth; }
		}
	}
}
