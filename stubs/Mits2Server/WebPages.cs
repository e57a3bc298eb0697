// Stand-in for the trading server: the web pages its menu's internet-page items (Type 2) point at,
// served over HTTP at their Url's address from the WebPage records of the data file.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Dalneza.Mits2.Server
{
	internal static class WebPages
	{
		public static void Start(ServerData data)
		{
			var listener = new HttpListener();
			foreach (string url in data.Root.Elements("MenuItem").Where(m => (int)m.Attribute("Type") == 2).Select(m => (string)m.Attribute("Url")).Concat(data.Root.Elements("ChartServer").Select(c => (string)c.Attribute("Url"))).Distinct())
				listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
			if (listener.Prefixes.Count == 0)
				return;
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context = listener.GetContext();
					if (ChartServer.Answer(data, context))
						continue;
					XElement page = data.Root.Elements("WebPage").FirstOrDefault(p => (string)p.Attribute("Path") == context.Request.Url.AbsolutePath);
					byte[] body = Encoding.UTF8.GetBytes(page != null ? page.Value : "Not found");
					context.Response.StatusCode = page != null ? 200 : 404;
					context.Response.ContentType = "text/html; charset=utf-8";
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}) { IsBackground = true, Name = "Mits2Server web pages" }.Start();
		}
	}
}
