using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Provides image handling support for Client Station systems.
    /// </summary>
    public interface IResourceHandler
    {
        /// <summary>
        /// Gets the icon index of the input <paramref name="iconId"/> in the <see cref="Icons" /> image list.
        /// </summary>
        int GetIconIndex( int iconId );
        /// <summary>
        /// Gets the icon index of the input <paramref name="iconType"/> in the <see cref="Icons" /> image list.
        /// </summary>
        int GetIconIndex( ModuleIcon iconType );
        /// <summary>
        /// Gets the full image list of standard CS icons.
        /// </summary>
        ImageList Icons { get; }
    }
}
