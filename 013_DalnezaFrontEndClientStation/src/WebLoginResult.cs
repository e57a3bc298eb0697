using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Resources.ClientStation;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Result of a Web login.
  /// </summary>
  enum WebLoginResult { None, Timeout, Failed, Succeeded }
}
