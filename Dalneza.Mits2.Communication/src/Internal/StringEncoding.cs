/*
 * Internal enum listing four string encodings, implicitly numbered 0 through 3.
 */
using System.Text;

namespace Dalneza.Mits2.Communication.Internal
{
    internal enum StringEncoding
    {
        Ascii,
        Ansi,
        Utf8,
        Unicode,
    }
}
