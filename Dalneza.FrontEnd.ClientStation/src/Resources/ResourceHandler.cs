using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Icons, images, colours, partner texts, sounds and style sheets of the client. A partner
    /// resource file (a zip archive beside the application, see <see cref="LoadResources"/>) overrides
    /// the files built into this assembly; images that exist in neither are blank placeholders.
    /// </summary>
    public sealed class ResourceHandler : IResourceHandler
    {
        private const string ResourcePrefix = "Dalneza.FrontEnd.ClientStation.Resources.";
        private const string ThemeStyleKey = "Theme_Style";
        private static readonly Size SmallIconSize = new Size(16, 16);
        private static readonly Size LargeIconSize = new Size(32, 32);

        private readonly object _syncLock = new object();
        private readonly ResourceManager _partnerStrings = new ResourceManager(ResourcePrefix + "Partner", typeof(ResourceHandler).Assembly);
        private readonly Dictionary<int, int> _iconIndexById = new Dictionary<int, int>();
        private readonly List<int> _iconIdByIndex = new List<int>();
        private readonly ImageList _icons = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = SmallIconSize };
        private readonly ImageList _largeIcons = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = LargeIconSize };
        private string _partnerFile;

        public ResourceHandler(string partnerResource)
        {
            LoadResources(partnerResource);
        }

        /// <summary>
        /// Gets the full image list of standard CS icons (16 x 16).
        /// </summary>
        public ImageList Icons
        {
            get { return _icons; }
        }

        /// <summary>
        /// The same icons as <see cref="Icons"/>, at 32 x 32 and with the same indexes.
        /// </summary>
        public ImageList LargeIcons
        {
            get { return _largeIcons; }
        }

        /// <summary>
        /// The partner's theme (the partner text "Theme_Style"); Classic when the partner names none.
        /// </summary>
        public ThemeStyle ThemeStyle { get; private set; }

        /// <summary>
        /// Uses the partner resource file <paramref name="partnerResource"/> (a file name in the
        /// application folder, or a full path); without one, only the built-in resources are used.
        /// </summary>
        public void LoadResources(string partnerResource)
        {
            string partnerFile = null;
            if (!string.IsNullOrEmpty(partnerResource))
            {
                partnerFile = Path.IsPathRooted(partnerResource)
                    ? partnerResource
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, partnerResource);
                if (!File.Exists(partnerFile) || !ZipFileHelper.TestZipFile(partnerFile))
                {
                    ClientStation.Log.Warn("ResourceHandler.LoadResources() - partner resource not usable: '" + partnerFile + "'");
                    partnerFile = null;
                }
            }

            lock (_syncLock)
            {
                _partnerFile = partnerFile;
            }

            ThemeStyle theme;
            ThemeStyle = Enum.TryParse(GetString(ThemeStyleKey), out theme) ? theme : ThemeStyle.Classic;
        }

        #region Icons

        /// <summary>
        /// Gets the icon index of the input <paramref name="iconId"/> in the <see cref="Icons" /> image
        /// list; the icon is added on first use.
        /// </summary>
        public int GetIconIndex(int iconId)
        {
            lock (_syncLock)
            {
                int index;
                if (!_iconIndexById.TryGetValue(iconId, out index))
                {
                    index = _iconIdByIndex.Count;
                    _icons.Images.Add(LoadIconImage(iconId, SmallIconSize));
                    _largeIcons.Images.Add(LoadIconImage(iconId, LargeIconSize));
                    _iconIdByIndex.Add(iconId);
                    _iconIndexById.Add(iconId, index);
                }
                return index;
            }
        }

        public int GetIconIndex(ModuleIcon iconType)
        {
            return GetIconIndex((int)iconType);
        }

        public int GetIconIndex(SystemIcon iconType)
        {
            return GetIconIndex((int)iconType);
        }

        public int GetIconIndex(OtherIcon iconType)
        {
            return GetIconIndex((int)iconType);
        }

        public int GetIconIndex(StatusIcon iconType)
        {
            return GetIconIndex((int)iconType);
        }

        public int GetIconIndex(PartnerIcon iconType)
        {
            return GetIconIndex((int)iconType);
        }

        public int GetIconIndex(ModuleLinkingIcon iconType)
        {
            return GetIconIndex((int)iconType);
        }

        /// <summary>
        /// The index of the flag of <paramref name="country"/> (a <see cref="CountryIcon"/> name or
        /// country code); the generic flag for unknown countries.
        /// </summary>
        public int GetCountryIconIndex(string country)
        {
            CountryIcon icon;
            if (string.IsNullOrEmpty(country) || !Enum.TryParse(country.Replace(" ", string.Empty), true, out icon))
            {
                icon = CountryIcon.Generic;
            }
            return GetIconIndex((int)icon);
        }

        /// <summary>
        /// The icon id of the image at <paramref name="index"/> in <see cref="Icons"/>, or -1.
        /// </summary>
        public int GetIconId(int index)
        {
            lock (_syncLock)
            {
                return index >= 0 && index < _iconIdByIndex.Count ? _iconIdByIndex[index] : -1;
            }
        }

        /// <summary>Icon ids of the error, warning and information messages.</summary>
        public int IconError => (int)StatusIcon.Error;
        public int IconWarning => (int)StatusIcon.Warning;
        public int IconInformation => (int)StatusIcon.Information;

        /// <summary>
        /// Adds the icon <paramref name="iconId"/> to <paramref name="imageList"/> at the list's image size.
        /// </summary>
        public void AddIconToImageList(ImageList imageList, int iconId)
        {
            imageList.Images.Add(LoadIconImage(iconId, imageList.ImageSize));
        }

        public Icon GetIcon(int iconId)
        {
            return GetIconAtIndex(GetIconIndex(iconId));
        }

        public Icon GetIcon(IconId iconId)
        {
            return GetIcon((int)iconId);
        }

        public Icon GetIconAtIndex(int index)
        {
            lock (_syncLock)
            {
                return ToIcon(_icons.Images[index]);
            }
        }

        /// <summary>
        /// The application icon ("Application.ico").
        /// </summary>
        public Icon GetApplicationIcon()
        {
            return GetApplicationIcon(ApplicationFileIcon.Default);
        }

        /// <summary>
        /// The application icon at <paramref name="size"/> x <paramref name="size"/> pixels.
        /// </summary>
        public Icon GetApplicationIcon(int size)
        {
            return new Icon(GetApplicationIcon(), size, size);
        }

        /// <summary>
        /// The icon of the application, or of its workspace or workspace template files.
        /// </summary>
        public Icon GetApplicationIcon(ApplicationFileIcon fileIcon)
        {
            string name;
            switch (fileIcon)
            {
                case ApplicationFileIcon.Workspace:
                    name = ClientStationConstants.WorkspaceIconName;
                    break;
                case ApplicationFileIcon.WorkspaceTemplate:
                    name = ClientStationConstants.WorkspaceTemplateIconName;
                    break;
                default:
                    name = "Application.ico";
                    break;
            }

            using (var stream = GetResourceStream(name))
            {
                return stream != null ? new Icon(stream) : ToIcon(CreatePlaceholder(LargeIconSize));
            }
        }

        #endregion

        #region Images, colours, texts

        public Image GetImage(ImageType imageType)
        {
            return LoadImage(imageType + ".png") ?? CreatePlaceholder(LargeIconSize);
        }

        /// <summary>
        /// The animation ("Animation_" + name + ".gif") shown while the shell waits, or null.
        /// </summary>
        public Image GetNotificationAnimation(NotificationAnimation animation)
        {
            return LoadImage("Animation_" + animation + ".gif");
        }

        /// <summary>
        /// The colour of a colour role; the roles fall into a few groups that share a colour.
        /// </summary>
        public Color GetColor(ColorType colorType)
        {
            switch (colorType)
            {
                case ColorType.None:
                    return Color.Empty;
                case ColorType.Control:
                case ColorType.ControlLight:
                case ColorType.StandardEditControlBackground:
                case ColorType.GridBackground:
                case ColorType.ListBackColor:
                case ColorType.LivePrice:
                case ColorType.TradablePrice:
                case ColorType.AlternativeTradableBidPrice:
                case ColorType.AlternativeTradableAskPrice:
                case ColorType.AlternativeTradablePriceBuyingSelling:
                case ColorType.AlternativeTradablePriceSellingBuying:
                case ColorType.SecondAlternativeTradablePrice:
                case ColorType.PriceButtonAsk:
                case ColorType.PriceButtonBid:
                case ColorType.Prices:
                    return SystemColors.Window;
                case ColorType.IndicativePrice:
                case ColorType.AlternativeIndicativeBidPrice:
                case ColorType.AlternativeIndicativeAskPrice:
                case ColorType.AlternativeIndicativePriceBuyingSelling:
                case ColorType.AlternativeIndicativePriceSellingBuying:
                case ColorType.SecondAlternativeIndicativePrice:
                case ColorType.ModifiedPrice:
                case ColorType.YellowStripPriceBackColor:
                    return Color.LightYellow;
                case ColorType.Text:
                case ColorType.NormalText:
                case ColorType.ListText:
                case ColorType.Instrument:
                case ColorType.PriceActiveText:
                case ColorType.LivePriceText:
                case ColorType.ModifiedPriceText:
                case ColorType.AlternativeTradablePriceText:
                case ColorType.SecondAlternativeTradablePriceText:
                case ColorType.ListGroupHeaderText:
                case ColorType.TriggerLabelDescription:
                case ColorType.ProfitLossValue:
                case ColorType.KeyboardState:
                case ColorType.Black:
                    return SystemColors.ControlText;
                case ColorType.Informational:
                case ColorType.ListDimmedRowText:
                case ColorType.NoAccessPriceText:
                case ColorType.OldPriceText:
                case ColorType.PendingPriceText:
                case ColorType.NoMarketPriceText:
                case ColorType.AlternativeOldPriceText:
                case ColorType.SecondAlternativeOldPriceText:
                    return SystemColors.GrayText;
                case ColorType.IndicativePriceText:
                case ColorType.AlternativeIndicativePriceText:
                case ColorType.SecondAlternativeIndicativePriceText:
                    return Color.DarkGoldenrod;
                case ColorType.Highlight:
                case ColorType.MarketDepthRowHighlightColor:
                case ColorType.Chart_HighlightColor:
                case ColorType.TradingKeyboardEnabledHighlight:
                    return SystemColors.Highlight;
                case ColorType.SearchHighlight:
                    return Color.Yellow;
                case ColorType.LossText:
                case ColorType.Negative:
                case ColorType.NegativeText:
                case ColorType.NegativeNumber:
                case ColorType.NegativeCurrencyForColour:
                case ColorType.NegativeValueWarning:
                case ColorType.ProfitLossValueNegative:
                case ColorType.PriceDown:
                case ColorType.PriceRejected:
                case ColorType.DangerText:
                case ColorType.ErrorMessage:
                case ColorType.ValidationError:
                case ColorType.ValueMightyBad:
                case ColorType.TriggerLevelSell:
                case ColorType.OpenPositionStop:
                case ColorType.MarketDepthRectangleColorAsk:
                case ColorType.SideNetPositionInAlert:
                    return Color.Red;
                case ColorType.GainText:
                case ColorType.PriceUp:
                case ColorType.TriggerLevelBuy:
                case ColorType.OpenPositionLimit:
                case ColorType.SeaGreen:
                    return Color.SeaGreen;
                case ColorType.MarketDepthRectangleColorBid:
                case ColorType.SideNetPositionDisclosed:
                    return Color.SteelBlue;
                case ColorType.Hyperlink:
                case ColorType.LinkLabelEnabledText:
                case ColorType.PriceLinkLabelText:
                case ColorType.AlternativePriceLinkLabelText:
                case ColorType.SecondAlternativePriceLinkLabelText:
                    return Color.Blue;
                case ColorType.ListAlternateBackColor:
                case ColorType.GridRegularAlt:
                case ColorType.ListGroupHeaderAlternateBackColor:
                    return Color.FromArgb(240, 240, 240);
                case ColorType.ListGroupHeaderBackColor:
                    return Color.FromArgb(225, 225, 225);
                case ColorType.ListHorizontalGridLines:
                case ColorType.BoardSeparator:
                    return SystemColors.ControlLight;
                case ColorType.CloseToLimitBackColor:
                    return Color.Honeydew;
                case ColorType.CloseToStopBackColor:
                    return Color.MistyRose;
                case ColorType.MarketDepthBarColorAsk:
                    return Color.LightCoral;
                case ColorType.MarketDepthBarColorBid:
                    return Color.LightSkyBlue;
                default:
                    // Windows, panels, read-only fields and prices that cannot be traded.
                    return SystemColors.Control;
            }
        }

        /// <summary>
        /// The partner text <paramref name="name"/> (see <see cref="PartnerStrings"/>) in the current
        /// UI culture; the name itself when there is none.
        /// </summary>
        public string GetString(string name)
        {
            return GetString(name, CultureInfo.CurrentUICulture);
        }

        public string GetString(string name, CultureInfo culture)
        {
            using (var stream = GetPartnerStream("Strings.resources"))
            {
                if (stream != null)
                {
                    using (var reader = new ResourceSet(stream))
                    {
                        var partnerText = reader.GetString(name);
                        if (partnerText != null)
                            return partnerText;
                    }
                }
            }

            return _partnerStrings.GetString(name, culture) ?? name;
        }

        /// <summary>
        /// The partner's contact point for <paramref name="contactType"/>, from the partner texts
        /// "Contact_" + type + "_Name", "_Url", "_Email" and "_Phone"; the generic contact when the
        /// partner gives none for the type.
        /// </summary>
        public ContactPointInfo GetContactPointInfo(ContactPointTypes contactType)
        {
            foreach (var type in new[] { contactType, ContactPointTypes.TopFallback })
            {
                var key = "Contact_" + type + "_";
                var name = GetString(key + "Name");
                if (name != key + "Name")
                {
                    return new ContactPointInfo(ContactPointInfo.GenericLocation, type, CultureInfo.CurrentUICulture.Name, name,
                        GetString(key + "Url"), GetString(key + "Email"), GetString(key + "Phone"));
                }
            }
            return ContactPointInfo.None;
        }

        /// <summary>
        /// The built-in sound ("Sound_" + name + ".wav"), or null for sounds played by the system.
        /// </summary>
        public Stream GetSoundStream(BuiltInOrSystemSound sound)
        {
            return GetResourceStream("Sound_" + sound + ".wav");
        }

        /// <summary>
        /// The partner's default trading keyboard bindings ("KeyboardSettings.xml"), or null.
        /// </summary>
        public Stream GetKeyboardSettingsStream()
        {
            return GetResourceStream("KeyboardSettings.xml");
        }

        public TradingDisabledWarning CreateTradingDisabledWarningForm(string warning)
        {
            return new TradingDisabledWarning(warning);
        }

        /// <summary>
        /// The file <paramref name="fileName"/> (style sheet, transform, image...) from the partner
        /// resource file, else from this assembly; null when neither has it.
        /// </summary>
        internal Stream GetResourceStream(string fileName)
        {
            return GetPartnerStream(fileName)
                ?? typeof(ResourceHandler).Assembly.GetManifestResourceStream(ResourcePrefix + fileName);
        }

        #endregion

        #region Helpers

        private Stream GetPartnerStream(string fileName)
        {
            string partnerFile;
            lock (_syncLock)
            {
                partnerFile = _partnerFile;
            }

            if (partnerFile == null)
                return null;

            // The zip stream cannot seek, so the entry is copied.
            using (var zipStream = ZipFileHelper.GetZipFileStream(partnerFile, fileName))
            {
                if (zipStream == null)
                    return null;
                var copy = new MemoryStream();
                zipStream.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
        }

        private Image LoadImage(string fileName)
        {
            using (var stream = GetResourceStream(fileName))
            {
                return stream == null ? null : new Bitmap(Image.FromStream(stream));
            }
        }

        private Image LoadIconImage(int iconId, Size size)
        {
            var image = LoadImage("Icon_" + iconId.ToString(CultureInfo.InvariantCulture) + ".png");
            if (image == null)
                return CreatePlaceholder(size);
            return image.Size == size ? image : new Bitmap(image, size);
        }

        private static Bitmap CreatePlaceholder(Size size)
        {
            return new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Writes <paramref name="image"/> as a one-image icon file (32 bits per pixel) and loads it.
        /// </summary>
        private static Icon ToIcon(Image image)
        {
            using (var bitmap = new Bitmap(image))
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                int width = bitmap.Width, height = bitmap.Height;
                int maskStride = ((width + 31) / 32) * 4;
                int imageSize = 40 + width * height * 4 + maskStride * height;

                // ICONDIR and ICONDIRENTRY
                writer.Write((short)0);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write((byte)(width >= 256 ? 0 : width));
                writer.Write((byte)(height >= 256 ? 0 : height));
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(imageSize);
                writer.Write(22);

                // BITMAPINFOHEADER; the height counts the colour rows and the mask rows.
                writer.Write(40);
                writer.Write(width);
                writer.Write(height * 2);
                writer.Write((short)1);
                writer.Write((short)32);
                writer.Write(0);
                writer.Write(width * height * 4 + maskStride * height);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);

                // Colour rows bottom-up, then an all-visible mask (transparency is in the alpha).
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        writer.Write(bitmap.GetPixel(x, y).ToArgb());
                    }
                }
                writer.Write(new byte[maskStride * height]);

                writer.Flush();
                stream.Position = 0;
                return new Icon(stream);
            }
        }

        #endregion
    }
}
