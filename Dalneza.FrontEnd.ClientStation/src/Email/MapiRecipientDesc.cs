/*
 * Interop copy of a Simple MAPI recipient; EntryID points to EIDSize bytes, and field order must
 * match the native struct.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.FrontEnd.ClientStation.Email
{
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    public struct MapiRecipientDesc
    {
        public int    Reserved;
        public int    RecipientClass;
        public string Name;
        public string Address;
        public int    EIDSize;
        public IntPtr EntryID;
    }
}
