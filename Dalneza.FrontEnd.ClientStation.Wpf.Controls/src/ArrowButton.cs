using System.Windows;
using System.Windows.Controls;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    /// <summary>
    /// Button which displayes the arrow between window toolbar  
    /// </summary>
	public class ArrowButton : Button
	{
		/// <summary>
		/// Get or set the toggle button arrow up state
		/// </summary>
        public bool ShowArrowUp
        {
            // Defaults: ShowArrowUp is true, while FullButtonMode and HighlightEnabled are false
            // (see the registrations below).
            get { return (bool)GetValue(ShowArrowUpProperty); }
            set { SetValue(ShowArrowUpProperty, value); }
        }

		/// <summary>
		/// Get or set the full button mode
		/// Applied for taskbar/close/minimize/maximize/settings buttons
		/// </summary>
        public bool FullButtonMode
        {
            get { return (bool)GetValue(FullButtonModeProperty); }
            set { SetValue(FullButtonModeProperty, value); }
        }

        /// <summary>
        /// Get or set highlighting enabled state
        /// Applied for taskbar buttons
        /// </summary>
        public bool HighlightEnabled
        {
            get { return (bool)GetValue(HighlightEnabledProperty); }
            set { SetValue(HighlightEnabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShowArrowUp.
		public static readonly DependencyProperty ShowArrowUpProperty =
			DependencyProperty.Register("ShowArrowUp", typeof(bool), typeof(ArrowButton), new PropertyMetadata(true));

		// Using a DependencyProperty as the backing store for FullButtonMode.
		public static readonly DependencyProperty FullButtonModeProperty =
			DependencyProperty.Register("FullButtonMode", typeof(bool), typeof(ArrowButton), new PropertyMetadata(false));

        // Using a DependencyProperty as the backing store for HighlightEnabled.
        public static readonly DependencyProperty HighlightEnabledProperty =
            DependencyProperty.Register("HighlightEnabled", typeof(bool), typeof(ArrowButton), new PropertyMetadata(false));

		static ArrowButton()
		{
			// Makes the theme style keyed by ArrowButton apply instead of Button's. Without it the
			// control renders as a plain Button and ignores these properties.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ArrowButton), new FrameworkPropertyMetadata(typeof(ArrowButton)));
		}
    }
}
