using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>Represents the pre-allocation key used to bypass the broker's default allocation rules for an Order or Position.</summary>
    /// <remarks><para>If AllocationKeyId is set to <see cref="MitsSession.OptionOfferSuppliedClusterToUseAllocationKey"/> the trade will be allocated according to the key specified by the option introducing broker (or feed).</para>
    /// <para>With PositionBuildUp:
    /// When a position is closed, all opening trades associated with it will be attributed to the same account. In FIFO mode, trades belonging
    /// to different positions may fall into the same cluster if they are close in time and have the same exposure. When a BuildUp position is
    /// closed, only trades referencing that position will be taken into account, generating allocation orders far more precise, that will updates
    /// less the connection and will take less time to execute.</para>
    /// <para>A golden rule to remember: position buildup allocation will be different in open orders, open positions or closed positions completeness.
    /// If a user creates an order, it will use the provided key.
    /// While the order has no referenced positions, the server will not know how to calculate the allocation. 
    /// When the order becomes an actual position, the server will then be able to apply the position buildup approach. 
    /// Closing a position will send the default allocation key again so if there is no position building for now, the server will apply the default key attributed for this client.</para>
    /// <para>Warning, PositionBuildUp is limited to 10000 trades by cluster. If this limit is exceeded, there is an automatic fallback to normal process.
    /// This will save time and resource for the server. </para></remarks>
    /// <seealso cref="MitsSession.DeletePreAllocationKey"/>
    /// <seealso cref="MitsSession.SaveAllocationAccount"/>
    /// <seealso cref="Instrument.AllocationParameters"/>
    [DebuggerDisplay("AllocationKeyId={AllocationKeyId}, PositionBuildUp={PositionBuildUp}")]
    public sealed class AllocationParameters : FreezableObject, System.IEquatable<AllocationParameters>
    {
        /// <summary>
        /// The fields are read directly by the copy constructor and Equals, so those paths skip the
        /// read-only check.
        /// </summary>
        int _allocationKeyId;
        bool _positionBuildUp;

        /// <summary>The unique key ID assigned by the server (and the website) when it was created</summary>
        public int AllocationKeyId
        {
            get
            {
                return _allocationKeyId;
            }
            set
            {
                // Throws once the object has been frozen, so shared read-only instances cannot be
                // changed.
                CheckReadOnly();
                _allocationKeyId = value;
            }
        }
        /// <summary>Enable or disable position buildup mode</summary>
        public bool PositionBuildUp
        {
            get
            {
                return _positionBuildUp;
            }
            set
            {
                CheckReadOnly();
                _positionBuildUp = value;
            }
        }

        /// <summary>Constructor for an <seealso cref="AllocationParameters"/></summary>
        public AllocationParameters()
        {
        }
        /// <summary>Constructor for an <seealso cref="AllocationParameters"/></summary>
        /// <param name="allocationKeyId">Unique key Id assigned by server</param>
        /// <param name="positionBuildUp">Position BuildUp mode</param>
        public AllocationParameters(int allocationKeyId, bool positionBuildUp)
        {
            // Writes the fields directly, so building an object works even though the setters
            // check the read-only state.
            _allocationKeyId = allocationKeyId;
            _positionBuildUp = positionBuildUp;
        }

        /// <summary>
        /// The copy keeps the source's read-only state. orig must not be null.
        /// </summary>
        public AllocationParameters(AllocationParameters orig) : this(orig._allocationKeyId, orig._positionBuildUp)
        {
            if (orig.IsReadOnly)
                MakeReadOnly();
        }

        /// <summary>
        /// A frozen instance is returned as it is, without copying. An editable one is copied and
        /// the copy frozen, so the caller's object stays editable.
        /// </summary>
        public AllocationParameters AsReadOnly()
        {
            if (IsReadOnly)
                return this;
            var ro = new AllocationParameters(this);
            ro.MakeReadOnly();
            return ro;
        }

        #region Operators

        /// <summary>Determines if two <see cref="AllocationParameters"/> objects are equal</summary>
        /// <param name="a">Either value</param>
        /// <param name="b">Either value</param>
        /// <returns>Returns true if both objects are either null or equal</returns>
        public static bool operator ==(AllocationParameters a, AllocationParameters b)
        {
            return Equals(a, b);
        }
        /// <summary>Determines if two <see cref="AllocationParameters"/> objects are not equal</summary>
        /// <param name="a">Either value</param>
        /// <param name="b">Either value</param>
        /// <returns>Returns true if both objects are not null and not equal</returns>
        public static bool operator !=(AllocationParameters a, AllocationParameters b)
        {
            return !Equals(a, b);
        }
        /// <summary>Determines if this key is equal to another object</summary>
        /// <param name="obj">Other object</param>
        /// <returns>Returns true if this object is same as <paramref name="obj"/></returns>
        public override bool Equals(object obj)
        {
            var other = obj as AllocationParameters;
            return Equals(other);
        }
        /// <summary>Determines if this <see cref="AllocationParameters"/> is equal to the specified key</summary>
        /// <param name="other"><see cref="AllocationParameters"/> to compare against</param>
        /// <returns>Returns true if this object is same as <paramref name="other"/></returns>
        public bool Equals(AllocationParameters other)
        {
            if (other == null)
                return false;
            // reference equal:
            if (ReferenceEquals(this, other))
                return true;
          
            // Identity is the key id plus the build-up flag, and the read-only state is ignored,
            // so a frozen copy equals its source.
            var flag = (_allocationKeyId == other._allocationKeyId)
                       && (_positionBuildUp == other._positionBuildUp);
            return flag;            
        }

        /// <summary>Gets a hash code for these allocation parameters</summary>
        /// <returns>these parameters' hash code</returns>
        public override int GetHashCode()
        {
            // Hashes fields that stay mutable until frozen. Changing a key while it sits in a hash
            // set or dictionary would lose it there.
            return _allocationKeyId.GetHashCode()
                    ^ _positionBuildUp.GetHashCode();
        }
        #endregion
    }
}
