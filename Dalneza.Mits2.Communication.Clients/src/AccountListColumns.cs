namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Contains column names for the account list.
    /// </summary>
    internal static class AccountListColumns
    {
        /// <summary>
        /// The values are the column names exactly as they appear in the account data. Some differ
        /// from the constant names, such as ClientName, which is "Name".
        /// </summary>
        public const string ClientId = "ClientID";
        public const string AccountId = "AccountID";
        public const string TrialOnly = "TrialOnly";
        public const string LegalInstruments = "LegalInstruments";
        public const string ClientName = "Name";
        public const string BaseCurrency = "BaseCurrency";
        public const string DefaultBaseCurrency = "DefaultBaseCurrency";
        /// <summary>
        /// The constant name and the column name differ, so change only the constant name.
        /// </summary>
        public const string CommissionGroupId = "CommGroupID";
        public const string FXSpreadSet = "FXSpreadSet";
        public const string DirectMarketAccess = "DirectMarketAccess";

        /// <summary>
        /// Account value on forex  market maker
        /// Values: A(rm client 1), B (rm client 2), C (rm client 3)
        /// Tip - check in clients info iwindow 
        /// </summary>
        public const string ClientClassFX = "ClientClassFX";
        /// <summary>
        /// Column names must match the source data exactly, including case.
        /// </summary>
        public const string CFDBorrowingCostsActive = "CFDBorrowingCostsActive";
        public const string UseMarketConversionRate = "UseMarketConversionRate";
        public const string CurrencyCutProfileId = "CurrencyCutProfileID";
        public const string OwnerId = "OwnerID";
        public const string AccountType = "AccountType";
        public const string AllocationType = "AllocationType";
        /// <summary>
        /// SharingType maps to the column "Sharing", not "SharingType".
        /// </summary>
        public const string SharingType = "Sharing";
        public const string GroupId = "GroupID";
        public const string GroupDisplayName = "GroupDisplayName";
        public const string IndividualAccountMargining = "IndividualAccountMargining";
    }
}
