/*
 * Interop copy of a Simple MAPI message, marshalled in declared field order with ANSI strings.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalneza.FrontEnd.ClientStation.Email
{
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    public struct MapiMessage
    {
        public int    Reserved;
        public string Subject;
        public string NoteText;
        public string MessageType;
        public string DateReceived;
        public string ConversationID;
        public int    Flags;
        public IntPtr Originator;
        /// <summary>
        /// Recipients and Files point to native arrays whose lengths are RecipientCount and
        /// FileCount; each count must match its array.
        /// </summary>
        public int    RecipientCount;
        public IntPtr Recipients;
        public int    FileCount;
        public IntPtr Files;
    }
}
