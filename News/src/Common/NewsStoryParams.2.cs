using System.Diagnostics.CodeAnalysis;

namespace News.Common
{
}
