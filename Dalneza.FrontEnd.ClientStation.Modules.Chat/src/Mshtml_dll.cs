/*
 * Declares late-bound IDispatch views of three MSHTML COM interfaces, holding only the members
 * needed to reach the current selection's text. The document gives its selection object, the
 * selection's createRange gives a range, and that range's text property reads or replaces the
 * selected text.
 */
using System;
using System.Runtime.InteropServices;

namespace mshtml
{
	#region MSHTML interfaces
    [    
    ComImport, 
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch), 
    TypeLibType(TypeLibTypeFlags.FHidden), 
    Guid("332C4425-26CB-11D0-B483-00C04FD90119")
    ]
    public interface IHTMLDocument2
    {
        [DispId(1017)]
        IHTMLSelectionObject selection
        {
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLSelectionObject
    {
        [DispId(1004)]
        string type
        {
            get;
        }

        /// <summary>
        /// The range comes back as a plain object, so reaching its text property means casting it
        /// to IHTMLTxtRange.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(1001)]
        object createRange();
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLTxtRange
    {
        [DispId(1004)]
        string text
        {
            get;
            set;
        }				
    }

    #endregion //MSHTML interfaces
}
