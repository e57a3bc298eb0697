// Stand-in for the trading server: accepts TLS connections with a self-signed certificate made at
// start and runs one Session per client.
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Mono.Security.X509;

namespace Dalneza.Mits2.Server
{
	public sealed class Server
	{
		private TcpListener _listener;

		public Server(ServerData data)
		{
			Data = data;
			// Mono.Security writes the key's numbers without a leading zero byte, and such a key does not
			// import (about one key in seventy): the certificate is made again until it holds its private key.
			do
				Certificate = CreateCertificate();
			while (!Certificate.HasPrivateKey);
		}

		public ServerData Data { get; private set; }

		public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; private set; }

		public int Port
		{
			get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
		}

		/// <summary>
		/// Listens on the address and port (0 = any free port) and accepts clients on a background thread.
		/// The instrument cache files go to InstrumentCache/&lt;port&gt; beside the program, one folder per server.
		/// </summary>
		public void Start(IPAddress address, int port)
		{
			_listener = new TcpListener(address, port);
			_listener.Start();
			Data.WriteInstrumentCache(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstrumentCache", Port.ToString()));
			new Thread(AcceptLoop) { IsBackground = true, Name = "Mits2Server accept" }.Start();
			Data.StartPriceWalk();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient client = _listener.AcceptTcpClient();
					var session = new Session(this, client);
					new Thread(session.Run) { IsBackground = true, Name = "Mits2Server session" }.Start();
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private static System.Security.Cryptography.X509Certificates.X509Certificate2 CreateCertificate()
		{
			var key = new RSACryptoServiceProvider(2048);
			var builder = new X509CertificateBuilder(3)
			{
				SerialNumber = BitConverter.GetBytes(DateTime.UtcNow.Ticks),
				IssuerName = "CN=Mits2Server stand-in",
				SubjectName = "CN=Mits2Server stand-in",
				NotBefore = DateTime.UtcNow.AddDays(-1),
				NotAfter = DateTime.UtcNow.AddYears(1),
				SubjectPublicKey = key,
				Hash = "SHA256"
			};
			var pkcs12 = new PKCS12 { Password = "stand-in" };
			pkcs12.AddCertificate(new Mono.Security.X509.X509Certificate(builder.Sign(key)));
			pkcs12.AddPkcs8ShroudedKeyBag(key);
			return new System.Security.Cryptography.X509Certificates.X509Certificate2(pkcs12.GetBytes(), "stand-in");
		}
	}
}
