/*
 * The three outcomes of a download: succeeded, failed or cancelled.
 */
using Microsoft.Win32;


namespace Dalneza.FrontEnd.ClientStation.DialogsLogic
{
  enum DotNetDownloadResult { Success, Failed, Cancelled }
}
