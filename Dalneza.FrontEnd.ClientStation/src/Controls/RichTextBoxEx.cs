/*
 * Inserts text into a rich text box and marks it as a link by sending the Win32 EM_SETCHARFORMAT
 * message with a CHARFORMAT2 structure to the control's window handle. InsertLink puts the text in
 * place of the current selection, selects the new range, applies the link effect to it and then
 * collapses the selection after it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// A rich text box that can insert text marked as a link; clicking it raises
    /// <see cref="RichTextBox.LinkClicked"/> with that text.
    /// </summary>
    public class RichTextBoxEx : RichTextBox
    {
        private const int EM_SETCHARFORMAT = 0x0444;
        private const int SCF_SELECTION = 0x0001;
        private const uint CFM_LINK = 0x00000020;
        private const uint CFE_LINK = 0x0020;

        /// <summary>
        /// Sequential layout keeps the field order of the native CHARFORMAT2 structure, and Auto
        /// charset sizes the 32-character face name to match.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct CHARFORMAT2
        {
            public int cbSize;
            public uint dwMask;
            public uint dwEffects;
            public int yHeight;
            public int yOffset;
            public int crTextColor;
            public byte bCharSet;
            public byte bPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szFaceName;
            public short wWeight;
            public short sSpacing;
            public int crBackColor;
            public int lcid;
            public int dwReserved;
            public short sStyle;
            public short wKerning;
            public byte bUnderlineType;
            public byte bAnimation;
            public byte bRevAuthor;
            public byte bReserved1;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CHARFORMAT2 lParam);

        /// <summary>
        /// Inserts the text as a link at the caret and leaves the caret after it.
        /// </summary>
        public void InsertLink(string text)
        {
            // The start is read first because setting SelectedText moves the caret past the
            // inserted text.
            int start = SelectionStart;
            SelectedText = text;
            Select(start, text.Length);

            // Only CFM_LINK is in the mask, so only the link effect changes and the range keeps
            // its font and colour.
            CHARFORMAT2 format = new CHARFORMAT2 { dwMask = CFM_LINK, dwEffects = CFE_LINK };
            // cbSize must hold the marshalled size of the structure.
            format.cbSize = Marshal.SizeOf(format);
            // SCF_SELECTION applies the format to the current selection, which is why the inserted
            // range is selected first.
            SendMessage(Handle, EM_SETCHARFORMAT, (IntPtr)SCF_SELECTION, ref format);

            Select(start + text.Length, 0);
        }
    }
}
