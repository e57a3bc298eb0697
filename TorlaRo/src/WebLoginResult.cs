using System.Windows.Forms;


namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Result of a Web login.
  /// </summary>
  enum WebLoginResult { None, Timeout, Failed, Succeeded }
}
