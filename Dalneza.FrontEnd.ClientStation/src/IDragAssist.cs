using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Collects instruments and contract parameters for drag and drop and for the clipboard.
    /// </summary>
    public interface IDragAssist
    {
        /// <summary> Performs a DoDragDrop with an Dalneza.Fw.DataObject in DragList.
        /// </summary>
        DragDropEffects DoDragDrop(Control ctrl);

        /// <summary> Performs a DoDragDrop with an Dalneza.Fw.DataObject in DragList.
        /// Invokes DoDragDrop on Control using the specified DragDropEffects and returns the corresponding DragDropEffects value.
        /// </summary>
        DragDropEffects DoDragDrop(Control ctrl, DragDropEffects effects);

        /// <summary>  Invokes DoDragDrop on Control using the specified IDataObject and DragDropEffects.
        /// </summary>
        DragDropEffects DoDragDrop(Control ctrl, DragDropEffects effects, IDataObject data);



        /// <summary>
        /// Puts the collected drag data on the clipboard, or puts the given data object there.
        /// </summary>
        void DoClipboard();
        void DoClipboard(IDataObject data);

        /// <summary>
        /// Checks whether the data object carries persisted instrument data that can be read back.
        /// </summary>
        bool ArePersistObjectsPresent(IDataObject data);
        /// <summary>
        /// Fills the drag lists from a data object; the return value tells whether anything was
        /// read.
        /// </summary>
        bool PopulateFromDataObject(IDataObject data);
        void PrepareDataObject(IDataObject data);

        void Add(InstrumentPersistData persistData);
        void Add(IEnumerable<InstrumentPersistData> persistDataList);

        void AddContractParameters(ContractParameters contractParameters);
        void AddContractParameters(IEnumerable<ContractParameters> contractParametersList);



        /// <summary>
        /// Instruments collected so far for the next drag or clipboard operation.
        /// </summary>
        IList<InstrumentPersistData> DragList { get; }
        IList<ContractParameters> ContractParameters { get; }
    }
}
