/*
 * Holds a workspace template's name, file, language code and size, and orders templates by name
 * and then by width.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class WorkspaceTemplateItem : IComparable<WorkspaceTemplateItem>
    {
        public String Name { get; private set; }

        public String Filename { get; private set; }

        public String LanguageCode { get; private set; }

        public Int32 Width { get; private set; }

        public Int32 Height { get; private set; }

        public WorkspaceTemplateItem(String name, String filename, Int32 width, Int32 height, String languageCode, bool isAutoTemplate)
        {
            // A null or empty name, filename or language becomes an empty string, so CompareTo can
            // call Name.CompareTo without a null check.
            Name = String.IsNullOrEmpty(name) ? "" : name;
            Filename = String.IsNullOrEmpty(filename) ? "" : filename;
            Width = width;
            Height = height;
            LanguageCode = String.IsNullOrEmpty(languageCode) ? "" : languageCode;
        }

        public Int32 CompareTo(WorkspaceTemplateItem item)
        {
            if (item == null)
            {
                return -1;
            }
            // Culture-sensitive name comparison, with ties broken by width while height and
            // language are ignored; two "Default" items of width 800 and 1024 order the 800 one
            // first.
            Int32 returnValue = Name.CompareTo(item.Name);
            if (returnValue == 0)
            {
                returnValue = Width.CompareTo(item.Width);
            }
            return returnValue;
        }
    }
}
