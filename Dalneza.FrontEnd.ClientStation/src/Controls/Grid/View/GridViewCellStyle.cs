namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Cell style settings and data.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GridViewCellStyle : GridViewStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewCellStyle"/> class.
        /// </summary>
        public GridViewCellStyle()
        {
            // A border object is stored from the start so that SetProperty subscribes to its
            // change events; BorderStyle edits then raise "BorderStyle" on this style.
            this.BorderStyle = new GridViewBorderStyle();
        }

        /// <summary>
        /// Gets or sets image to use in the background of the cell.
        /// </summary>
        [DefaultValue(null)]
        public Image Image
        {
            get
            {
                return (Image)this.GetProperty(StyleProperty.Image);
            }

            set
            {
                this.SetProperty(StyleProperty.Image, value);
            }
        }

        /// <summary>
        /// Gets or sets how the <see cref="Image"/> should be aligned in the cell.
        /// </summary>
        [DefaultValue(DataGridViewContentAlignment.NotSet)]
        public DataGridViewContentAlignment ImageAlignment
        {
            get
            {
                return (DataGridViewContentAlignment)this.GetProperty(StyleProperty.ImageAlignment);
            }

            set
            {
                this.SetProperty(StyleProperty.ImageAlignment, value);
            }
        }

        /// <summary>
        /// Gets or sets how the <see cref="Image"/> should be scaled to fit the cell.
        /// </summary>
        [DefaultValue(ImageScalingMode.NotSet)]
        public ImageScalingMode ImageScalingMode
        {
            get
            {
                return (ImageScalingMode)this.GetProperty(StyleProperty.ImageScalingMode);
            }

            set
            {
                this.SetProperty(StyleProperty.ImageScalingMode, value);
            }
        }

        /// <summary>
        /// Gets or sets border style rules for the cell.
        /// </summary>
        public GridViewBorderStyle BorderStyle
        {
            get
            {
                return (GridViewBorderStyle)this.GetProperty(StyleProperty.BorderStyle);
            }

            set
            {
                this.SetProperty(StyleProperty.BorderStyle, value);
            }
        }

        /// <summary>
        /// COnvert this to a <see cref="DataGridViewCellStyle"/>.
        /// </summary>
        /// <param name="dgvStyle">Style to update.</param>
        /// <returns>Output style.</returns>
        internal override DataGridViewCellStyle CreateDGVCellStyle(DataGridViewCellStyle dgvStyle)
        {
            // The base sets colours, font, alignment, selection colours and Tag first; only the
            // padding is adjusted here.
            dgvStyle = base.CreateDGVCellStyle(dgvStyle);

            // Padding is a struct, so the sides are edited on a copy and written back in one
            // assignment.
            Padding newPadding = dgvStyle.Padding;

            // All is checked first so that the per-side checks below can still set single sides.
            // Each Single border sets a padding of 1 on that side, and sides without a border keep
            // the padding the grid style already had.
            if (this.BorderStyle.All == CellBorderStyle.Single)
            {
                newPadding.All = 1;
            }

            if (this.BorderStyle.Top == CellBorderStyle.Single)
            {
                newPadding.Top = 1;
            }

            if (this.BorderStyle.Left == CellBorderStyle.Single)
            {
                newPadding.Left = 1;
            }

            if (this.BorderStyle.Bottom == CellBorderStyle.Single)
            {
                newPadding.Bottom = 1;
            }

            if (this.BorderStyle.Right == CellBorderStyle.Single)
            {
                newPadding.Right = 1;
            }

            // Without this assignment the edited copy would be lost and the grid style would keep
            // its old padding.
            dgvStyle.Padding = newPadding;

            return dgvStyle;
        }
    }
}
