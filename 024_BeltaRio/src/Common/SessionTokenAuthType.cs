namespace BeltaRio.Common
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
    }
}
