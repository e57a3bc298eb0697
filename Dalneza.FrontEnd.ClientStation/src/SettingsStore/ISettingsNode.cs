/*
 * Describes a named settings-tree node with a parent, read-only children and an XPath, extended
 * through AddChild.
 */
namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    using System.Collections.ObjectModel;

    public interface ISettingsNode
    {
        string Name { get; }
        SettingsNode Parent { get; }
        ReadOnlyCollection<SettingsNode> Children { get; }

        string XPath { get; }
        void AddChild(SettingsNode child);
        bool HasChildren { get; }
    }
}
