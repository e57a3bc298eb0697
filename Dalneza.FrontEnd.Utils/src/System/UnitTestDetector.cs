/*
 * Checks once, at first use, whether any loaded assembly's name starts with the test framework
 * prefix; later loads are ignored.
 */
using System.Linq;

namespace System
{
    public static class UnitTestDetector
    {
        public static bool IsInUnitTest { get; }

        static UnitTestDetector()
        {
            var testAssemblyName = "Microsoft.VisualStudio.TestPlatform.TestFramework";
            IsInUnitTest = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.FullName.StartsWith(testAssemblyName));
        }
    }
}
