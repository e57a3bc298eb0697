using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// The different kinds of ways that we can scale images that we put in grid cells.
    /// </summary>
    public enum ImageScalingMode
    {
        /// <summary>
        /// NotSet is separate from None, so an unset mode can be told apart from an explicit choice
        /// not to scale.
        /// </summary>
        NotSet, None, Proportional, ProportionalIntegerScale,
        // Drawn at the image's own size, like None.
        SizeToFit, Center, Icon, StretchImage
    }
}
