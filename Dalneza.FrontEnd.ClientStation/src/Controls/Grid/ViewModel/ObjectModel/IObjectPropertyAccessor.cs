/*
 * Reads and writes a property, by name, on a model object; the generic variant adds overloads
 * typed to one model class next to the untyped ones.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel
{
    public interface IObjectPropertyAccessor
    {
        object GetValue(object obj, string PropertyName);

        void SetValue(object obj, string PropertyName, object value);
    }

    public interface IObjectPropertyAccessor<TModelType>:IObjectPropertyAccessor
    {
        object GetValueTyped(TModelType obj, string PropertyName);

        void SetValueTyped(TModelType obj, string PropertyName, object value);
    }
}
