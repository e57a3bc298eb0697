/*
 * Serializable list kinds numbered 1 to 7, each with a COM alias name. Zero is not a member, so an
 * unset ListType field holds an unnamed value and ToString gives "0".
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable] public enum ListType
    {
        [ComAliasName("ClmListInstruments")]    ListInstruments = 1,
        [ComAliasName("ClmListAmounts")]        ListAmounts = 2,
        [ComAliasName("ClmListClientStatus")]   ListClientStatus = 3,
        [ComAliasName("ClmListAccounts")]       ListAccounts = 4,
        [ComAliasName("ClmListOpenOrders")]     ListOpenOrders = 5,
        [ComAliasName("ClmListOpenPositions")]  ListOpenPositions = 6,
        [ComAliasName("ClmListActivity")]       ListActivity = 7
    }
}
