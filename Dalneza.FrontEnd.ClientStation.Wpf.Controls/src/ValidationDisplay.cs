/*
 * Provides parts for displaying validation state. ValidationPlaceHolder is a control with no code
 * of its own, whose look comes from a style keyed by its type. ValidationDisplay defines four
 * attached properties (icon id, border thickness, horizontal alignment and image offset), each
 * with the static Get/Set pair that WPF needs for XAML attached syntax, plus string constants
 * holding their registered names. A getter returns the registered default when nothing has been
 * set on the element.
 */
using System.Windows;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
	public class ValidationPlaceHolder : System.Windows.Controls.Control
	{
		static ValidationPlaceHolder()
		{
			// Without this override WPF would use the base Control style; with it, WPF looks up
			// the style keyed by typeof(ValidationPlaceHolder).
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ValidationPlaceHolder), new FrameworkPropertyMetadata(typeof(ValidationPlaceHolder)));
		}
	}

	public class ValidationDisplay : DependencyObject
	{
		/// <summary>
		/// These constants are separate literals from the names passed to RegisterAttached, so each
		/// pair must be kept equal by hand.
		/// </summary>
		public const string BorderThicknessPropertyName = "BorderThickness";

		public const string IconIdPropertyName = "IconId";

		public const string HorizontalAlignmentPropertyName = "HorizontalAlignment";

		public const string ImageOffsetPropertyName = "ImageOffset";

		/// <summary>
		/// Typed as int, so setting a value of another type throws; the default is 304.
		/// </summary>
		public static readonly DependencyProperty IconIdProperty =
			DependencyProperty.RegisterAttached("IconId", typeof(int), typeof(ValidationDisplay), new PropertyMetadata(304));

		public static void SetIconId(UIElement element, int value)
		{
			element.SetValue(IconIdProperty, value);
		}

		public static int GetIconId(UIElement element)
		{
			return (int)element.GetValue(IconIdProperty);
		}

		public static readonly DependencyProperty BorderThicknessProperty =
			DependencyProperty.RegisterAttached("BorderThickness", typeof(Thickness), typeof(ValidationDisplay), new PropertyMetadata(new Thickness(0)));

		public static void SetBorderThickness(UIElement element, Thickness value)
		{
			element.SetValue(BorderThicknessProperty, value);
		}

		public static Thickness GetBorderThickness(UIElement element)
		{
			return (Thickness)element.GetValue(BorderThicknessProperty);
		}

		public static readonly DependencyProperty HorizontalAlignmentProperty =
			DependencyProperty.RegisterAttached("HorizontalAlignment", typeof(HorizontalAlignment), typeof(ValidationDisplay), new PropertyMetadata(HorizontalAlignment.Left));

		public static void SetHorizontalAlignment(UIElement element, HorizontalAlignment value)
		{
			element.SetValue(HorizontalAlignmentProperty, value);
		}

		public static HorizontalAlignment GetHorizontalAlignment(UIElement element)
		{
			return (HorizontalAlignment)element.GetValue(HorizontalAlignmentProperty);
		}

		public static readonly DependencyProperty ImageOffsetProperty =
			DependencyProperty.RegisterAttached("ImageOffset", typeof(Thickness), typeof(ValidationDisplay), new PropertyMetadata(new Thickness(3, 0, 0, 0)));

		public static void SetImageOffset(UIElement element, Thickness value)
		{
			element.SetValue(ImageOffsetProperty, value);
		}

		public static Thickness GetImageOffset(UIElement element)
		{
			return (Thickness)element.GetValue(ImageOffsetProperty);
		}
	}
}
