/*
 * A property attribute that carries a notification method name and a model property name, both set
 * only by the constructors.
 */
using System;
using System.Diagnostics;

namespace Dalneza.FrontEnd.ClientStation.Module
{
    [DebuggerDisplay("NotificationMethodName='{NotificationMethodName}', PropertyMapping='{PropertyMapping}'")]
    [AttributeUsage(AttributeTargets.Property)]
    public class PassthroughPropertyAttribute : Attribute
    {
        /// <summary>
        /// With no arguments, the notification method name is null but the model property is an
        /// empty string.
        /// </summary>
        public PassthroughPropertyAttribute() : this(null, "")
        {
        }

        public PassthroughPropertyAttribute(string notificationMethodName, string modelProperty = "")
        {
            NotificationMethodName = notificationMethodName;
            ModelProperty = modelProperty;
        }

        public string NotificationMethodName { get; private set; }
        public string ModelProperty { get; private set; }
    }
}
