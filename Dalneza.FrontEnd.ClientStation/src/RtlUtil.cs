/*
 * Wraps strings in Unicode bidirectional control characters so text keeps a set direction when
 * shown inside text of the other direction; the culture-aware helpers do this only when the
 * current UI culture reads right to left.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public static class RtlUtil
    {
        #region Character constants

        /// <summary>
        /// These five codes open an explicit embedding or override that the following PDF closes.
        /// </summary>
        public const char UnicodeLRE = (char)0x202A;
        public const char UnicodeRLE = (char)0x202B;
        public const char UnicodePDF = (char)0x202C;
        public const char UnicodeLRO = (char)0x202D;
        public const char UnicodeRLO = (char)0x202E;

        /// <summary>
        /// These marks are zero-width and open no scope, so they need no closing PDF.
        /// </summary>
        public const char UnicodeLRM = (char)0x200E;
        public const char UnicodeRLM = (char)0x200F;

        #endregion

        #region Methods

        /// <summary>
        /// The upper bound is exclusive, so U+077F is the last character counted.
        /// </summary>
        public static bool IsRTLCharacter(char theChar)
        {
            // Hebrew, Arabic, Syriac and Arabic Supplement ranges
            if (theChar >= 0x590 && theChar < 0x780)
                return true;
            else
                return false;
        }

        public static string EmbedAsLTR(string value)
        {
            // Embedding sets the base direction, but Hebrew or Arabic letters inside still display
            // right to left.
            return UnicodeLRE + value + UnicodePDF;
        }

        public static string OverrideAsLTR(string value)
        {
            // Override forces every character inside to display left to right, including Hebrew or
            // Arabic letters.
            return UnicodeLRO + value + UnicodePDF;
        }

        public static string MarkAsLTR(string value)
        {
            return UnicodeLRM + value;
        }

        public static string MarkAsRTL(string value)
        {
            return UnicodeRLM + value;
        }

        public static string EmbedAsLTRIfCurrentUICultureIsRightToLeft(string value)
        {
            if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                return EmbedAsLTR(value);
            }

            return value;
        }

        public static string MarkAsRTLIfCurrentUICultureIsRightToLeft(string value)
        {
            if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                return MarkAsRTL(value);
            }

            return value;
        }

        #endregion
    }
}
