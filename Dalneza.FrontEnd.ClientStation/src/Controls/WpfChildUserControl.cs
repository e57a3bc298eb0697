using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Input;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
  public class WpfChildUserControl : UserControl
  {
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    public HwndHost WpfHost { get { return (HwndHost) _wpfHost; } set { _wpfHost = value; } }

    // Held as object, and the WPF key handling kept in a method of its own, so that the WinForms
    // controls deriving from this class load where the WPF assemblies are absent (Mono).
    private object _wpfHost;

    protected override bool ProcessDialogKey(Keys keyData)
    {
      // Let the form handle dialog keys first; only keys it leaves unhandled reach the embedded
      // content.
      if (base.ProcessDialogKey(keyData))
        return true;
      return _wpfHost != null && (keyData & (Keys.Control | Keys.Alt)) == 0 && ProcessWpfDialogKey(keyData);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool ProcessWpfDialogKey(Keys keyData)
    {
        switch (keyData & Keys.KeyCode)
        {
          case Keys.Tab:
            IKeyboardInputSink keyboardInputSite = (IKeyboardInputSink) this.WpfHost;
            // Shift selects Previous, otherwise Next, so Tab and Shift+Tab cross into the WPF side
            // in the matching direction.
            return keyboardInputSite.KeyboardInputSite.OnNoMoreTabStops(new TraversalRequest((keyData & Keys.Shift) == Keys.None ? FocusNavigationDirection.Next : FocusNavigationDirection.Previous));
          case Keys.Escape:
            // Escape focuses the host but still returns false, so processing continues.
            this.WpfHost.Focus();
            break;
        }
      return false;
    }
  }
}
