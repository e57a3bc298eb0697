using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines constants that identify the appropriateness test system.
    /// </summary>
    [System.Serializable]
    public enum AppropriatenessTest
    {         
        /// <summary>
        /// Zero means no test system applies.
        /// </summary>
        None = 0,
        DalnezaDefault = 1,
    }   
}
