// Stand-in for the alerts web service ("ManagementService"): SOAP 1.1 over HTTP, document/literal
// wrapped in the namespace http://Dalneza.PriceAlerter.ManagementService/. The body's element names
// the operation; AlertStore answers it; an error goes back as a SOAP fault (HTTP 500).
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Dalneza.PriceAlerter.Server
{
	public sealed class SoapEndpoint
	{
		public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		public static readonly XNamespace Ns = "http://Dalneza.PriceAlerter.ManagementService/";

		private readonly AlertStore _store;
		private HttpListener _listener;

		public SoapEndpoint(AlertStore store)
		{
			_store = store;
		}

		/// <summary>Answers every path at the URL's address (e.g. http://127.0.0.1:8082/ManagementService.asmx).</summary>
		public void Start(string url)
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
			_listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "ManagementService stand-in" }.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void Serve()
		{
			try
			{
				while (_listener.IsListening)
				{
					HttpListenerContext context = _listener.GetContext();
					ThreadPool.QueueUserWorkItem(state => Answer(context));
				}
			}
			catch (HttpListenerException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Answer(HttpListenerContext context)
		{
			XElement answer;
			try
			{
				XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
				string operation = call.Name.LocalName;
				answer = new XElement(Ns + (operation + "Response"), new XElement(Ns + (operation + "Result"), _store.Call(call)));
				context.Response.StatusCode = 200;
			}
			catch (Exception error)
			{
				answer = new XElement(Soap + "Fault",
					new XElement("faultcode", error is ArgumentException ? "soap:Client" : "soap:Server"),
					new XElement("faultstring", error.Message));
				context.Response.StatusCode = 500;
			}

			var envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName), new XElement(Soap + "Body", answer)));
			context.Response.ContentType = "text/xml; charset=utf-8";
			using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
				envelope.Save(writer);
			context.Response.Close();
		}
	}
}
