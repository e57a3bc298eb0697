/*
 * Holds an optional font choice, stores it in a persisted key/value store and turns it into a
 * System.Drawing Font. Load and Save use the same four keys, with style stored as an int and size
 * as a double. ToFont uses the stored font only when UseSpecificFont is set; otherwise it returns
 * regular Tahoma at the size the caller gives.
 */
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation
{
    public class FontConfiguration
    {
        public string SpecificFontName
        {
            get; set;
        }
        public FontStyle SpecificFontStyle
        {
            get; set;
        }
        public float SpecificFontSize
        {
            get; set;
        }
        public bool UseSpecificFont
        {
            get; set;
        }

        public const string SpecificFontNamePersistKey = "SpecificFontName";
        public const string SpecificFontSizePersistKey = "SpecificFontSize";
        public const string SpecificFontStylePersistKey = "SpecificFontStyle";
        public const string UseSpecificFontPersistKey = "UseSpecificFont";

        public const float DefaultFontSize = 8.25f;

        public const string DefaultFontName = "Tahoma";

        /// <summary>
        /// UseSpecificFont stays false, so ToFont on a new instance returns the default font.
        /// </summary>
        public FontConfiguration()
        {
            SpecificFontName = string.Empty;
             SpecificFontStyle = FontStyle.Regular;
             SpecificFontSize = DefaultFontSize;
        }

        public void Load(IPersistedDataGetter data)
        {
            SpecificFontName = data.GetValue(SpecificFontNamePersistKey, string.Empty);
            // If the style key is missing, the value falls back to 0, which is FontStyle.Regular.
            SpecificFontStyle = (FontStyle)data.GetValue(SpecificFontStylePersistKey, 0);
            // Size is stored as a double, so a stored 8.25 reads back as 8.25f; if the key is
            // missing, the value is DefaultFontSize.
            SpecificFontSize = (float)data.GetValue(SpecificFontSizePersistKey, (double)DefaultFontSize);
            UseSpecificFont = data.GetValue(UseSpecificFontPersistKey, false);
        }

        public void Save(IPersistedDataSetter data)
        {
            // A null name is written as an empty string, which matches the default that Load uses.
            data.SetValue(SpecificFontNamePersistKey, SpecificFontName ?? "");
            data.SetValue(SpecificFontStylePersistKey, (int)SpecificFontStyle);
            data.SetValue(SpecificFontSizePersistKey, (double)SpecificFontSize);
            data.SetValue(UseSpecificFontPersistKey, UseSpecificFont);
        }
        public Font ToFont()
        {
            return ToFont(DefaultFontSize);
        }

        /// <summary>
        /// defaultSize applies only in the fallback branch; a specific font keeps its own saved
        /// size.
        /// </summary>
        public Font ToFont(float defaultSize)
        {
            return UseSpecificFont ? new Font(SpecificFontName, SpecificFontSize, SpecificFontStyle)
                : new Font(DefaultFontName, defaultSize, FontStyle.Regular);
        }

        /// <summary>
        /// The flag decides whether ToFont will use the copied name, size and style or the default
        /// font.
        /// </summary>
        public static FontConfiguration FromFont(Font font, bool useSpecificFont)
        {
            var result = new FontConfiguration
            {
                SpecificFontName = font.Name,
                SpecificFontSize = font.Size,
                SpecificFontStyle = font.Style,
                UseSpecificFont = useSpecificFont
            };

            return result;
        }

    }
}
