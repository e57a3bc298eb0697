using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Turns the XML of a message, order or report into HTML with one of the style sheets the
    /// application ships (see <see cref="PartnerStyles"/>), adding the CSS file to the page.
    /// </summary>
    public static class XslTransformHelper
    {
        /// <summary>
        /// Transforms <paramref name="xml"/> with the style sheet <paramref name="xslFileName"/> and
        /// puts the style sheet <paramref name="cssFileName"/>, when given, into the page's head.
        /// The files come from the partner resources, this assembly, or the calling module.
        /// </summary>
        public static string Transform(IXPathNavigable xml, XsltArgumentList arguments, string xslFileName, string cssFileName = null)
        {
            var caller = Assembly.GetCallingAssembly();

            var transform = new XslCompiledTransform();
            using (var xslStream = OpenFile(xslFileName, caller))
            {
                if (xslStream == null)
                    throw new FileNotFoundException("Style sheet not found", xslFileName);
                using (var reader = XmlReader.Create(xslStream, new XmlReaderSettings { XmlResolver = null }))
                {
                    transform.Load(reader);
                }
            }

            string html;
            using (var writer = new StringWriter())
            {
                transform.Transform(xml, arguments, writer);
                html = writer.ToString();
            }

            if (string.IsNullOrEmpty(cssFileName))
                return html;

            using (var cssStream = OpenFile(cssFileName, caller))
            {
                if (cssStream == null)
                    return html;
                string style = "<style type=\"text/css\">" + new StreamReader(cssStream).ReadToEnd() + "</style>";
                int head = html.IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
                return head >= 0 ? html.Insert(head, style) : style + html;
            }
        }

        private static Stream OpenFile(string fileName, Assembly caller)
        {
            var stream = ClientStation.Resources.GetResourceStream(fileName);
            if (stream != null || caller == typeof(XslTransformHelper).Assembly)
                return stream;

            var name = caller.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
            return name == null ? null : caller.GetManifestResourceStream(name);
        }
    }
}
