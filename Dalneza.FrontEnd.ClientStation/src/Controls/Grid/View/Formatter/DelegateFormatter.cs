/*
 * Lets a grid column format values with a caller-supplied delegate. The one-parameter version
 * passes only the cast property value. The two-parameter version also passes the row's model
 * object cast to TModelObject. Both return null for a null value without calling the delegate, and
 * otherwise use whatever the delegate returns as the formatted value.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// форматтер, позволяющий использовать делегат для форматтера
    /// </summary>
    /// <typeparam name="TPropertyType"></typeparam>
    public class DelegateFormatter<TPropertyType> : IGridItemPropertyFormatter
    {
        private readonly FormatDelegate<TPropertyType> _delegateInstance;

        public DelegateFormatter(FormatDelegate<TPropertyType> delegateInstance)
        {
            _delegateInstance = delegateInstance;
        }

        public object FormatValue(object propertyValue, object modelObject)
        {
            if (propertyValue == null)
            {
                return null;
            }

            // The cast throws InvalidCastException if the value is not a TPropertyType.
            return _delegateInstance((TPropertyType)propertyValue);
        }
    }

    /// <summary>
    /// форматтер, позволяющий использовать делегат для форматтера
    /// </summary>
    /// <typeparam name="TPropertyType"></typeparam>
    /// <typeparam name="TModelObject"></typeparam>
    public class DelegateFormatter<TPropertyType, TModelObject> : IGridItemPropertyFormatter
        where TPropertyType : struct
        where TModelObject : class
    {
        private readonly FormatDelegate<TPropertyType, TModelObject> _delegateInstance;

        public DelegateFormatter(FormatDelegate<TPropertyType, TModelObject> delegateInstance)
        {
            _delegateInstance = delegateInstance;
        }

        public object FormatValue(object propertyValue, object modelObject)
        {
            if (propertyValue == null)
            {
                return null;
            }

            // A model object of another type throws InvalidCastException here. A null model object
            // passes the cast and is caught by the check below.
            TModelObject modelItem = (TModelObject)modelObject;

            if (modelItem == null)
            {
                return null;
            }

            return _delegateInstance((TPropertyType)propertyValue, modelItem);
        }

    }

}
