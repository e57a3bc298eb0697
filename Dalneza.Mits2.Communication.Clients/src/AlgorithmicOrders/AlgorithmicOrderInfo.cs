using System;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Base of the algorithmic order cache records. Each record type defines its identity by its
    /// key ids through <see cref="Equals(T)"/>, <see cref="DoGetHashCode"/> and <see cref="CompareTo"/>;
    /// the == and != operators and <see cref="object.Equals(object)"/> follow that identity.
    /// </summary>
    public abstract class AlgorithmicOrderInfo<T> : IEquatable<T>, IComparable<T>
        where T : AlgorithmicOrderInfo<T>
    {
        public abstract int DoGetHashCode();

        public abstract bool Equals( T other );

        public abstract int CompareTo( T other );

        public sealed override int GetHashCode()
        {
            return DoGetHashCode();
        }

        public sealed override bool Equals( object obj )
        {
            return Equals( obj as T );
        }

        public static bool operator ==( AlgorithmicOrderInfo<T> left, AlgorithmicOrderInfo<T> right )
        {
            if ( ReferenceEquals( left, null ) )
            {
                return ReferenceEquals( right, null );
            }
            return left.Equals( right as T );
        }

        public static bool operator !=( AlgorithmicOrderInfo<T> left, AlgorithmicOrderInfo<T> right )
        {
            return !( left == right );
        }
    }
}
