/*
 * Keeps Account objects in an indexed list keyed by each account's AccountId, and hands out
 * read-only versions by copying when needed.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class AccountList : IndexedListBase<string, Account>
    {
        public AccountList()
        {
        }

        public AccountList(int capacity)
            : base(capacity)
        {
        }

        public AccountList(IEnumerable<Account> source)
            : base(source)
        {
        }

        /// <summary>
        /// An already read-only list is returned as is; a writable list is not frozen itself, but
        /// copied into a separate list that is then marked read-only.
        /// </summary>
        public AccountList AsReadOnly()
        {
            if (IsReadOnly)
            {
                return this;
            }
            else
            {
                AccountList accountList = new AccountList(this);
                accountList.MakeReadOnly();
                return accountList;
            }
        }

        protected override string GetKey(Account account)
        {
            return account.AccountId;
        }
    }
}
