using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    /// <summary>
    /// Strongly typed <see cref="List{AlgorithmicOrderInfo}"/>.
    /// </summary>
    public class AlgorithmicOrderInfoList<T> : Dalneza.Mits2.Communication.Clients.Internal.ListBase<T>
        where T : AlgorithmicOrderInfo<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlgorithmicOrderInfoList{T}"/> class.
        /// </summary>
        public AlgorithmicOrderInfoList()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlgorithmicOrderInfoList{T}"/> class copying elements
        /// of the specified collection.
        /// </summary>
        /// <param name="source">The source collection.</param>
        public AlgorithmicOrderInfoList(IEnumerable<T> source)
            : base(source)
        {

        }

        /// <summary>
        /// Creates a similar, read-only list with same elements.
        /// If the list is already read-only, then returns it.
        /// </summary>
        /// <returns>A read-only instance of this class.</returns>
        public AlgorithmicOrderInfoList<T> AsReadOnly()
        {
            // An already read-only list is returned as is rather than copied, so repeated calls do
            // not allocate.
            if ( IsReadOnly )
            {
                return this;
            }
            else
            {
                // The copy is taken before it is made read-only. The original list stays writable,
                // and later changes to it do not appear in the result.
                AlgorithmicOrderInfoList<T> result = new AlgorithmicOrderInfoList<T>( this );
                result.MakeReadOnly();
                return result;
            }
        }

        /// <summary>
        /// Finds the specified item in the list.
        /// </summary>
        /// <param name="other">The other item.</param>
        public T Find( T other )
        {
            // Matching uses the type's == operator, so the result depends on how the info type
            // defines equality, normally by its key ids.
            bool AreEqual( T t )
            {
                return t == other;
            }

            // This returns the first element that matches, or the default value when none does.
            return Find( AreEqual );
        }
    }

    /// <summary>
    /// Strongly typed <see cref="List{IAlgorithmicOrderParameter}"/>.
    /// </summary>
    public sealed class AlgorithmicOrderParameterList :
        Dalneza.Mits2.Communication.Clients.Internal.ListBase<IAlgorithmicOrderParameter>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlgorithmicOrderParameterList"/> class.
        /// </summary>
        public AlgorithmicOrderParameterList()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlgorithmicOrderParameterList"/> class copying elements
        /// of the specified collection.
        /// </summary>
        /// <param name="source">The source collection.</param>
        public AlgorithmicOrderParameterList( IEnumerable<IAlgorithmicOrderParameter> source )
            : base( source )
        {

        }

        /// <summary>
        /// Creates a similar, read-only list with same elements.
        /// If the list is already read-only, then returns it.
        /// </summary>
        /// <returns>A read-only instance of this class.</returns>
        public AlgorithmicOrderParameterList AsReadOnly()
        {
            // An already read-only list is returned as is rather than copied.
            if ( IsReadOnly )
            {
                return this;
            }
            else
            {
                // The snapshot is taken before sealing. The source list stays writable, and later
                // changes to it are not reflected in the result.
                AlgorithmicOrderParameterList result = new AlgorithmicOrderParameterList( this );
                result.MakeReadOnly();
                return result;
            }
        }

        /// <summary>
        /// Searches for an element that has the given meta parameter and returns
        /// the first occurrence within the entire list.
        /// </summary>
        /// <param name="metaParameterId">The meta parameter we are looking for.</param>
        /// <returns>The first item that has the given meta parameter id. Else returns null.</returns>
        public IAlgorithmicOrderParameter Find( int metaParameterId )
        {
            // Only the first parameter with this meta parameter id is returned. The result is null
            // when none has it or the list is empty.
            return Find( ( aop ) => aop.MetaParameterId == metaParameterId );
        }
    }
}
