using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Owns the set of module linking groups and tracks which group each module belongs to. Per the
    /// documented member contracts, a module belongs to at most one group: Move takes it out of its
    /// old group, and GetGroupId returns a single id or null.
    /// </summary>
    public interface IModuleLinkingHandler
    {
        /// <summary>
        /// The groups currently held; CreateGroup and AddGroup add to this set, RemoveGroup takes
        /// from it.
        /// </summary>
        IEnumerable<IModuleLinkingGroup> Groups { get; }
        /// <summary>
        /// False until Initialize has run; group operations expect it to be true.
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// Prepares the handler for use, before groups are created or deserialized.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Removes all groups, for example before deserializing a saved arrangement.
        /// </summary>
        void Clear();

        /// <summary>
        /// Creates a new module linking group with the specified <paramref name="name"/>, <paramref name="iconId"/>, and <paramref name="color"/> (and a newly assigned group identifier (<see cref="IModuleLinkingGroup.GroupId"/>).
        /// </summary>
        /// <param name="name">The friendly name of the group</param>
        /// <param name="iconId">The icon component of the group when represented to user</param>
        /// <param name="color">The display color of the module name.</param>
        /// <returns>The new <see cref="IModuleLinkingGroup"/>, also added to this <see cref="IModuleLinkingHandler"/>.</returns>
        IModuleLinkingGroup CreateGroup(string name, ModuleLinkingIcon iconId, Color color);

        /// <summary>
        /// Creates a new module linking group with the specified <paramref name="groupId"/> (also setting the "next" group identifier to one higher than <paramref name="groupId"/>), <paramref name="name"/>, <paramref name="iconId"/>, and <paramref name="color"/>.
        /// </summary>
        /// <param name="groupId">The internal group id reference of the group</param>
        /// <param name="name">The friendly name of the group</param>
        /// <param name="iconId">The icon component of the group when represented to user</param>
        /// <param name="color">The display color of the module name.</param>
        /// <returns>The new <see cref="IModuleLinkingGroup"/>, also added to this <see cref="IModuleLinkingHandler"/>.</returns>
        IModuleLinkingGroup CreateGroup(int groupId, string name, ModuleLinkingIcon iconId, Color color);

        /// <summary>
        /// Adds a <paramref name="group"/> to the <see cref="IModuleLinkingHandler"/>.
        /// </summary>
        /// <param name="group">The <see cref="IModuleLinkingGroup"/> to add.</param>
        /// <returns>The same <see cref="IModuleLinkingGroup"/> object as the parameter.</returns>
        IModuleLinkingGroup AddGroup(IModuleLinkingGroup group);

        /// <summary>
        /// Removes a group with the identifier <paramref name="group"/> from <see cref="IModuleLinkingHandler"/>.
        /// </summary>
        /// <param name="group">The <see cref="IModuleLinkingGroup"/> to remove.</param>
        /// <returns>True if the group was found and removed from the handler.</returns>
        bool RemoveGroup(IModuleLinkingGroup group);

        /// <summary>
        /// Moves a module group member <paramref name="module"/> from its previous group (if any) and into the group with <paramref name="groupId"/> identifier.
        /// </summary>
        bool Move(int groupId, IModule module);

        /// <summary>
        /// Adds a module <paramref name="module"/> to the module group with the identifier <paramref name="groupId"/>.
        /// </summary>
        /// <returns>True if an existing group with the identifier was found and the module could be added to it.</returns>
        bool Add(int groupId, IModule module);

        /// <summary>
        /// Removes a module <paramref name="module"/> from the module group with the identifier <paramref name="groupId"/>.
        /// </summary>
        /// <returns>True if an existing group with the identifier was found and the module could be removed from it.</returns>
        bool Remove(int groupId, IModule module);

        /// <summary>
        /// Removes a module <paramref name="module"/> from all module groups.
        /// </summary>
        /// <returns>True if the module could was found in any group and removed from it.</returns>
        bool Remove(IModule module);

       
        /// <summary>
        /// Gets the identifier of the module group the module <paramref name="module"/> currently belongs.
        /// </summary>
        /// <returns>An identifier if the module is found in any group, null otherwise.</returns>
        int? GetGroupId(IModule module);

        /// <summary>
        /// Gets the group that the module <paramref name="module"/> currently belongs.
        /// </summary>
        /// <returns>The <see cref="IModuleLinkingGroup"/> if the module is found in any group, null otherwise.</returns>
        IModuleLinkingGroup GetGroup(IModule module);

        /// <summary>
        /// Gets the group with the name <paramref name="name"/>.
        /// </summary>
        /// <returns>An identifier if the group is found, null otherwise.</returns>
        IModuleLinkingGroup GetGroup(string name);
        /// <summary>
        /// Gets the group with the specified <paramref name="groupId"/>.
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns>The existing group with the specified identifier.</returns>
        IModuleLinkingGroup GetGroup(int groupId);

        /// <summary>
        /// Writes every group into info, pairing with DeSerialize. A later CreateGroup(int, ...)
        /// restores ids and keeps the next id above them, so restored groups keep their identity.
        /// </summary>
        void Serialize(SerializationInfo info);
        /// <summary>
        /// Restores groups written by Serialize. Call Clear first so restored groups are not
        /// duplicated alongside existing ones.
        /// </summary>
        void DeSerialize(SerializationHandler serializationHandler);
    }
}
