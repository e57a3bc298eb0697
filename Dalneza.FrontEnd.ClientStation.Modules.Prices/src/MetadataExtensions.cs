using System;
using System.Linq.Expressions;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Names of members taken from expressions, so a property name used as a key stays in step
    /// with the property when it is renamed.
    /// </summary>
    public static class MetadataExtensions
    {
        /// <summary>
        /// The name of the property the expression reads, for example "UniqueId" for
        /// <c>(PriceListInstrument i) =&gt; i.UniqueId</c>.
        /// </summary>
        public static string PropertyName<T, TProperty>(Expression<Func<T, TProperty>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
