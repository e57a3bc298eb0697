/*
 * Turns the client hierarchy from IClientInformation into a list of display tree nodes for owners,
 * clients, account-group folders and accounts, plus a count of the accounts shown.
 * BuildClientAccountTreeElements starts at the root client. AddClient and MakeClient recurse
 * through sub-clients, and AddAccountFolders, AddAccountGroup and AddAccounts attach accounts once
 * the view reaches ViewState.Accounts. A text filter is passed down until a client's display name
 * matches it, and everything below that client is then shown. Otherwise only accounts whose id
 * matches survive, and filtered-out clients and empty folders are pruned. FindElementFromString
 * searches a built tree for an account by id text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class ClientAccountTreeBuilder
    {
        /// <summary>
        /// Members are compared with &lt; to decide how deep the tree goes: Owners shows only
        /// partner clients, Clients adds all clients, and Accounts adds account folders and
        /// accounts, so reordering the members changes every one of those checks.
        /// </summary>
        public enum ViewState
        {
            Owners,
            Clients,
            Accounts,
        }

        private readonly IClientInformation _clientInformation;

        public ClientAccountTreeBuilder(IClientInformation clientInformation)
        {
            _clientInformation = clientInformation;
        }

        /// <summary>
        /// Builds the client topology as a displayable tree
        /// </summary>
        /// <returns>The client info in a navigable list</returns>
        public List<DynamicStoreTreeElement> BuildClientAccountTreeElements(ViewState viewState, string txtFilter, out long accountCount, out long accountTotal)
        {
            var clientTreeElements = new List<DynamicStoreTreeElement>();
            try
            {
                // Starts at the root client from ClientInfo, and the recursion through AddClient
                // and MakeClient fills the list, which holds at most that one root element.
                AddClient(clientTreeElements, _clientInformation.ClientInfo, viewState, txtFilter);
            }
            catch (Exception ex)
            {
                // Non-critical failures are logged and the partly built list is still returned, so
                // the caller may get an incomplete or empty tree rather than an exception.
                if (Util.IsCriticalException(ex))
                    throw;

                ClientStation.Log.Error("ClientAccountTreeHelper - failed to build client account tree.", ex);
            }

            // accountCount is the number of Account nodes that survived filtering, while
            // accountTotal counts every known account, e.g. 3 of 40 when a filter narrows the
            // view; accountTotal is 0 when Accounts is null.
            accountCount = 0;
            foreach (var element in clientTreeElements)
            {
                accountCount += CountAccounts(element);
            }
            accountTotal = _clientInformation?.Accounts?.Count ?? 0;
            return clientTreeElements;
        }

        public static DynamicStoreTreeElement FindElementFromString(List<DynamicStoreTreeElement> treeElements, string search)
        {
            // The tree search writes candidate matches into fixed slots of this array; the account
            // element's Search uses slots 1 and 2 for exact and partial account id matches.
            var foundNodes = new DynamicStoreTreeElement[9];

            DynamicTreeHelper.FindElementFromString<AccountCompare, DynamicStoreAccountBranchElement, Account>(treeElements, new AccountCompare {Pattern = search}, ref foundNodes);
            return DynamicTreeHelper.SelectFirstElement<DynamicStoreAccountBranchElement>(foundNodes);
        }

        /// <summary>
        /// Recursive count of the nodes typed Account; client nodes and group-folder nodes add
        /// nothing themselves, but their children are still walked.
        /// </summary>
        private int CountAccounts(DynamicStoreTreeElement element)
        {
            int result = 0;
            if (element.ElementType == ElementType.Account)
            {
                result++;
            }

            var cellElement = element as DynamicStoreBranchElement;
            if (cellElement?.Children != null)
            {
                foreach (DynamicStoreTreeElement child in cellElement.Children)
                {
                    result += CountAccounts(child);
                }
            }
            return result;
        }

        private void AddClient(List<DynamicStoreTreeElement> parent, Client client, ViewState viewState, string txtFilter)
        {
            // If the account matches the filter, reset the filter for our children
            if (AllowByTextFilter(client, txtFilter))
            {
                // A matching client name makes all of its accounts and sub-clients visible, e.g.
                // filter "north" matching client "North Bank" shows every account beneath it.
                txtFilter = null;
            }

            var elem = MakeClient(client, viewState, txtFilter);

            // Don't add the node if there are no children due to filtering.
            if (elem != null && txtFilter == null && viewState < ViewState.Accounts || elem?.Children?.Count > 0)
            {
                // Because && binds tighter than ||, a node is kept when it is unfiltered in the
                // Owners or Clients view, or whenever it ended up with children; in the Accounts
                // view a client whose accounts all failed the filter is dropped, and a null
                // element from MakeClient is never added.
                parent.Add(elem);
            }
        }

        private void AddClient(DynamicStoreBranchElement parent, Client client, ViewState viewState, string txtFilter)
        {
            // If the account matches the filter, reset the filter for our children
            if (AllowByTextFilter(client, txtFilter))
            {
                txtFilter = null;
            }

            var elem = MakeClient(client, viewState, txtFilter);

            // Don't add the node if there are no children due to filtering.
            if (elem != null && txtFilter == null && viewState < ViewState.Accounts || elem?.Children?.Count > 0)
            {
                parent.Add(elem);
            }
        }

        // Expose subclients as subfolders
        private DynamicStoreBranchElement MakeClient(Client client, ViewState viewState, string txtFilter)
        {
            // In the Owners view only partner clients get a node, and returning null here drops
            // the whole subtree below a non-partner client.
            if (!client.IsPartner && viewState < ViewState.Clients)
                return null;

            var elem = new DynamicStoreClientBranchElement(client);

            if (client.ClientType == ClientTypes.Banking || client.ClientType == ClientTypes.Partner)
            {
                // Maybe add workspaces if present
                var subClients = _clientInformation.Clients.Where(c => c.Owner == client && c != client).ToList();
                if (subClients.Any())
                {
                    // Passing true forces at least one group folder, so the client's own accounts
                    // sit in a folder next to the sub-client nodes instead of being mixed in among
                    // them.
                    AddAccountFolders(elem, client, viewState, txtFilter, true);

                    subClients.Sort(new ClientSelector.ClientLevelTypeAndIdComparer());
                    foreach (var subClient in subClients)
                    {
                        // Apparently there are some clients who are marked as a Bank, but are not their own owners.
                        // We don't want to add these under themselves since they are not an owner. They will be added elsewhere.
                        if (client == subClient.Owner && client != subClient)
                        {
                            AddClient(elem, subClient, viewState, txtFilter);
                        }
                    }
                }
                else
                {
                    AddAccountFolders(elem, client, viewState, txtFilter, false);
                }
            }
            else
            {
                // Client has been marked their own owner, so can't have subclients.
                AddAccountFolders(elem, client, viewState, txtFilter, false);
            }

            return elem;
        }

        private void AddAccountFolders(DynamicStoreBranchElement parent, Client client,
                                       ViewState viewState, string txtFilter, bool alwaysShowFolder)
        {
            // Account folders exist only in the Accounts view.
            if (viewState < ViewState.Accounts)
            {
                return;
            }

            IEnumerable<Account> accounts = _clientInformation.GetAccounts(client.ClientId);
            // These are the distinct groups of this client's accounts, ordered by GroupComparer.
            // Two or more groups give one folder per group, e.g. groups A and B yield two folders.
            // With one group or none, the code either shows a single All folder or lists the
            // accounts directly.
            var accountGroups = accounts.Select(a => a.AccountGroup).Distinct().OrderBy(o => o, new GroupComparer()).ToList();
            if (accountGroups.Count > 1)
            {
                foreach (var accountGroup in accountGroups)
                {
                    AddAccountGroup(accountGroup, parent, client, viewState, txtFilter);
                }
            }
            else if (alwaysShowFolder)
            {
                AddAccountGroup(AccountGroup.All, parent, client, viewState, txtFilter);
            }
            else
            {
                // A null group means AddAccounts applies no group filtering.
                AddAccounts(parent, client, viewState, txtFilter, null);
            }
        }

        private void AddAccountGroup(AccountGroup accountGroup, DynamicStoreBranchElement parent, Client client,
                                     ViewState viewState, string txtFilter)
        {
            if (viewState < ViewState.Accounts)
            {
                return;
            }

            // The folder node is built from the group as an account of this client, and it is
            // attached to the parent only if filtering left it at least one account, so empty
            // folders never appear.
            var elem = new DynamicStoreAccountBranchElement(accountGroup.AsAccount(client));
            AddAccounts(elem, client, viewState, txtFilter, accountGroup);
            if (elem.Children?.Count > 0)
            {
                parent.Add(elem);
            }
        }

        private void AddAccounts(DynamicStoreBranchElement parent, Client client, ViewState viewState, string txtFilter, AccountGroup accountGroup)
        {
            if (viewState < ViewState.Accounts)
            {
                return;
            }

            // Accounts are fetched again on each call, so with several groups the client's
            // accounts are read once per folder and then narrowed to that folder's group.
            IEnumerable<Account> accounts = _clientInformation.GetAccounts(client.ClientId);
            if (!String.IsNullOrEmpty(txtFilter))
            {
                accounts = accounts.Where(a => AllowByTextFilter(a, txtFilter)).ToList();
            }

            // The All group and a null group both skip group filtering, so an All folder lists
            // every account that passed the text filter.
            if (accountGroup != null && accountGroup.GroupId != AccountGroup.All.GroupId)
            {
                accounts = accounts.Where(a => a.AccountGroup.GroupId == accountGroup.GroupId).ToList();
            }

            foreach (var account in accounts)
            {
                parent.Add(new DynamicStoreAccountBranchElement(account));
            }
        }

        /// <summary>
        /// A null client is rejected and an empty or null filter admits everything; otherwise
        /// DisplayName must contain the filter text.
        /// </summary>
        private static bool AllowByTextFilter(Client client, string txtFilter)
        {
            if (client == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(txtFilter))
            {
                return true;
            }

            bool textMatch = false;
            if (IsFilterMatch(client.DisplayName, txtFilter))
            {
                textMatch = true;
            }
            return textMatch;
        }
        /// <summary>
        /// Same rule as the client overload, but matched against AccountId, e.g. filter "07" admits
        /// account "A-1070".
        /// </summary>
        private static bool AllowByTextFilter(Account account, string txtFilter)
        {
            if (account == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(txtFilter))
            {
                return true;
            }

            bool textMatch = false;
            if (IsFilterMatch(account.AccountId, txtFilter))
            {
                textMatch = true;
            }
            return textMatch;
        }

        /// <summary>
        /// Case-insensitive under the current culture, with substring matching by default, which is
        /// the only mode the two callers here use. Empty text or an empty filter gives false, which
        /// is why both AllowByTextFilter overloads test for an empty filter first.
        /// </summary>
        private static bool IsFilterMatch(string text, string filter, bool exactMatch = false)
        {
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            if (String.IsNullOrEmpty(filter))
            {
                return false;
            }

            if (exactMatch) // exact match
            {
                int match = String.Compare(text, filter, StringComparison.CurrentCultureIgnoreCase);

                return match == 0;
            }
            else
            {
                int index = text.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase);

                return index != -1;
            }
        }
        /// <summary>
        /// Pattern carries the search text into the tree search, and Compare reports every pair as
        /// equal, so an element already sitting in a result slot is not replaced by a later one.
        /// </summary>
        public class AccountCompare: IComparer<Account>, IComparerWithPattern
        {
            public int Compare(Account accountX, Account accountY)
            {
                return 0;
            }
            public String Pattern { get; set; }
        }
    }
}
