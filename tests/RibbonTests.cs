using System.Reflection;
using Dalneza.FrontEnd.ClientStation.Menus;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>Part 028: the WPF ribbon that the Shell's MenuFactory loads by assembly and type name.</summary>
    public class RibbonTests
    {
        [Fact]
        public void TheMenuFactoryFindsTheRibbonAdapterUnderTheNamesItLoads()
        {
            Assembly ribbon = Assembly.Load(new AssemblyName { Name = "DalnezaRibbonUI" });
            var adapterType = ribbon.GetType("Dalneza.FrontEnd.ClientStation.RibbonUI.RibbonAdapter", true);

            Assert.True(typeof(IMenuAdapter).IsAssignableFrom(adapterType));
        }
    }
}
