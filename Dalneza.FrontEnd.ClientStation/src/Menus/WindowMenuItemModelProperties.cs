/*
 * Each value equals its constant's name, for example ImageIndex is "ImageIndex", matching property
 * names for change notification.
 */
namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public static class WindowMenuItemModelProperties
    {
        public const string Text = "Text";
        public const string Image = "Image";
        public const string ImageIndex = "ImageIndex";
        public const string Checked = "Checked";
        public const string Enabled = "Enabled";
        public const string ShortcutKeys = "ShortcutKeys";
    }
}
