using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Indicates whether the trading server is a production or a simulation server.
    /// </summary>
    [Serializable]
    public enum ServerType
    {
        /// <summary>Undefined and invalid.</summary>
        None = 0,

        /// <summary>Production trading server (mi2 + Reuters live prices).</summary>
        Live = 1,

        /// <summary>Simulation server (random locally generated prices).</summary>
        Simulation = 2,
        Trading = 3,
        AccountManager = 4,
        Linux = 5,
    }
}
