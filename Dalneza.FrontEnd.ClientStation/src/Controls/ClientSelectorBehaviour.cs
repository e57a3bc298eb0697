/*
 * Supplies the display rules a client selector uses for Client items: list and selection text,
 * tooltips, type icons, drag and drop, and a preferred width. SetOwnerControl has to run first,
 * because the tooltip for Client.None and the drop handling read the ClientSelector it stores.
 * List text comes from GetItemText, and both tooltip methods append a base currency in
 * parentheses. A drag carries a Client, and a drop onto the owner selects that client if the owner
 * holds it.
 */
using System;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class ClientSelectorBehaviour : ItemSelectorBehaviourBase
    {
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Set by SetOwnerControl. It stays null when the owner is not a ClientSelector, and the
        /// drag handlers then do nothing.
        /// </summary>
        private ClientSelector _clientSelector;

        public override string GetItemToolTipForSelection(object item)
        {
            if (item == null) 
                throw new ArgumentNullException("item");

            Client client = item as Client;
            var toolTip = base.GetItemToolTipForSelection(item);

            // Client.None, the all-clients entry, always gets the selector's default currency,
            // even when the base text is empty; for example, text X and currency USD give "X
            // (USD)".
            if (client == Client.None) 
                return string.Format("{0} ({1})",toolTip,_clientSelector.DefaultBaseCurrency);

            // Other clients get their own currency only when there is text to append it to. Items
            // that are not Clients keep the base tooltip unchanged.
            if (client != null && !string.IsNullOrEmpty(toolTip))
                toolTip = string.Format("{0} ({1})", toolTip, client.DefaultBaseCurrency);

            return toolTip;
        }

        public override string GetItemToolTipForList(object item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            Client client = item as Client;
            var toolTip = GetItemTextForList(item);

            if (client == Client.None)
                return string.Format("{0} ({1})", toolTip, _clientSelector.DefaultBaseCurrency);

            if (client != null && !string.IsNullOrEmpty(toolTip))
                toolTip = string.Format("{0} ({1})", toolTip, client.DefaultBaseCurrency);
            
            return toolTip;
        }

        public override string GetItemTextForList(object item)
        {
            return GetItemText(item);
        }

        public string GetItemText(object item)
        {
            if (item == null) 
                throw new ArgumentNullException("item");

            // This is a direct cast, so an item that is not a Client throws InvalidCastException
            // here, and so does the list tooltip that calls this method.
            Client client = (Client) item;

            if (client == Client.None) 
                return Strings.AllClientsSelection;

            return client.DisplayName;
        }

        public override int GetItemImageIndex(object item)
        {
            if (item == null) 
                throw new ArgumentNullException("item");

            Client client = (Client) item;
            return UIHelper.GetClientTypeIconIndex(client.ClientType);
        }

        public override int GetCurrentItemImageIndex(object currentItem)
        {
            if (currentItem == null) 
                throw new ArgumentNullException("currentItem");
            
            Client client = (Client) currentItem;
            return UIHelper.GetClientTypeIconIndex(client.ClientType);
        }

        public override void SetOwnerControl(IItemSelector itemSelector)
        {
            _clientSelector = itemSelector as ClientSelector;
        }

        public override void OnBeforeDragAndDrop(BeforeDragAndDropEventArgs args)
        {
            if (_clientSelector == null)
                return;

            // With nothing selected, the drag carries Client.None rather than null.
            _clientSelector.DoDragDrop(_clientSelector.SelectedClient ?? Client.None);
        }

        public override void OnDragEnter(object sender, DragEventArgs e)
        {
            if (e == null) 
                throw new ArgumentNullException("e");

            Client client = e.Data.GetData(typeof (Client)) as Client;
            
            // Copy is offered only for a Client this selector holds; anything else shows the
            // no-drop effect.
            if(client != null && _clientSelector != null &&  _clientSelector.ContainsClient(client))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        public override void OnDragDrop(object sender, DragEventArgs e)
        {
            if (e == null) 
                throw new ArgumentNullException("e");
            
            // && binds tighter than ||, so this returns when there is no owner or when the effect
            // is neither Copy nor Move.
            if(_clientSelector == null || e.Effect != DragDropEffects.Copy && e.Effect != DragDropEffects.Move)
                return;

            Client client = e.Data.GetData(typeof (Client)) as Client;

            // The selection is assigned only when it differs, so the current client is not set
            // again.
            if (client != null && _clientSelector != null &&  _clientSelector.ContainsClient(client) && _clientSelector.SelectedClient != client)
            {
                _clientSelector.SelectedClient = client;
            }
        }

        public override int GetDesiredWidth()
        {
            return 400;
        }
    }
}
