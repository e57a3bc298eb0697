/*
 * Delegates that map a property value, optionally with its model object, to a formatted object.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    public delegate object FormatDelegate<in TPropertyType>(TPropertyType propertyValue);

    public delegate object FormatDelegate<in TPropertyType, in TModelObject>(TPropertyType propertyValue, TModelObject modelObject);
}
