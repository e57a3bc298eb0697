/*
 * Refresh takes a list of MRU item models; MruModelItemExecute reports execution; disposable.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public interface IMruMenuAdapter : IDisposable
    {
        event EventHandler<MenuModelExecuteEventArgs> MruModelItemExecute;
        void Refresh(List<IMenuItemModel> mruItemModel);
    }
}
