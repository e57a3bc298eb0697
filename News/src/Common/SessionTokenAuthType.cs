namespace News.Common
{
    public enum SessionTokenAuthType
    {
        /// <summary>
        /// Values are explicit and not consecutive; None is 0 and the default.
        /// </summary>
        None = 0,
        /// <summary>
        /// Live Production
        /// </summary>
        Live = 2,
        /// <summary>
        /// QA Production
        /// </summary>
        Simulation = 3,
        /// <summary>
        /// Internal System Test
        /// </summary>
        Test = 108,
        /// <summary>
        /// No session token: the configured user name and password log in, as with None.
        /// </summary>
        NoAuth = None,
        /// <summary>
        /// Session token of a Lantetix (Linux) trading server
        /// </summary>
        LantetixObjectToken = 109,
        /// <summary>
        /// Session token of a Banzai trading server
        /// </summary>
        BanzaiObjectToken = 110,
    }
}
