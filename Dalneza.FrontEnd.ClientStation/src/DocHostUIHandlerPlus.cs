/*
 * Gives scripts in the hosted document an external object built from the shell and form passed to
 * the first constructor. GetExternal creates the object on the first call and then returns the
 * same instance each time.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Document host UI handler that supplies the external object available to scripts.
  /// </summary>
  [CLSCompliant(false)]
  [ClassInterface(ClassInterfaceType.None)]
  public class DocHostUIHandlerPlus : DocHostUIHandler, IDisposable
  {
    private WebExternalStrict _externalObject;
    private IShell _shell;
    private System.Windows.Forms.Form _form;

    public DocHostUIHandlerPlus(IShell shell, System.Windows.Forms.Form form)
    {
      _shell = shell;
      _form = form;
    }

    public DocHostUIHandlerPlus(object browserDocument)
      : base(browserDocument)
    {
    }

    public override int GetExternal(out object ppDispatch)
    {
      if(_externalObject == null) _externalObject = new WebExternalStrict(_shell, _form);
      ppDispatch = _externalObject;
      // Zero is S_OK, the COM success code that the browser host checks before using ppDispatch.
      return 0;
    }

    public void Dispose()
    {
      _shell = null;
      _form = null;
    }
  }

}
