/*
 * Holds a grid's search text and filter flag and saves or loads them as two keyed values through
 * the persisted-data interfaces, optionally under a key prefix. The overloads without a prefix
 * pass null, which leaves both keys bare.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
   public class FilterAndHighlightControlState : IControlState
   {
      private const string SearchStringName = "SearchString";
      private const string IsFilteredName = "IsFiltered";

      public bool IsFiltered { get; set; }
      public string SearchString { get; set; }

      public FilterAndHighlightControlState(string searchString, bool isFilterer)
      {
         SearchString = searchString;
         IsFiltered = isFilterer;
      }

      #region IControlState
      public bool Load(IPersistedDataGetter data, string prefix)
      {
         // Missing keys fall back to false and an empty string, so Load always reports success.
         IsFiltered = data.GetValue(KeyFor(prefix, IsFilteredName), false);
         SearchString = data.GetValue(KeyFor(prefix, SearchStringName), string.Empty);
         return true;
      }

      public void Save(IPersistedDataSetter data, string prefix)
      {
         data.SetValue(KeyFor(prefix, SearchStringName), SearchString);
         data.SetValue(KeyFor(prefix, IsFilteredName), IsFiltered);
      }

      public bool Load(IPersistedDataGetter data)
      {
         return Load(data, null);
      }

      public void Save(IPersistedDataSetter data)
      {
         Save(data, null);
      }

      private static string KeyFor(string keyPrefix, string key)
      {
         // A null or empty prefix leaves the key unchanged; otherwise the two are joined with no
         // separator, e.g. prefix "Grid1" gives "Grid1IsFiltered".
         return string.IsNullOrEmpty(keyPrefix) ? key : keyPrefix + key;
      }
      #endregion
   }
}
