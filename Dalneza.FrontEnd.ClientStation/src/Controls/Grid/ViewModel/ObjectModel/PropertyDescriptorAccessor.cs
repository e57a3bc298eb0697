/*
 * Gets and sets properties by name through TypeDescriptor descriptors, caching the descriptor
 * collection from the first object seen. A name with no descriptor reads as null and a write to it
 * is ignored.
 */
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel
{
    public class PropertyDescriptorAccessor<TModelType> : IObjectPropertyAccessor<TModelType>
    {
        /// <summary>
        /// Filled from the first object passed in and reused for every later one, so later objects
        /// are matched against that first object's property set.
        /// </summary>
        PropertyDescriptorCollection descriptors;

        PropertyDescriptor GetPropertyDescriptor(TModelType obj, string propertyName)
        {
            if (descriptors == null)
                descriptors = TypeDescriptor.GetProperties(obj);
            // The collection's name indexer returns null for an unknown name, which both callers
            // check before use.
            return descriptors[propertyName];
        }

        public virtual object GetValueTyped(TModelType obj, string propertyName)
        {
            PropertyDescriptor descriptor = GetPropertyDescriptor(obj, propertyName);
            if (descriptor != null)
            {
                return descriptor.GetValue(obj);
            }
            return null;
        }

        public virtual void SetValueTyped(TModelType obj, string propertyName, object value)
        {
            PropertyDescriptor descriptor = GetPropertyDescriptor(obj, propertyName);
            if (descriptor != null)
            {
                descriptor.SetValue(obj, value);
            }
        }

        #region IObjectPropertyAccessor

        public object GetValue(object obj, string PropertyName)
        {
            return GetValueTyped((TModelType)obj, PropertyName);
        }

        public void SetValue(object obj, string PropertyName, object value)
        {
            SetValueTyped((TModelType)obj, PropertyName, value);
        }

        #endregion
    }
}
