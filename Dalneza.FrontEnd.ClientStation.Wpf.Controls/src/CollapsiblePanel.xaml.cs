/*
 * Provides a content control with header text and a Collapsed flag that the panel can flip itself.
 * The constructor installs a toggle command as the default CollapseCommand. After the template is
 * applied, a mouse press on a SectionHeader found in the visual tree runs whatever CollapseCommand
 * is set at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    /// <summary>
    /// Represents a collapsible panel section.
    /// </summary>
    /// <remarks>
    /// Hooks up the <see cref="DelegateCommand"/> in the constructor.
    /// </remarks>
    public class CollapsiblePanel : ContentControl
    {
        #region Dependency Properties
		public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText",
			typeof(string),
			typeof(CollapsiblePanel),
			new PropertyMetadata(""));

		public string HeaderText
		{
			get => (string)GetValue(HeaderTextProperty);
			set => SetValue(HeaderTextProperty, value);
		}

		public static readonly DependencyProperty CollapseCommandProperty = DependencyProperty.Register("CollapseCommand",
			typeof(ICommand),
			typeof(CollapsiblePanel),
			new PropertyMetadata(null));

		public ICommand CollapseCommand
		{
			get => (ICommand)GetValue(CollapseCommandProperty);
			set => SetValue(CollapseCommandProperty, value);
		}

		public static readonly DependencyProperty CollapsedProperty = DependencyProperty.Register("Collapsed",
			typeof(bool),
			typeof(CollapsiblePanel),
			new PropertyMetadata(false));

		public bool Collapsed
		{
			get => (bool)GetValue(CollapsedProperty);
			set => SetValue(CollapsedProperty, value);
		}
		#endregion Dependency Properties

		static CollapsiblePanel()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CollapsiblePanel), new FrameworkPropertyMetadata(typeof(CollapsiblePanel)));
		}

		public CollapsiblePanel()
		{
			// Each press toggles Collapsed, for example false to true, then back to false.
			// Assigning or binding another CollapseCommand replaces this toggle, and header
			// presses then run that command instead.
			CollapseCommand = new DelegateCommand(o => Collapsed = !Collapsed);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Only a SectionHeader returned by the descendant search gets the handler; if the
			// template has none, header presses do nothing.
			var sectionheader = VisualHelper.GetDescendantByType(this, typeof(SectionHeader)) as SectionHeader;
			if (sectionheader != null)
			{
				sectionheader.MouseDown += SectionHeader_MouseDown;
			}
		}

		private void SectionHeader_MouseDown(object sender, MouseButtonEventArgs e)
		{
			CollapseCommand.Execute(null);
		}
	}
}
