// Stand-in for the alerts web service ("ManagementService"): the console entry point.
// Usage: ManagementService.exe <url> [store file], e.g.
// mono bin/Release/ManagementService.exe http://127.0.0.1:8082/ManagementService.asmx alerts.xml
using System;
using System.Threading;

namespace Dalneza.PriceAlerter.Server
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("Usage: ManagementService <url> [store file]");
				return 2;
			}

			new SoapEndpoint(new AlertStore(args.Length > 1 ? args[1] : null)).Start(args[0]);
			Console.WriteLine("ManagementService stand-in listening on {0}", args[0]);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
