using System;
using System.Resources;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Class that encapsulates the mechanism for accessing different string ressources.
    /// Developers can add their own string resources by deriving from this class and defining
    /// additional string retrieval methods.
    /// </summary>
    public abstract class ResourceStrings
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="resourceSource">Resource source.</param>
        protected ResourceStrings(Type resourceSource)
        {
            // Resources are looked up through the ResourceManager for the given type, so that
            // type's assembly has to contain the matching resources.
            resources = new ResourceManager(resourceSource);
        }

        /// <summary>
        /// Retrieves string from resources.
        /// </summary>
        /// <param name="culture">Culture info.</param>
        /// <param name="name">Name of the resource.</param>
        /// <returns>String associated with the given name.</returns>
        protected string GetStringBase(CultureInfo culture, string name)
        {
            // A missing or empty resource falls back to the resource name itself, so callers never
            // get null or an empty string back.
            var str = resources.GetString(name, culture);

            if (str == null || str.Length == 0)
                str = name; // return name if string doesn't exist

            // The two-character text \n (a backslash followed by n) in resource text is replaced
            // with a real line break.
            str = str.Replace(@"\n", Environment.NewLine);
            return str; 
        }

        /// <summary>
        /// Retrieves string from resources and then formats it.
        /// </summary>
        /// <param name="culture">Culture info.</param>
        /// <param name="name">Name of the resource.</param>
        /// <param name="args">Formatting parameters for string.Format function.</param>
        /// <returns>Formatted string associated with the given name.</returns>
        protected string FormatStringBase(CultureInfo culture, string name, params object[] args)
        {
            var str = GetStringBase(culture, name);
            // Without arguments the string is returned as it is, so braces in plain resource text
            // are not treated as format placeholders.
            return (str != null && args != null  && args.Length > 0) ? 
                string.Format(culture, str, args) : 
                str;
        }

        ResourceManager resources;
    }
}
