using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
    /// <summary>
    /// This combobox is used to display the saved queries for news 2
    /// </summary>
    public class AdvancedSearchComboBox : ComboBox
    {
        /// <summary>
        /// the key in the data for the query names strings
        /// </summary>
        private const string PersistKeySavedQueries = "SavedQueries";
        /// <summary>
        /// the key in the data for the query name guid strings
        /// </summary>
        private const string PersistKeySavedQueryGuids = "SavedQueriesGuids";
        /// <summary>
        /// the displayed equavalent of the string being used as a key in the queries dictionary
        /// </summary>
        private readonly string _unsavedSearchString;
        public string UnsavedSearchString
        {
            get
            {
                return _unsavedSearchString;
            }
        }

        public int QueryCount
        {
            get
            {
                return _queries.Count;
            }
        }
        /// <summary>
        /// the backing list for this combo's data source
        /// </summary>
        private List<string> _datasource;
        /// <summary>
        /// the list of the saved queries
        /// </summary>
        private Dictionary<string, News2Query> _queries = new Dictionary<string, News2Query>();
        public News2Query CurrentQuery
        {
            get
            {
                // Never null: text that names no saved query yields an empty query.
                return GetQuery(Text) ?? new News2Query();
            }
        }
        public Dictionary<string, News2Query> Queries
        {
            get
            {
                // Returns a copy, so changes to it do not reach the combo.
                return new Dictionary<string, News2Query>(_queries);
            }
        }
        /// <summary>
        /// if true adds an empty string at the beginning of the saved queries list
        /// </summary>
        public bool ShowEmptySearch { get; set; }
        /// <summary>
        /// datasource is put in by value so we need new changes to the data source to persist, we use this to dertmine if a data source change was the cause
        /// </summary>
        private bool _updatingDatasource;


        private Dictionary<string, string> _nameResolver = new Dictionary<string, string>();

        /// <summary>
        /// create a new instance of the combo box
        /// </summary>
        public AdvancedSearchComboBox()
        {
            _unsavedSearchString = Strings.AdvancedSearch;
            DrawItem += AdvancedSearchComboBox_DrawItem;
            DropDownStyleChanged += AdvancedSearchComboBox_DropDownStyleChanged;
        }


        /// <summary>
        /// a quick test to tell if a name is the unsaved search string, or a blank string (the latter which occurs when the query is the default)
        /// </summary>
        /// <param name="name">the name of the search string to test</param>
        /// <returns>is this an unsaved search</returns>
        public bool IsSearchUnsaved(string name)
        {
            // Null, empty and the unsaved label all count as unsaved, and PersistState never
            // writes these.
            return string.IsNullOrEmpty(name) || name == _unsavedSearchString;
        }
        /// <summary>
        /// updates the list of saved searches that are displayed
        /// </summary>
        private void UpdateDataSource()
        {
            try
            {
                // Suppresses OnSelectedValueChanged while DataSource rebinds. The finally block
                // resets the flag even if binding throws.
                _updatingDatasource = true;
                _datasource = new List<string>(_queries.Keys);
                _datasource.Sort();
                if (ShowEmptySearch)
                {
                    // The blank entry is inserted after sorting so it stays first.
                    _datasource.Insert(0, "");
                }
                DataSource = _datasource;
            }
            finally
            {
                _updatingDatasource = false;
            }
            
        }
        /// <summary>
        /// loads in the state
        /// </summary>
        /// <param name="data">the persisted data source</param>
        public void UpdateState(IPersistedDataGetter data)
        {
            string[] names = data.GetValue(PersistKeySavedQueries, new string[0]);
            string[] guids = data.GetValue(PersistKeySavedQueryGuids, new string[0]);
            //lets find the currently selected display
            string stateDisplay = Text;
            //build the name resolver
            //String -> String
            var nameResolver = new Dictionary<string, string>();
            // guids[i] pairs with names[i]. A guids array longer than names, or a repeated guid,
            // throws here.
            for (int i = 0; i < guids.Length; i++)
            {
                nameResolver.Add(guids[i], names[i]);
            }
            //build the queries dict
            //name -> query
            var queryDict = new Dictionary<string, News2Query>();
            foreach (string name in names)
            {
                // Each query is stored under its own key, for example "SavedQueries$Energy".
                var query = News2Query.LoadQuery(data, PersistKeySavedQueries + "$" + name);
                queryDict[name] = query;
            }
            //get the query display name
            string stateGuid = FindGuidFromName(Text);
            //if we aren't disabling search queries
            if (stateGuid != null)
            {
                //if reqested query was not loaded
                if (!nameResolver.TryGetValue(stateGuid, out stateDisplay))
                {
                    // The selected guid is no longer saved, so no name is restored.
                    stateDisplay = "";
                }
            }
            //if the desired display name is not in the query list
            if (!queryDict.ContainsKey(stateDisplay))
            {
                //if no query had been selected
                if (CurrentQuery.IsEmpty)
                {
                    stateDisplay = "";
                }
                //read the value into the query and use the unsaved search display
                else
                {
                    //set the old query to unsaved
                    queryDict[_unsavedSearchString] = CurrentQuery;
                    stateDisplay = _unsavedSearchString;
                }
            }
            //set the new values
            _queries = queryDict;
            _nameResolver = nameResolver;
            UpdateDataSource();
            //if we dont have any query to go back to
            if (String.IsNullOrEmpty(stateDisplay))
            {
                // The selection is cleared first so that blank text does not leave the previous
                // item selected.
                SelectedIndex = -1;
            }
            Text = stateDisplay;
        }
        /// <summary>
        /// persists the state
        /// </summary>
        /// <param name="data">the data to persist to</param>
        public void PersistState(IPersistedDataSetter data)
        {
            List<string> names = new List<string>();
            List<string> guids = new List<string>();
            foreach (var query in Queries)
            {
                if (IsSearchUnsaved(query.Key))
                {
                    continue;
                }
                names.Add(query.Key);
                query.Value.SaveQuery(data, PersistKeySavedQueries + "$" + query.Key);
                // A name keeps its guid across saves, and only new names get a fresh one. Guids
                // are written in the same order as names.
                if (!_nameResolver.ContainsValue(query.Key))
                {
                    string guid = Guid.NewGuid().ToString();
                    guids.Add(guid);
                    _nameResolver.Add(guid, query.Key);
                }
                else
                {
                    guids.Add(FindGuidFromName(query.Key));
                }
            }
            //we save the queries list and the names out
            data.SetValue(PersistKeySavedQueries, names.ToArray());
            data.SetValue(PersistKeySavedQueryGuids, guids.ToArray());
        }
        /// <summary>
        /// takes the current query out of the list
        /// </summary>
        public void RemoveCurrentQuery()
        {
            // Rebinds without the _updatingDatasource guard, so OnSelectedValueChanged runs for
            // this change.
            _queries.Remove(Text);
            string guid = FindGuidFromName(Text);
            Text = "";
            if (guid != null) _nameResolver.Remove(guid);
            DataSource = new List<string>(_queries.Keys);
        }

        /// <summary>
        /// Linear search that returns the first guid for the name, or null when the name has none.
        /// </summary>
        public string FindGuidFromName(string name)
        {
            foreach (var pair in _nameResolver)
            {
                if (pair.Value == name)
                {
                    return pair.Key;
                }
            }
            return null;
        }
        /// <summary>
        /// updates the query state and display
        /// </summary>
        /// <param name="name"></param>
        /// <param name="query"></param>
        public void SetQuery(string name, News2Query query)
        {
            //if we are updating the unsaved query don't store it off
            if (name != null && name != "")
            {
                _queries[name] = query;
            }
            UpdateDataSource();
            SelectedIndex = _datasource.IndexOf(name);
            Text = name;
        }

        public void OverwriteQuery(string oldName, string newName, News2Query query)
        {
            _queries.Remove(oldName);
            string guid = FindGuidFromName(oldName);
            // The guid moves to the new name, so its persisted identity survives the rename. A
            // name without a guid gets one on the next PersistState.
            if (guid != null)
            {
                _nameResolver[guid] = newName;
            }
            _queries[newName] = query;
            UpdateDataSource();
            SelectedIndex = _datasource.IndexOf(newName);
            Text = newName;
        }

        /// <summary>
        /// finds a query by the name
        /// </summary>
        /// <param name="name">the name of the query to find</param>
        /// <returns>the found query, or null if none is found</returns>
        public News2Query GetQuery(string name)
        {
            News2Query query = null;
            // A null name throws ArgumentNullException from the dictionary.
            _queries.TryGetValue(name, out query);
            return query;
        }
        /// <summary>
        /// handles updating the datasource when we unsave the in progress search
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectedValueChanged(EventArgs e)
        {
            if (!_updatingDatasource)
            {
                
                // Moving off the unsaved entry drops it and rebuilds the list. Text is restored
                // because rebinding changes it.
                if (!UnsavedSearchString.Equals(SelectedValue) && _queries.Remove(UnsavedSearchString))
                {
                    //we have unselected the Untitled value
                    var text = Text;
                    UpdateDataSource();
                    Text = text;
                }
                // Listeners never see changes caused by rebinding the data source.
                base.OnSelectedValueChanged(e);
            }
        }
        /// <summary>
        /// switches to owner draw for drop down lists, so the special case can be drawn
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedSearchComboBox_DropDownStyleChanged(object sender, EventArgs e)
        {
            if (this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                // Owner draw is used only for DropDownList, so the unsaved entry can be styled.
                DrawMode = DrawMode.OwnerDrawFixed;                
            }
            else
            {
                DrawMode = DrawMode.Normal;                
            }
        }

        private void AdvancedSearchComboBox_DrawItem(Object sender, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = e.Bounds;
            // Index is -1 when there is no item to draw, and nothing is drawn then.
            if (e.Index >= 0)
            {
                if ((e.State & DrawItemState.Disabled) == 0)
                {
                    e.DrawBackground();
                }

                // Items are strings because the data source is always a List<string>.
                String s = (String)Items[e.Index];
                using (var sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Near;
                    if ((e.State & DrawItemState.Disabled) != 0)
                        e.Graphics.DrawString(s, e.Font, SystemBrushes.GrayText, rect, sf);
                    else
                    using (var brush = new SolidBrush(e.ForeColor))
                    {
                        // The unsaved entry is drawn in bold italic to mark it apart from saved
                        // queries.
                        if (s == _unsavedSearchString )
                        {
                            using (var font = new Font(e.Font, FontStyle.Italic | FontStyle.Bold))
                            {
                                e.Graphics.DrawString(s, font, brush, rect, sf);
                            }
                        }
                        else
                        {
                            e.Graphics.DrawString(s, e.Font, brush, rect, sf);
                        }
                    }
                }
                e.DrawFocusRectangle();
            }
        }
    }
}
