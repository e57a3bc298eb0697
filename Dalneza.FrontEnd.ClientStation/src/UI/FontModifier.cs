using System;
using System.Drawing;
using System.Windows.Forms;
#if (CODE_ANALYSIS)
using System.Diagnostics.CodeAnalysis;
#endif

namespace Dalneza.FrontEnd.ClientStation.UI
{
    /// <summary>
    /// Use this class to modify the font of a control dynamically. Always use
    /// instance of this class in the constructor of a control, like so:
    /// <code>
    /// public MyLabel()
    /// {
    ///    new FontModifier(this, FontStyle.Bold);
    /// }
    /// </code>
    /// <para>
    /// The advantage of this kind of font modifier is that it will survive, for example,
    /// when a form/controls which contain it, are inserted inside a designer. In this
    /// case it's not enough to call OnFontChanged, but rather make life easier by adding
    /// FontChanged event handler which will make a copy of the parent control's font
    /// and modify it.
    /// </para>
    /// </summary>
    public class FontModifier
    {
        public FontModifier(Control control, FontStyle style)
        {
            _modifiedStyle = style;
            control.FontChanged += new EventHandler(Control_FontChanged);
            _control = control;
        }

        private Font _modifiedFont = null;
        private bool _suppressFontChanged = false;
        private FontStyle _modifiedStyle;
        private Control _control;

        private void ApplyNewFont()
        {
            if (_modifiedFont != null)
            {
                _modifiedFont.Dispose();
            }
            _modifiedFont = new Font(_control.Font, _modifiedStyle);
            _suppressFontChanged = true;
            _control.Font = _modifiedFont;
            _suppressFontChanged = false;
        }

        void Control_FontChanged(object sender, EventArgs e)
        {
            if (_suppressFontChanged)
            {
                return;
            }
            ApplyNewFont();
        }
    }
}
