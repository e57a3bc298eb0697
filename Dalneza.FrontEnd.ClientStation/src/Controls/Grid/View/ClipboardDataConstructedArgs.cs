/*
 * Carries an IDataObject to event handlers through a read-only property; the constructor is
 * internal, so only this assembly can create instances.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class ClipboardDataConstructedArgs : EventArgs
    {
        private IDataObject _dataObject;

        internal ClipboardDataConstructedArgs(IDataObject dataObject)
        {
            _dataObject = dataObject;
        }

        public IDataObject ClipboardData
        {
            get { return _dataObject; }
        }
    }
}
