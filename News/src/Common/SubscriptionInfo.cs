using System;
using System.Globalization;

namespace News.Common
{
    public class SubscriptionInfo
    {
        public string SubscriptionId { get; private set; }
        public int UserId { get; private set; }

        /// <summary>
        /// Identifies the current subscription made by a user so that requests that are made to the server are associated with the
        /// correct callback.
        /// </summary>
        /// <param name="subscriptionId">A user's subscription identifier.</param>
        public SubscriptionInfo(int userId, string subscriptionId)
        {
            this.UserId = userId;
            this.SubscriptionId = subscriptionId;
        }

        public override bool Equals(object obj)
        {
            SubscriptionInfo info = obj as SubscriptionInfo;

            // Equal only when both user id and subscription id match; the ids are compared with
            // ordinal string equality.
            return info != null && info.UserId == this.UserId && info.SubscriptionId == this.SubscriptionId;
        }

        public override int GetHashCode()
        {
            // Uses both fields Equals compares, so equal infos hash alike when used as keys;
            // SubscriptionId must be non-null here.
            return (13 * 7 + SubscriptionId.GetHashCode()) * 7 + UserId.GetHashCode();
        }

        public override String ToString()
        {
            return String.Format(CultureInfo.CurrentCulture, "[User:{0}, SubscriptionId: {1}]", this.UserId, this.SubscriptionId);
        }
    }
}
