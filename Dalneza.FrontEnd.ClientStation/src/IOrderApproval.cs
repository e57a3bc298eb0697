/*
 * Disposable approval contract: check CanApprove, call Approve, read IsApproved, and subscribe to
 * Refresh.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IOrderApproval : IDisposable
    {
        bool CanApprove { get; }
        void Approve();
        bool IsApproved { get; }

        event EventHandler Refresh;
    }
}
