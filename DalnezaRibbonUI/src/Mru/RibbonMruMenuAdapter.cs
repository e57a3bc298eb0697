/*
 * Keeps a most-recently-used list of entries inside a ribbon application menu item and reports a
 * click on any entry as one event. Each Refresh first removes and disposes the previous entry
 * adapters and unsubscribes from the old models. It then builds one child adapter per model and
 * appends its UI to the menu item. Refresh depends on InitUI having run, because InitUI creates
 * the adapter list and arms the one-time separator. The model and adapter lists are filled
 * together and emptied together.
 */
namespace Dalneza.FrontEnd.ClientStation.RibbonUI.Mru
{
    using System;
    using System.Collections.Generic;
    using Dalneza.FrontEnd.ClientStation.Menus;
    using System.Windows.Controls.Ribbon;

    // 1 class
    internal class RibbonMruMenuAdapter : RibbonApplicationMenuItemAdapter, IMruMenuAdapter
    {
        /// <summary>
        /// Raised with this adapter as sender and the executed model in the args.
        /// </summary>
        public event EventHandler<MenuModelExecuteEventArgs> MruModelItemExecute;

        internal RibbonMruMenuAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter) : base(menuItem, ribbonAdapter)
        {
        }

        private List<RibbonMruMenuItemAdapter> MruAdapters { get; set; }
        /// <summary>
        /// Remembered so the Execute handlers can be detached on the next refresh or on disposal.
        /// </summary>
        private readonly List<IMenuItemModel> _mruModels = new List<IMenuItemModel>();
        private bool IsFirstRefresh { get; set; }
        public void Refresh(List<IMenuItemModel> mruMenuModels)
        {
            ClearAllMruAdapters();

            // The separator is never removed by ClearAllMruAdapters, so adding it once keeps
            // exactly one separator above the entries; three refreshes still give one separator.
            if (IsFirstRefresh)
            {
                RibbonApplicationMenuItem.Items.Add(new RibbonSeparator());
                IsFirstRefresh = false;
            }
            foreach (IMenuItemModel model in mruMenuModels)
            {
                model.Execute += MruMenuItemModelOnExecute;
                _mruModels.Add(model);
                RibbonMruMenuItemAdapter adapter = new RibbonMruMenuItemAdapter(model, RibbonAdapter);
                MruAdapters.Add(adapter);
                if (RibbonAdapter.MenuUI != null)
                {
                    adapter.MenuUI.ContextMenu = RibbonApplicationMenuItem.ContextMenu;
                }

                // Entries are appended after the existing items, in the order of mruMenuModels.
                RibbonApplicationMenuItem.Items.Add(adapter.MenuUI);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Subscribers are dropped first, so nothing is raised while entries are torn down.
                MruModelItemExecute = null;
                ClearAllMruAdapters();
            }

            base.Dispose(disposing);
        }

        protected override void InitUI()
        {
            IsFirstRefresh = true;
            base.InitUI();
            MruAdapters = new List<RibbonMruMenuItemAdapter>();
        }

        private void MruMenuItemModelOnExecute(object sender, EventArgs e)
        {
            if (MruModelItemExecute != null)
            {
                // The cast holds because Refresh attaches this handler only to IMenuItemModel
                // instances.
                MruModelItemExecute(this, new MenuModelExecuteEventArgs((IMenuItemModel) sender));
            }
        }

        private void ClearAllMruAdapters()
        {
            // Each entry's UI is taken out of the menu before its adapter is disposed.
            while (MruAdapters.Count > 0)
            {
                RibbonApplicationMenuItem.Items.Remove(MruAdapters[0].MenuUI);
                MruAdapters[0].Dispose();
                MruAdapters.RemoveAt(0);
            }

            foreach (IMenuItemModel model in _mruModels)
            {
                model.Execute -= MruMenuItemModelOnExecute;
            }

            _mruModels.Clear();
        }

    }
}
