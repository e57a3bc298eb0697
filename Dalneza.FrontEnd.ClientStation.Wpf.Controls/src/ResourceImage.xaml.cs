/*
 * Shows an icon from the client station's resources in a WPF Image, chosen by the IconId property.
 * A change to IconId resolves an icon index from the value, then converts that icon into a bitmap
 * source and sizes the image to it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for ResourceImage.xaml
	/// </summary>
	public partial class ResourceImage : UserControl
	{
		#region Constructors

		public ResourceImage()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Dependency Properties

		/// <summary>
		/// The callback fires only on a change, so the AddressBook default is not drawn until
		/// IconId is set to a different value.
		/// </summary>
		public static readonly DependencyProperty IconIdProperty = DependencyProperty.Register(
				"IconId",
				typeof(object),
				typeof(ResourceImage),
				new FrameworkPropertyMetadata
				{
					PropertyChangedCallback = OnIconIdChanged,
					DefaultValue = SystemIcon.AddressBook,
					BindsTwoWayByDefault = true
				});

		public object IconId { get { return GetValue(IconIdProperty); } set { SetValue(IconIdProperty, value); } }

		private static void OnIconIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var resourceImage = d as ResourceImage;
			if (resourceImage != null && e.NewValue != e.OldValue)
			{
				resourceImage.SetIcon(e.NewValue);
			}
		}

		private void SetIcon(object iconId)
		{
			int iconIndex = 0;
			int num;
			// Enum icon ids and plain ints are cast to int and mapped through GetIconIndex. Any
			// other value is parsed from its string form and used as the index directly, e.g. "12"
			// gives index 12. A null or unparsable value gives index 0.
			if (iconId is ChartIcon
				|| iconId is ChartStudyIcon
				|| iconId is CountryIcon
				|| iconId is ModuleIcon
				|| iconId is ModuleLinkingIcon
				|| iconId is OtherIcon
				|| iconId is PartnerIcon
				|| iconId is StatusIcon
				|| iconId is SystemIcon
				|| iconId is int)
			{
				iconIndex = ClientStation.Resources.GetIconIndex((int)iconId);
			}
			else if (int.TryParse((iconId ?? "").ToString(), out num))
				iconIndex = num;

			SetImage(iconIndex);
		}

		private void SetImage(int iconIndex)
		{
			// The bitmap source is created from the icon's handle inside the using block, before
			// the icon is disposed. The image then takes the bitmap's width and height.
			using (var icon = ClientStation.Resources.GetIcon(iconIndex))
			{
				var theImageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
					icon.Handle,
					new Int32Rect(0, 0, icon.Width, icon.Height),
					BitmapSizeOptions.FromEmptyOptions());

				image.Source = theImageSource;
				image.Width = theImageSource.Width;
				image.Height = theImageSource.Height;
			}
		}

		#endregion
	}
}
