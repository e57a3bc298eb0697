/*
 * Moves lists of instrument persist data and contract parameters between controls through WinForms
 * data objects, for both drag-and-drop and the clipboard. On the sending side, items are collected
 * with Add, Create or the list constructor; PrepareDataObject then writes them into an
 * IDataObject, together with a newline-separated text list of symbols. On the receiving side,
 * PopulateFromDataObject or the IDataObject constructor reads the arrays back by their type's full
 * name, so both sides must use the same array types. The two internal lists are the only state,
 * and the DragList and ContractParameters properties expose them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// This class wraps InstrumentPersistData list into a format
  /// that is accepted by DataObject for implementing clipboard (copy/paste)
  /// and drag & drop actions.
  /// </summary>
  public class DragAssist : IDragAssist
  {
    /// <summary>
    /// Returned as is by DragList, so changes a caller makes to that list change what the next
    /// PrepareDataObject writes.
    /// </summary>
    private readonly List<InstrumentPersistData> _instruments = new List<InstrumentPersistData>();
    private readonly List<ContractParameters> _contractParameters = new List<ContractParameters>();

    public DragAssist() { }

    /// <summary>
    /// A null list throws from AddRange.
    /// </summary>
    public DragAssist(IEnumerable<InstrumentPersistData> list) { _instruments.AddRange(list); }

    /// <summary>
    /// Contructor that initializes the object's list from data object
    /// (see PopulateFromDataObject)
    /// </summary>
    /// <param name="data"></param>
    public DragAssist(IDataObject data) : this() { PopulateFromDataObject(data); }

    /// <summary>
    /// Performs Data.DoDragDrop() after populating the drag list with instruments
    /// of the supplied ISpreader. Drag list must not be empty.
    /// Convenience function
    /// </summary>
    /// <param name="ctrl"></param>
    /// <returns>see Data.DoDragDrop()</returns>
    public DragDropEffects DoDragDrop(Control ctrl) { return DoDragDrop(ctrl, DragDropEffects.Copy); }

    /// <summary>
    /// Performs Data.DoDragDrop() after populating the drag list with instruments
    /// of the supplied ISpreader. Drag list must not be empty.
    /// Convenience function
    /// </summary>
    /// <param name="effects"></param>
    /// <param name="ctrl"></param>
    /// <returns>see Data.DoDragDrop()</returns>
    public DragDropEffects DoDragDrop(Control ctrl, DragDropEffects effects) { return DoDragDrop(ctrl, effects, new DataObject()); }

    /// <summary>
    /// Performs Data.DoDragDrop() after populating the drag list with instruments
    /// of the supplied ISpreader. Drag list must not be empty.
    /// Convenience function
    /// </summary>
    /// <param name="ctrl"></param>
    /// <param name="effects"></param>
    /// <param name="data"></param>
    /// <returns>see Data.DoDragDrop()</returns>
    public DragDropEffects DoDragDrop(Control ctrl, DragDropEffects effects, IDataObject data)
    {
      PrepareDataObject(data);
      // Blocks until the drop finishes and returns the effect the target chose, or None if it was
      // cancelled.
      return ctrl.DoDragDrop(data, effects);
    }

    /// <summary>
    /// Performs putting instruments of the supplied IQuotin into the system clipboard.
    /// Convenience function
    /// </summary>
    public void DoClipboard() { DoClipboard(new DataObject()); }

    /// <summary>
    /// Performs putting instruments of the supplied IQuotin into the system clipboard.
    /// Convenience function
    /// </summary>
    /// <param name="data"></param>
    public void DoClipboard(IDataObject data)
    {
      // PrepareDataObject ignores null, so a null argument gets only as far as the error log
      // below.
      PrepareDataObject(data);
      if (data != null)
      {
        // The second argument true asks Windows to keep the data on the clipboard after the
        // application exits.
        Clipboard.SetDataObject(data, true);
      }
      else
      {
        ClientStation.Log.Error("DragAssist.DoClipboard() - attempt to copy null to clipboard.");
      }
    }

    /// <summary>
    /// Determines weather drag&drop object contains any persist objects that can be used to substantiate spreaders.
    /// </summary>
    /// <param name="data">Object to test for instruments.</param>
    /// <returns>True if object is not null and there are any instruments inside.</returns>
    public bool ArePersistObjectsPresent(IDataObject data)
    {
      if (data == null) return false;
      // Only the instrument array format is checked. Contract parameters alone, or an empty array,
      // give false.
      if (data.GetDataPresent(typeof(InstrumentPersistData[]).FullName))
      {
        var instruments = (InstrumentPersistData[])data.GetData(typeof(InstrumentPersistData[]).FullName);
        if (instruments != null && instruments.Length > 0) return true;
      }
      return false;
    }

    /// <summary>
    /// Populate the internal instruments list with a list from supplied
    /// data object. The method looks for instruments in DataObject.InstrumentPersistData format,
    /// that is where we keep InstrumentData.PersistData objects during clipboard or drag & drop
    /// transfers between quotins.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool PopulateFromDataObject(IDataObject data)
    {
      if (data == null) return false;
      InstrumentPersistData[] instruments = null;
      ContractParameters[] contractParametersList = null;

      // Cleared before reading, so for any non-null data object the earlier contents are gone even
      // when false is returned.
      _instruments.Clear();
      _contractParameters.Clear();

      if (data.GetDataPresent(typeof(InstrumentPersistData[]).FullName))
      {
        instruments = (InstrumentPersistData[])data.GetData(typeof(InstrumentPersistData[]).FullName);
      }
      if (data.GetDataPresent(typeof(ContractParameters[]).FullName))
      {
        contractParametersList = (ContractParameters[])data.GetData(typeof(ContractParameters[]).FullName);
      }

      if (instruments != null)
      {
        // Store Contract List
        for (int i = 0; i < instruments.Length; ++i)
        {
          _instruments.Add(instruments[i]);
        }
        // Contract parameters are kept only together with instruments. A data object holding only
        // contract parameters leaves both lists empty and returns false.
        if (contractParametersList != null)
        {
          for (int i = 0; i < contractParametersList.Length; ++i)
          {
            _contractParameters.Add(contractParametersList[i]);
          }
        }
        return true;
      }
      else
        return false;
    }


    /// <summary>
    /// Call this method to prepare the DataObject for drag&drop actions by storing the content of internal list.
    /// </summary>
    /// <param name="data">It's a caller's responsibility to call this method and pass in a valid instance.</param>
    public void PrepareDataObject(IDataObject data)
    {
      if (data == null) return;
      if (_instruments.Count > 0)
      {
        // put the textual representation of data
        var sb = "";
        foreach (var instrument in _instruments)
        {
          IInstrumentPersistDataAccess persistDataAccess = instrument;
          if (!String.IsNullOrEmpty(persistDataAccess.Symbol))
          {
            if (sb.Length > 0) sb += Environment.NewLine;
            sb += persistDataAccess.Symbol;
          }
        }
        // Gives plain-text targets such as editors something to paste; nothing is set when no
        // instrument has a symbol.
        if (!String.IsNullOrEmpty(sb)) data.SetData(sb);
        // set the data we keep internally
        data.SetData(_instruments.ToArray());
      }
      // Written even when the instrument list is empty. A receiver still ignores it then, because
      // PopulateFromDataObject needs instruments.
      if (_contractParameters.Count > 0) data.SetData(_contractParameters.ToArray());
    }

    public void Add(InstrumentPersistData persistData)
    {
      _instruments.Add(persistData);
    }

    public void Add(IEnumerable<InstrumentPersistData> persistDataList)
    {
      _instruments.AddRange(persistDataList);
    }

    public void AddContractParameters(ContractParameters contractParameters)
    {
      _contractParameters.Add(contractParameters);
    }

    public void AddContractParameters(IEnumerable<ContractParameters> contractParametersList)
    {
      _contractParameters.AddRange(contractParametersList);
    }

    public IList<InstrumentPersistData> DragList
    {
      get
      {
        return _instruments;
      }
    }

    public IList<ContractParameters> ContractParameters
    {
      get
      {
        return _contractParameters;
      }
    }

    /// <summary>
    /// Create DragAssist from a list of InstrumentData
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static DragAssist Create(IEnumerable<InstrumentData> list)
    {
      var instruments = new List<InstrumentPersistData>();
      foreach (InstrumentData instrument in list)
      {
        // Each instrument is converted once, at creation; later changes to the InstrumentData
        // objects are not reflected.
        instruments.Add(instrument.GetPersistData());
      }
      var retVal = new DragAssist(instruments);
      return retVal;
    }

    public static DragAssist Create(IEnumerable<InstrumentData> instrumentList, IEnumerable<ContractParameters> contractParametersList)
    {
      DragAssist dragAssist = Create(instrumentList);
      dragAssist.AddContractParameters(contractParametersList);
      return dragAssist;
    }

    public static void SetDataObjectContractParameters(IDataObject data, IEnumerable<ContractParameters> contractParametersList)
    {
      // Uses the same key as PrepareDataObject, so an object filled here can be read by
      // PopulateFromDataObject and the method below.
      data.SetData(typeof(ContractParameters[]).FullName, contractParametersList.ToArray());
    }
    public static IEnumerable<ContractParameters> GetDataObjectContractParameters(IDataObject data)
    {
      IEnumerable<ContractParameters> contractParametersList = null;
      if (data.GetDataPresent(typeof(ContractParameters[]).FullName))
      {
        // Returns null when the format is absent or the stored value is not a ContractParameters
        // sequence; data itself must not be null.
        contractParametersList = data.GetData(typeof(ContractParameters[]).FullName) as IEnumerable<ContractParameters>;
      }
      return contractParametersList;
    }
  }
}
