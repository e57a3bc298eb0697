using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Dalneza.FrontEnd.ClientStation.Menus;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>DalnezaRibbonUI: the WPF ribbon that the Shell's MenuFactory loads by assembly and type name.</summary>
    public class RibbonTests
    {
        [Fact]
        public void TheMenuFactoryFindsTheRibbonAdapterUnderTheNamesItLoads()
        {
            Assembly ribbon = Assembly.Load(new AssemblyName { Name = "DalnezaRibbonUI" });
            var adapterType = ribbon.GetType("Dalneza.FrontEnd.ClientStation.RibbonUI.RibbonAdapter", true);

            Assert.True(typeof(IMenuAdapter).IsAssignableFrom(adapterType));
        }

        /// <summary>
        /// The adapter merges its theme from the pack URI it builds (the compiled BAML of that path),
        /// and the ribbon's tooltips read its Strings resources under the class's own name.
        /// </summary>
        [Fact]
        public void TheThemeAndStringsAreCompiledUnderTheNamesTheRibbonReads()
        {
            Assembly ribbon = Assembly.Load(new AssemblyName { Name = "DalnezaRibbonUI" });
            Type adapterType = ribbon.GetType("Dalneza.FrontEnd.ClientStation.RibbonUI.RibbonAdapter", true);
            Func<string, string> field = name => (string)adapterType.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string uri = string.Format(field("themePathTemplate"), ribbon.GetName().Name, field("defaultTheme"));
            string baml = uri.Substring(uri.IndexOf(";component/") + 11).Replace(".xaml", ".baml").ToLowerInvariant();
            using (var reader = new ResourceReader(ribbon.GetManifestResourceStream(ribbon.GetName().Name + ".g.resources")))
            {
                Assert.Contains(baml, reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            }

            PropertyInfo tooltip = ribbon.GetType("Dalneza.FrontEnd.ClientStation.RibbonUI.Strings", true).GetProperty("TooltipExpandRibbon", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal("Expand the ribbon", tooltip.GetValue(null));
        }
    }
}
