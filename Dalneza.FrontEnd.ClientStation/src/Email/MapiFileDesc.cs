/*
 * Interop layout of a Simple MAPI attachment descriptor; sequential ANSI layout means field order
 * and types must match the native struct.
 */
using System;
using System.Runtime.InteropServices;
namespace Dalneza.FrontEnd.ClientStation.Email
{
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
	public struct MapiFileDesc
	{
        public int    Reserved;
        public int    Flags;
        public int    Position;
        public string Path;
        public string Name;
        public IntPtr Type;
	}
}
