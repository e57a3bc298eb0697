namespace Dalneza.FrontEnd.ClientStation.Menus.MruMenus
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Dalneza.FrontEnd.ClientStation;

    /// <summary>
    /// Manages a <see cref="MruMenu"/>
    /// </summary>
    public class MruMenuManager
    {
        #region Data members

        /// <summary>
        /// The maximum size of the menu
        /// </summary>
        private static readonly int MaxMruSize = 4;
        
        #endregion
        #region Construction

        /// <summary>
        /// Creates a new MRU Menu Manager
        /// </summary>
        /// <param name="shellSettings">Must be provided. Provides local storage interface for MRU items.</param>
        /// <param name="mruAdapter">Must be provided. Provides an interface for refreshing visual MRU menu items.</param>
        /// <exception cref="ArgumentNullException">Thrown when a argument is null.</exception>
        public MruMenuManager(IShellSettings shellSettings, IMruMenuAdapter mruAdapter)
        {
            if (shellSettings == null)
            {
                throw new ArgumentNullException("shellSettings", "Must provide shell settings.");
            }

            if (mruAdapter == null)
            {
                throw new ArgumentNullException("mruAdapter", "Must provide a IMruMenuAdapter.");
            }

            this.MruItems = new List<string>();
            this.ShellSettings = shellSettings;
            this.MruAdapter = mruAdapter;

            // Loading also refreshes the adapter, so the menu shows the stored items as soon as
            // the manager is built.
            this.LoadMruListFromIShellSettings();
        }

        #endregion
        #region Properties
        
        /// <summary>
        /// Gets and sets the mruItems
        /// </summary>
        private List<string> MruItems { get; set; }

        /// <summary>
        /// Gets and sets the ShellSettings
        /// </summary>
        private IShellSettings ShellSettings { get; set; }

        /// <summary>
        /// Gets or sets acts as an adapter to consumers of this class.
        /// </summary>
        private IMruMenuAdapter MruAdapter { get; set; }

        /// <summary>
        /// Gets and sets whether this has been disposed
        /// </summary>
        private bool IsDisposed { get; set; }
        #endregion
        #region Member Functions

        /// <summary>
        /// Adds a new MRU item.
        /// </summary>
        /// <param name="mruFilePath">Absolute path to the MRU item.</param>
        /// <returns>Returns true if a valid item was added. False otherwise.</returns>
        public bool AddMruItem(string mruFilePath)
        {
            // Empty paths and files with .cst or .cdt extensions, compared case-insensitively, are
            // rejected and never enter the list.
            if (string.IsNullOrEmpty(mruFilePath) ||
                string.Compare(Path.GetExtension(mruFilePath), ".cst", true, CultureInfo.InvariantCulture) == 0 ||
                string.Compare(Path.GetExtension(mruFilePath), ".cdt", true, CultureInfo.InvariantCulture) == 0)
            {
                return false;
            }

            // Move to the top of the list
            this.MruItems.Remove(mruFilePath);
            // Removing before inserting keeps the list free of duplicates; re-adding an existing
            // path only moves it to the front. Paths are compared with case sensitivity.
            this.MruItems.Insert(0, mruFilePath);


            // At most one item can be over the limit after one insert, so dropping the item at
            // index MaxMruSize keeps the count at 4.
            this.RemoveOldestMruItemIfMaxSizeBreeched();

            var mruItemModels = this.BuildMruItemModels();
            this.MruAdapter.Refresh(mruItemModels);

            // The adapter is refreshed before the list is saved, and this happens on every
            // successful add.
            this.SaveMruListToIShellSettings();
            return true;
        }

        /// <summary>
        /// Removes an existing MRU item.
        /// </summary>
        /// <param name="mruFilePath">Absolute path to the MRU item.</param>
        public void RemoveMruItem(string mruFilePath)
        {
            // Nothing is refreshed or saved when the path was not in the list.
            if (this.MruItems.Remove(mruFilePath))
            {
                var mruItemModels = this.BuildMruItemModels();
                this.MruAdapter.Refresh(mruItemModels);
                this.SaveMruListToIShellSettings();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public void Dispose()
        {
            // The IsDisposed flag makes a repeated Dispose do nothing.
            if (!this.IsDisposed)
            {
                this.IsDisposed = true;
                this.MruItems.Clear();
                this.ShellSettings = null;
                ((IDisposable)this.MruAdapter).Dispose();
                this.MruAdapter = null;
            }
        }

        /// <summary>
        /// Checks to see if the mru size has been breeched; if so 
        /// removes the oldest mru item
        /// </summary>
        private void RemoveOldestMruItemIfMaxSizeBreeched()
        {
            if (this.MruItems.Count > MruMenuManager.MaxMruSize)
            {
                this.MruItems.RemoveAt(MruMenuManager.MaxMruSize);
            }
        }

        /// <summary>
        /// Loads the list from the IShellSettings.
        /// </summary>
        private void LoadMruListFromIShellSettings()
        {
            this.MruItems.Clear();

            // Empty slots are skipped, so a gap in the stored slots closes up and later items move
            // forward.
            if (!string.IsNullOrEmpty(this.ShellSettings.MruItem1))
            {
                this.MruItems.Add(this.ShellSettings.MruItem1);
            }

            if (!string.IsNullOrEmpty(this.ShellSettings.MruItem2))
            {
                this.MruItems.Add(this.ShellSettings.MruItem2);
            }

            if (!string.IsNullOrEmpty(this.ShellSettings.MruItem3))
            {
                this.MruItems.Add(this.ShellSettings.MruItem3);
            }

            if (!string.IsNullOrEmpty(this.ShellSettings.MruItem4))
            {
                this.MruItems.Add(this.ShellSettings.MruItem4);
            }
            var mruItemModels = this.BuildMruItemModels();
            this.MruAdapter.Refresh(mruItemModels);
        }

        /// <summary>
        /// Creates a list of IMruItemModels
        /// </summary>
        /// <returns>Returns the list of IMruItemModels </returns>
        private List<IMenuItemModel> BuildMruItemModels()
        {
            var mruItemModels = new List<IMenuItemModel>(this.MruItems.Count);
            var position = 0;
            foreach (var mruItem in this.MruItems)
            {
                #region Prepare

                // Ids follow list position, so after every reorder the item ids and mnemonic
                // digits are assigned again.
                var mruMenuId = this.GetMruMenuItemId(position);

                #endregion
                #region Perform

                var model = MruMenuManager.BuildModel(mruMenuId, mruItem, position);

                #endregion
                #region Finish

                mruItemModels.Add(model);
                ++position;
                #endregion
            }
            return mruItemModels;
        }

        /// <summary>
        /// Builds a IMruMenuItemModel
        /// </summary>
        /// <param name="mruMenuId">The menu item id</param>
        /// <param name="mruItemFilePath">The mru item file path</param>
        /// <param name="position">The position within the Mru group</param>
        /// <returns>Returns the built model</returns>
        private static IMenuItemModel BuildModel(int mruMenuId, string mruItemFilePath, int position)
        {
            #region Prepare

            // The menu text shows only the file name; the full path becomes the long text used for
            // the tooltip.
            var mruFileName = Path.GetFileName(mruItemFilePath);

            #endregion
            #region Perform

            var model = MenuFactory.CreateMenuItemModel(id: mruMenuId, 
                                                        text: mruFileName, 
                                                        longText: mruItemFilePath, 
                                                        iconIndex: -1, 
                                                        sortingGroup: 0, 
                                                        order: 0, 
                                                        position: position, 
                                                        menuType: MenuItemType.MruWorkspace);
            model.Enabled = true;

            #endregion
            #region Finish

            return model;

            #endregion
        }

        /// <summary>
        /// Persists the Mru collection to the IShellSettings.
        /// </summary>
        private void SaveMruListToIShellSettings()
        {
            if (this.ShellSettings != null)
            {
                // Unused slots are written as empty strings so that stale entries from a longer
                // list are cleared.
                this.ShellSettings.MruItem1 = this.MruItems.Count < 1 ? string.Empty : this.MruItems[0];
                this.ShellSettings.MruItem2 = this.MruItems.Count < 2 ? string.Empty : this.MruItems[1];
                this.ShellSettings.MruItem3 = this.MruItems.Count < 3 ? string.Empty : this.MruItems[2];
                this.ShellSettings.MruItem4 = this.MruItems.Count < 4 ? string.Empty : this.MruItems[3];
            }
        }

        /// <summary>
        /// Gets an ID for use in an IMenuItemModel that corresponds to the given list position.
        /// </summary>
        /// <param name="position">The position within the MRU list that the ID will correspond to.</param>
        /// <returns>The menu item ID.</returns>
        private int GetMruMenuItemId(int position)
        {
            // Position 0 gives -100 and position 3 gives -103. The ToolStripMenuItemAdapter turns
            // these back into digits 1 to 4.
            switch (position)
            {
                case 0:
                    return -100;
                case 1:
                    return -101;
                case 2:
                    return -102;
                case 3:
                    return -103;
                // A fifth position is logged and thrown; the size limit should keep this from
                // being reached.
                default:
                    var e = new InvalidOperationException("Too many MRU workspace items requested.");
                    ClientStation.Log.Error(e);

                    throw e;
            }
        }
        #endregion
    }
}
