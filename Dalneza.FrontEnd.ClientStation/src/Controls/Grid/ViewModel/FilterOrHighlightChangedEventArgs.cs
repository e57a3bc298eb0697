using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{

    /// <summary>
    /// событие, публикующее информацию о изменении состояния фильтра
    /// </summary>
    public class FilterOrHighlightChangedEventArgs : EventArgs
    {
        
    }
}
