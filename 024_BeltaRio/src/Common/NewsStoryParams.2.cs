using System.Diagnostics.CodeAnalysis;

namespace BeltaRio.Common
{
}
