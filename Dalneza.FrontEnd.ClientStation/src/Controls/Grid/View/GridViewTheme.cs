/*
 * Holds the default styles, colors and pen that a grid view draws with, and offers one shared
 * preset, BasicTheme, built once from those defaults. Each new theme starts from its own clones of
 * three static seed styles plus fresh empty styles, so changing one theme's styles leaves the
 * seeds and other themes untouched. BuildBasicTheme then tints the cloned styles in place to form
 * the preset. Subclasses are told through two hooks when the theme is put on or taken off a grid
 * view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewTheme
    {
        /// <summary>
        /// Seed styles are never handed out directly; the constructor clones each one. This seed
        /// sets only the right and bottom borders to single.
        /// </summary>
        static readonly GridViewCellStyle s_defaultCellStyle = new GridViewCellStyle()
        {
            BorderStyle = new GridViewBorderStyle()
            {
                Right = CellBorderStyle.Single,
                Bottom = CellBorderStyle.Single,
            },
        };

        static readonly GridViewCellStyle s_selectionDefaultCellStyle = new GridViewCellStyle()
        {
            BackColor = SystemColors.Highlight,
            ForeColor = SystemColors.HighlightText,
        };

        static readonly GridViewCellStyle s_highlightDefaultCellStyle = new GridViewCellStyle()
        {
            BackColor = Color.LightYellow,
        };

        /// <summary>
        /// Must stay below the seed styles: static field initializers run in text order, and
        /// BuildBasicTheme calls the constructor, which clones the seeds, so moving this line up
        /// would clone null seeds.
        /// </summary>
        static readonly GridViewTheme basicTheme = BuildBasicTheme();

        public GridViewCellStyle DefaultCellStyle { get; set; }
        public GridViewColumnHeaderStyle ColumnHeadersDefaultCellStyle { get; set; }
        public GridViewCellStyle AlternatingRowsDefaultCellStyle { get; set; }
        public GridViewCellStyle RowRolloverDefaultCellStyle { get; set; }
        public GridViewCellStyle SelectionDefaultCellStyle { get; set; }
        public GridViewCellStyle LinkedParentRowDefaultCellStyle { get; set; }
        public GridViewCellStyle LinkedChildRowDefaultCellStyle { get; set; }
        public GridViewCellStyle HighlightDefaultCellStyle { get; set; }

        // caveat: modifying the array will not modify the collateral colors in the group styles
        public GridViewGroupHeaderStyleCollection GroupHeaderStyles { get; set; }

        public Pen RowOrderingMarkerPen { get; set; }
        public bool RowOrderingShowsFloatingRow { get; set; }

        public Color GridColor { get; set; }
        public Color BackgroundColor { get; set; }

        // Sets the highlight color for Text while in Edit mode
        public Color TextHighlightColor { get; set; }

        /// <summary>
        /// Every call returns the same instance, so changing one of its styles changes it for every
        /// user of BasicTheme.
        /// </summary>
        public static GridViewTheme BasicTheme
        {
            get { return basicTheme; }
        }

        public GridViewTheme()
        {
            // Cloning gives this theme its own style objects, which BuildBasicTheme can then
            // change in place without touching s_defaultCellStyle.
            DefaultCellStyle = s_defaultCellStyle.Clone() as GridViewCellStyle;
            ColumnHeadersDefaultCellStyle = new GridViewColumnHeaderStyle();
            AlternatingRowsDefaultCellStyle = new GridViewCellStyle();
            RowRolloverDefaultCellStyle = new GridViewCellStyle();
            SelectionDefaultCellStyle = s_selectionDefaultCellStyle.Clone() as GridViewCellStyle;
            LinkedParentRowDefaultCellStyle = new GridViewCellStyle();
            LinkedChildRowDefaultCellStyle = new GridViewCellStyle();
            HighlightDefaultCellStyle = s_highlightDefaultCellStyle.Clone() as GridViewCellStyle;
            GroupHeaderStyles = new GridViewGroupHeaderStyleCollection();
            RowOrderingMarkerPen = null;
            RowOrderingShowsFloatingRow = true;
            GridColor = Color.DarkGray;
        }

        // Subclasses theme should apply their properties on gridView, since theme changes
        // can be applied over and over. In this case, you should store default values
        // to restore them when the theme is removed.
        // The gridView is passed as the parameter, because themes instances can be shared.

        protected internal virtual void ThemeApplied(GridView gridView) { }
        protected internal virtual void ThemeRemoved(GridView gridView) { }

        static GridViewTheme BuildBasicTheme()
        {
            // Starts from a plain theme and only overrides colors, borders and image scaling on
            // its already cloned styles.
            GridViewTheme t = new GridViewTheme();
            t.DefaultCellStyle.BackColor = Color.White;
            t.DefaultCellStyle.ImageScalingMode = ImageScalingMode.ProportionalIntegerScale;
            t.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(245, 245, 245);

            t.LinkedChildRowDefaultCellStyle.ForeColor = SystemColors.GrayText;

            t.HighlightDefaultCellStyle.BackColor = ColorHelper.InterpolateColor(Color.White, Color.Gold, 100, 50);

            t.LinkedParentRowDefaultCellStyle.BorderStyle.Bottom = CellBorderStyle.Single;
            // Each channel is interpolated from 255 toward the matching channel of the system
            // highlight color, each with its own factor (0.25, 0.18, 0.05), so the rollover tint
            // follows the user's system colors.
            t.RowRolloverDefaultCellStyle.BackColor =
                Color.FromArgb(ColorHelper.Interpolate(255, SystemColors.Highlight.R, 0.25),
                    ColorHelper.Interpolate(255, SystemColors.Highlight.G, 0.18),
                    ColorHelper.Interpolate(255, SystemColors.Highlight.B, 0.05));

            return t;
        }
    }
}
