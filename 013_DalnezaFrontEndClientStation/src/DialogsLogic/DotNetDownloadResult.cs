using Microsoft.Win32;

using Dalneza.FrontEnd.ClientStation.Resources.DotNetUpdater;
using Strings = Dalneza.FrontEnd.ClientStation.Resources.ClientStation.Strings;

namespace Dalneza.FrontEnd.ClientStation.DialogsLogic
{
  /// <summary>
  /// Outcome of a .NET download; Cancelled is kept apart from Failed.
  /// </summary>
  enum DotNetDownloadResult { Success, Failed, Cancelled }
}
