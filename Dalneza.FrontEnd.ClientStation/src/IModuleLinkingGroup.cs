using System.Drawing;
using System.Runtime.Serialization;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// A named, coloured group of modules that share linked data such as the selected instrument.
    /// </summary>
    public interface IModuleLinkingGroup
    {
        /// <summary>
        /// Provides a unique identifier for the current group.
        /// </summary>
        int GroupId { get; }

        /// <summary>
        /// Provides user-supplied name for the current group.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Provides the group's icon indicator.
        /// </summary>
        ModuleLinkingIcon IconId { get; }

        /// <summary>
        /// Provides the group's colur indicator.
        /// </summary>
        Color Color { get; }

        /// <summary>
        /// Handles a broadcast from the linking infrastructure.
        /// </summary>
        /// <param name="args">The broadcast argument with the data.</param>
        void HandleNotify(object sender, NotifyEventArgs args);

        /// <summary>
        /// Clones the state of the current group.
        /// </summary>
        void CloneState(IModuleLinkingGroup original);
        
        /// <summary>
        /// Writes the group's state into info. Keys carry the prefix so several groups can share
        /// one SerializationInfo without collisions.
        /// </summary>
        void SerializeGroup(SerializationInfo info, string prefix);
        /// <summary>
        /// Loads the group's linked state into the view with the given id.
        /// </summary>
        void LoadGroupIntoView(int viewId);
    }
}
