/*
 * Disposable service that requests disclaimers, answers them and removes them from DisclaimerList,
 * with DisclaimersUpdated raised on changes.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface IDisclaimerSystem : IDisposable
    {
        event EventHandler<DisclaimerRequestReceivedEventArgs> DisclaimersUpdated;

        DisclaimerInfoList DisclaimerList { get; }

        /// <summary>
        /// requestId comes back through out; disclaimerKey and groupKey are optional and default to
        /// null.
        /// </summary>
        bool RequestDisclaimers(out int requestId, DisclaimerTypes disclaimertype, bool reducedData, string disclaimerKey = null, string groupKey = null);

        bool Respond(int disclaimerId, DisclaimerResponseTypes responseType, int version, int revision, string langaugeCode);

        void RemoveDisclaimer(int disclaimerId);
    }
}
