/*
 * Draws one image from an ImageList at the centre of a focusable control, and adds a focus
 * rectangle when the control has focus. Changing the image list or index repaints it. Besides
 * mouse clicks, releasing Space or Enter raises Click.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// A borderless button that shows one image of an image list, centred. The image is drawn as
    /// is whether or not the button is enabled, so a disabled button still shows its icon.
    /// </summary>
    public class IconButton : Control
    {
        private ImageList _imageList;
        private int _imageIndex = -1;

        public IconButton()
        {
            // All drawing happens in OnPaint, double-buffered, and a resize repaints so the image
            // stays centred.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            // Double-clicks are not reported as DoubleClick events.
            SetStyle(ControlStyles.StandardDoubleClick, false);
        }

        [DefaultValue(null)]
        public ImageList ImageList
        {
            get { return _imageList; }
            set
            {
                // Repaints on every set, even when the same list is assigned again.
                _imageList = value;
                Invalidate();
            }
        }

        [DefaultValue(-1)]
        public int ImageIndex
        {
            get { return _imageIndex; }
            set
            {
                if (_imageIndex != value)
                {
                    _imageIndex = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // An index of -1, or one past the end of the list, draws no image.
            if (_imageList != null && _imageIndex >= 0 && _imageIndex < _imageList.Images.Count)
            {
                Image image = _imageList.Images[_imageIndex];
                // Example: a 24 by 20 control with a 16 by 16 image draws it at (4, 2); odd
                // remainders round down.
                e.Graphics.DrawImage(image, (Width - image.Width) / 2, (Height - image.Height) / 2, image.Width, image.Height);
            }
            // Windows decides through ShowFocusCues whether the focus rectangle shows, for example
            // after keyboard use.
            if (Focused && ShowFocusCues)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, ClientRectangle);
            }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            // Repaints so the focus rectangle appears.
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            // Repaints so the focus rectangle is removed.
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Treating Space and Enter as input keys lets them reach OnKeyUp instead of being
            // taken as dialog keys by the form.
            return keyData == Keys.Space || keyData == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Click is raised when the key is released, not when it is pressed.
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                OnClick(System.EventArgs.Empty);
            }
        }
    }
}
