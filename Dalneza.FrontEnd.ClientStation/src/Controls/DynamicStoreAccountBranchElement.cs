using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class DynamicStoreAccountBranchElement : DynamicStoreBranchElement, ILeafSearch<ClientAccountTreeBuilder.AccountCompare, Account>
    {
        /// <summary>
        /// Group accounts become AccountCollection elements, so CountAccounts skips them.
        /// </summary>
        public DynamicStoreAccountBranchElement(Account account) : base(StringHelper.GetString(account), account.IsGroup ? ElementType.AccountCollection : ElementType.Account)
        {
            Account = account;
            ImageIndex = UIHelper.GetAccountIconIndex(account);
        }

        public Account Account { get; }
        /// <summary>
        /// Returns true only when this element takes a slot: exact id matches go to slot 1, partial
        /// ones to slot 2.
        /// </summary>
        public bool Search(ClientAccountTreeBuilder.AccountCompare comparer, ref DynamicStoreTreeElement[] foundNodes)
        {
            //search on account id
            if (String.Compare(Account.AccountId, comparer.Pattern, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                //update node if the list is empty or less in priority that current account
                if (foundNodes[1] == null || comparer.Compare(((DynamicStoreAccountBranchElement)foundNodes[1]).Account, Account) > 0)
                {
                    foundNodes[1] = this;
                    return true;
                }
            }

            // Also reached by an exact match that did not take slot 1, since an exact id contains
            // itself.
            if (Account.AccountId.IndexOf(comparer.Pattern, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                //update node if the list is empty or less in priority that current account
                if (foundNodes[2] == null || comparer.Compare(((DynamicStoreAccountBranchElement) foundNodes[2]).Account, Account) > 0)
                {
                    foundNodes[2] = this;
                    return true;
                }
            }
            return false; ;
        }
    }
}
