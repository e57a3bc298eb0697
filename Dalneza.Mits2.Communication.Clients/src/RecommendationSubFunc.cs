/*
 * Sub-function codes for recommendation requests: None = 0, GetRecommendation = 1, UserState = 2.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    #region Enumerations

    [Serializable]
    internal enum RecommendationSubFunc
    {
        None = 0,
        GetRecommendation,
        UserState,
    }

    #endregion
}
