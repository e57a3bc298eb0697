/*
 * Compares two property values, each with its model object, returning an int.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public delegate int PropertyValueComparer(object propertyValue1, object modelObject1, object propertyValue2, object modelObject2);
}
