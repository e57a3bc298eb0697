/*
 * A named, sealed list of notification messages built on ListBase.
 */
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class NotificationMessageList : ListBase<NotificationMessage>
    {
    }
}
