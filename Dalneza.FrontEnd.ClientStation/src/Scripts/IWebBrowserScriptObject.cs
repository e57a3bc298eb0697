/*
 * Shows, hides, closes and resizes a window, optionally centring it on its parent.
 */
namespace Dalneza.FrontEnd.ClientStation.Scripts
{
    public interface IWebBrowserScriptObject
    {
        void Hide();
        void Show();
        void Close();
        void SetSize(int width, int height, bool centerToParent = false);
    }
}
