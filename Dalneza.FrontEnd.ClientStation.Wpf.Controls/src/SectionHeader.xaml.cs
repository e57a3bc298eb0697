/*
 * Draws a section header whose text column collapses when there is no text. Setting HeaderText
 * switches that column between a fixed width of 5 and automatic sizing. The divider brush,
 * highlight brush and highlight flag are plain properties whose defaults come from system colors
 * or false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for SectionHeader.xaml
	/// </summary>
	public partial class SectionHeader : UserControl
	{
		#region Constructors

		public SectionHeader()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Plain PropertyMetadata with only a callback, so the default is null and the column keeps
		/// its starting width until text is first set.
		/// </summary>
		public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(
			"HeaderText",
			typeof(string),
			typeof(SectionHeader),
			new PropertyMetadata(OnHeaderTextChanged));

		public string HeaderText { get { return (string)GetValue(HeaderTextProperty); } set { SetValue(HeaderTextProperty, value); } }

		private static void OnHeaderTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var sectionHeader = d as SectionHeader;
			if (sectionHeader != null)
			{
				// Concatenating with "" turns null into an empty string, so both null and "" give
				// the fixed 5-unit column. Any other text, e.g. "Orders", makes the column size to
				// its content.
				if (string.IsNullOrEmpty("" + e.NewValue))
				{
					sectionHeader.headerColumn.Width = new GridLength(5);
				}
				else
				{
					// With GridUnitType.Auto the number 5 has no effect on the width.
					sectionHeader.headerColumn.Width = new GridLength(5, GridUnitType.Auto);
				}
			}
		}

		/// <summary>
		/// This and the next two properties have no change callback; their defaults are read from
		/// SystemColors when the property is registered.
		/// </summary>
		public static readonly DependencyProperty DividerBrushProperty = DependencyProperty.Register(
			"DividerBrush",
			typeof(Brush),
			typeof(SectionHeader),
			new FrameworkPropertyMetadata(SystemColors.WindowTextBrush));

		public Brush DividerBrush { get { return (Brush)GetValue(DividerBrushProperty); } set { SetValue(DividerBrushProperty, value); } }

		public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.Register(
			"HighlightBrush",
			typeof(Brush),
			typeof(SectionHeader),
			new FrameworkPropertyMetadata(SystemColors.HighlightBrush));

		public Brush HighlightBrush { get { return (Brush)GetValue(HighlightBrushProperty); } set { SetValue(HighlightBrushProperty, value); } }

		public static readonly DependencyProperty HighlightEnabledProperty = DependencyProperty.Register(
			"HighlightEnabled",
			typeof(bool),
			typeof(SectionHeader),
			new FrameworkPropertyMetadata() { DefaultValue = false });

		public bool HighlightEnabled { get { return (bool)GetValue(HighlightEnabledProperty); } set { SetValue(HighlightEnabledProperty, value); } }

		#endregion
	}
}
