// Stand-in for the trading server: the console entry point.
// Usage: Mits2Server.exe <host> <port> <data file>, e.g. mono bin/Release/Mits2Server.exe 127.0.0.1 1001 stubs/Mits2Server/data.xml
using System;
using System.Net;
using System.Threading;

namespace Dalneza.Mits2.Server
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("Usage: Mits2Server <host> <port> <data file>");
				return 2;
			}

			var server = new Server(ServerData.Load(args[2]));
			server.Start(IPAddress.Parse(args[0]), int.Parse(args[1]));
			WebPages.Start(server.Data);
			Console.WriteLine("Mits2Server stand-in listening on {0}:{1}", args[0], server.Port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
