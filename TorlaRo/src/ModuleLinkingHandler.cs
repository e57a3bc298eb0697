/*
 * Keeps a registry of numbered, uniquely named module linking groups. The nested Group type holds
 * each group's modules and the last event data they shared. The handler creates, finds and removes
 * groups, and it routes module add, remove and move calls to the owning Group. That Group caches
 * supported events and replays them to modules that join. Both the handler and each group notify
 * the shell of ModuleLinkingChanged only while their own Initialized flag is set, so Initialize
 * must run once the shell can take notifications. Serialize writes each group under an indexed key
 * prefix, and DeSerialize rebuilds the groups; their members are resolved later by
 * LoadGroupIntoView.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Modules;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Helper class used by modules to manage module linking groups.
    /// </summary>
    public class ModuleLinkingHandler : IModuleLinkingHandler
    {
        /// <summary>
        /// Immutable description of one predefined group. It is used to create missing default
        /// groups and to restore their name, icon and color on deserialization.
        /// </summary>
        private class DefaultGroupData
        {
            public DefaultGroupData(int groupId, string name, ModuleLinkingIcon iconId, System.Drawing.Color color)
            {
                GroupId = groupId;
                Name = name;
                IconId = iconId;
                Color = color;
            }

            public int GroupId { get; }

            public string Name { get; }

            public ModuleLinkingIcon IconId { get; }

            public System.Drawing.Color Color { get; }
        }

        /// <summary>
        /// The predefined groups, with ids DefaultGroupIdBase through DefaultGroupIdBase + 4, that
        /// is 0 to 4. Referencing the constant declared below works because a const is resolved at
        /// compile time.
        /// </summary>
        private static readonly DefaultGroupData[] s_defaultGroups =
        {
            new DefaultGroupData(DefaultGroupIdBase, ClientStation.Strings.ContextMenuModuleLinkingGroupD,
                ModuleLinkingIcon.Groups_D_48x48, System.Drawing.Color.FromArgb(-16298861)),
            new DefaultGroupData(DefaultGroupIdBase + 1, ClientStation.Strings.ContextMenuModuleLinkingGroupE,
                ModuleLinkingIcon.Groups_E_48x48, System.Drawing.Color.FromArgb(-15250149)),
            new DefaultGroupData(DefaultGroupIdBase + 2, ClientStation.Strings.ContextMenuModuleLinkingGroupG,
                ModuleLinkingIcon.Groups_G_48x48, System.Drawing.Color.FromArgb(-12017)),
            new DefaultGroupData(DefaultGroupIdBase + 3, ClientStation.Strings.ContextMenuModuleLinkingGroupB,
                ModuleLinkingIcon.Groups_B_48x48, System.Drawing.Color.FromArgb(-6222836)),
            new DefaultGroupData(DefaultGroupIdBase + 4, ClientStation.Strings.ContextMenuModuleLinkingGroupC,
                ModuleLinkingIcon.Groups_C_48x48, System.Drawing.Color.FromArgb(-6723375))
        };

        private const int DefaultGroupIdBase = 0;

        private readonly Dictionary<int, IModuleLinkingGroup> _groups;
        private readonly IShell _shell;
        /// <summary>
        /// Event types that groups cache and replay; the same sequence is handed to every Group
        /// this handler creates.
        /// </summary>
        private readonly IEnumerable<ClientStationEvent> _supportedEvents;

        public ModuleLinkingHandler(IShell shell, params ClientStationEvent[] supportedEvents)
        {
            if (shell == null)
            {
                throw new ArgumentNullException(nameof(shell));
            }

            if (supportedEvents == null)
            {
                throw new ArgumentNullException(nameof(supportedEvents));
            }

            _shell = shell;
            _supportedEvents = supportedEvents;
            _groups = new Dictionary<int, IModuleLinkingGroup>();
        }

        /// <summary>
        /// Gates the handler's ModuleLinkingChanged notification; Initialize sets it and Clear
        /// resets it.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// To be called, once, before module linking should be used.
        /// </summary>
        public void Initialize()
        {
            // At this point involved Modules are aware of the Shell, so they can be notified.
            Initialized = true;
            // Runs after Initialized is set, so each default group created here raises
            // ModuleLinkingChanged. Only default ids with no group yet are filled, so a restored
            // group under a default id keeps its own state.
            AddMissingDefaultGroups();
        }

        public void Clear()
        {
            // Initialized is reset first, so the RaiseModuleLinkingChanged call below returns
            // without notifying the shell; a later Initialize restores the flag and the default
            // groups.
            Initialized = false;

            if (!_groups.Any())
            {
                return;
            }

            _groups.Clear();
            RaiseModuleLinkingChanged();
        }

        /// <summary>
        /// Creates a new module linking group.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <param name="iconId">The icon id used in the context menu.</param>
        /// <param name="color">The color of the group.</param>
        /// <returns>Returns the newly created group.</returns>
        public IModuleLinkingGroup CreateGroup(string name, ModuleLinkingIcon iconId, System.Drawing.Color color)
        {
            // Get a non-existing GroupId
            int groupId = 0;
            // Finds the lowest unused id starting from 0; with ids {0, 1, 2, 4} taken this yields
            // 3. The returned group can still be an existing one, because AddGroup returns any
            // group that already uses the same name.
            while (_groups.ContainsKey(groupId))
            {
                groupId++;
            }

            return CreateGroup(groupId, name, iconId, color);
        }

        public IModuleLinkingGroup CreateGroup(int groupId, string name, ModuleLinkingIcon iconId,
            System.Drawing.Color color)
        {
            return AddGroup(new Group(groupId, name, iconId, color, _shell, _supportedEvents));
        }

        public IModuleLinkingGroup AddGroup(IModuleLinkingGroup @group)
        {
            // A name match (ordinal, case-sensitive) is checked first, then an id match; either
            // one returns the stored group and discards the argument. When nothing matches,
            // existing is a default KeyValuePair with a null Value.
            var existing = _groups.FirstOrDefault(g => String.CompareOrdinal(g.Value.Name, @group.Name) == 0);
            if (existing.Value != null)
            {
                return existing.Value;
            }

            existing = _groups.FirstOrDefault(g => @group.GroupId == g.Value.GroupId);
            if (existing.Value != null)
            {
                return existing.Value;
            }

            _groups.Add(@group.GroupId, @group);
            RaiseModuleLinkingChanged();
            return @group;
        }

        public bool RemoveGroup(IModuleLinkingGroup @group)
        {
            if (@group == null)
            {
                return false;
            }

            // Removes by id only, raising no ModuleLinkingChanged and not notifying the group's
            // members; an unknown id returns false.
            return _groups.Remove(group.GroupId);
        }

        /// <summary>
        /// Moves a module to another group.
        /// The case that the current group and the new group are the same is also handled (basically calling Add in this case).
        /// </summary>
        /// <param name="groupId">The group id to move the module to.</param>
        /// <param name="module">The module to move</param>
        /// <returns>True if move was successful, false otherwise.</returns>
        public bool Move(int groupId, IModule module)
        {
            IModuleLinkingGroup fromGroup = GetGroup(module);
            if (fromGroup != null && fromGroup.GroupId != groupId)
            {
                // The module leaves its old group before joining the new one. When the target id
                // has no group, Add below returns false after the module has already left its old
                // group.
                Remove(fromGroup.GroupId, module);
            }

            // A module already in the target group short-circuits to true without being re-added;
            // otherwise the result is Add's. For example, with the module in group 2, Move(3, m)
            // removes it from 2 and then adds it to 3.
            return (fromGroup != null && fromGroup.GroupId == groupId) || Add(groupId, module);
        }

        /// <summary>
        /// Adds a module at a specified group.
        /// </summary>
        /// <param name="groupId">The group id to add the module to.</param>
        /// <param name="module">The module to add.</param>
        /// <returns>True if was added successful, false otherwise.</returns>
        public bool Add(int groupId, IModule module)
        {
            // Only concrete Group instances take members, so an unknown id or another
            // IModuleLinkingGroup implementation gives false.
            Group group = GetGroup(groupId) as Group;
            if (@group == null)
            {
                return false;
            }

            return @group.Add(module);
        }

        /// <summary>
        /// Removes a module from a specified group.
        /// </summary>
        /// <param name="groupId">The group id to remove the module from.</param>
        /// <param name="module">The module to remove.</param>
        /// <returns>True if was removed successful, false otherwise.</returns>
        public bool Remove(int groupId, IModule module)
        {
            // Uses the same id lookup as Add; Group.Remove returns true for any non-null module,
            // even one that was not a member.
            Group group = GetGroup(groupId) as Group;
            if (@group == null)
            {
                return false;
            }

            return @group.Remove(module);
        }

        /// <summary>
        /// Removes a module from the current group.
        /// </summary>
        /// <param name="module">The module to remove.</param>
        /// <returns>True if was removed successful, false otherwise.</returns>
        public bool Remove(IModule module)
        {
            Group group = GetGroup(module) as Group;
            if (@group == null)
            {
                return false;
            }

            return @group.Remove(module);
        }

        /// <summary>
        /// Gets the id of the group a module currently is in.
        /// </summary>
        /// <param name="module">The module to get the group of.</param>
        /// <returns>Returns the id of the group the module is in, or null if not in any group.</returns>
        public int? GetGroupId(IModule module)
        {
            IModuleLinkingGroup group = GetGroup(module);
            return @group?.GroupId;
        }

        /// <summary>
        /// Gets the group with a specified id.
        /// </summary>
        /// <param name="groupId">The id of a group.</param>
        /// <returns>The group specified by an id.</returns>
        public IModuleLinkingGroup GetGroup(int groupId)
        {
            // -1 is the id meaning "no group", which deserialization also uses to mark invalid
            // entries.
            if (groupId == -1)
            {
                return null;
            }

            // Linear scan that casts each stored value to Group, so every stored group is expected
            // to be a Group.
            return _groups.Values.FirstOrDefault(group => ((Group)group).GroupId == groupId);
        }

        /// <summary>
        /// Returns the group a module belongs to.
        /// </summary>
        /// <param name="module">The module to get the group from.</param>
        /// <returns>The group a module belongs to.</returns>
        public IModuleLinkingGroup GetGroup(IModule module)
        {
            if (module == null)
            {
                return null;
            }

            // Returns the first group whose member list contains the module; Move keeps a module
            // in a single group by leaving the old one before joining.
            return _groups.Values.FirstOrDefault(group => ((Group)group).Members.Contains(module));
        }

        public IModuleLinkingGroup GetGroup(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return _groups.Values.FirstOrDefault(group => String.CompareOrdinal(((Group)group).Name, name) == 0);
        }

        /// <summary>
        /// A collection of all currently available groups.
        /// </summary>
        public IEnumerable<IModuleLinkingGroup> Groups => _groups.Values.ToList();

        public void Serialize(SerializationInfo info)
        {
            // -1 marks "no groups", which makes DeSerialize's loop run zero times.
            var groupMax = -1;

            if (Groups.Any())
            {
                // The stored value is the highest GroupId, while the key prefixes below are
                // numbered by position 0..n-1; DeSerialize reads prefixes 0 through this value.
                groupMax = Groups.Max(g => g.GroupId);
            }

            info.AddValue("ModuleLinkingGroupMax_", groupMax);
            int count = 0;

            foreach (var moduleLinkingGroup in Groups)
            {
                // Each group writes its own keys under "ModuleLinkingGroup_<n>", with n counting
                // from 0 in enumeration order. The invariant culture keeps the key text
                // independent of the locale.
                moduleLinkingGroup.SerializeGroup(info, "ModuleLinkingGroup_" + count.ToString(CultureInfo.InvariantCulture));
                count++;
            }
        }

        public void DeSerialize(SerializationHandler serializationHandler)
        {
            // Drops all groups and resets Initialized, so the AddGroup calls below raise no
            // notification until Initialize is called again.
            Clear();

            var groupMax = serializationHandler.GetValue("ModuleLinkingGroupMax_", -1, SerializationHandler.MissingValueLogAction.Ignore);

            for (var i = 0; i <= groupMax; i++)
            {
                // The Group constructor sets GroupId to -1 when the prefix has no stored id or
                // when its id is not one of the default group ids; those entries are skipped.
                var group = new Group(serializationHandler, "ModuleLinkingGroup_" + i.ToString(CultureInfo.InvariantCulture), _shell, _supportedEvents);
                if (group.GroupId == -1)
                {
                    continue;
                }

                // AddGroup still rejects a group whose name or id is already taken and keeps the
                // earlier one.
                AddGroup(group);
            }
        }

        /// <summary>
        /// Notifies the shell only, and returns silently while Initialized is false, as after Clear
        /// or before Initialize.
        /// </summary>
        private void RaiseModuleLinkingChanged()
        {
            if (!Initialized)
            {
                return;
            }
            _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleLinkingChanged, null));
        }

        private void AddMissingDefaultGroups()
        {
            foreach (var g in s_defaultGroups)
            {
                if (GetGroup(g.GroupId) == null)
                {
                    CreateGroup(g.GroupId, g.Name, g.IconId, g.Color);
                }
            }
        }

        /// <summary>
        /// One linking group: its members, plus the last data seen for each supported event type.
        /// That data is kept in EventArgs so it can be pushed to modules as they join and written
        /// out by SerializeGroup.
        /// </summary>
        [DebuggerDisplay("Name='{Name}', Members={_members.Count}, GroupId={GroupId}")]
        private class Group : IModuleLinkingGroup
        {
            private readonly IShell _shell;
            private readonly IEnumerable<ClientStationEvent> _supportedEvents;
            private readonly List<IModule> _members;

            /// <summary>
            /// Builds a live group: Initialized is true at once, and MemberModuleInstanceIds stays
            /// null, so LoadGroupIntoView has nothing to do for it.
            /// </summary>
            public Group(int groupId, string name, ModuleLinkingIcon iconId, System.Drawing.Color color, IShell shell, IEnumerable<ClientStationEvent> supportedEvents)
            {
                if (shell == null)
                {
                    throw new ArgumentNullException(nameof(shell));
                }

                if (supportedEvents == null)
                {
                    throw new ArgumentNullException(nameof(supportedEvents));
                }

                _shell = shell;
                _supportedEvents = supportedEvents;

                GroupId = groupId;
                Name = name;
                IconId = iconId;
                Color = color;
                _members = new List<IModule>();
                EventArgs = new Dictionary<ClientStationEvent, NotifyEventArgs>();
                Initialized = true;
            }

            /// <summary>
            /// Restores a group from values written by SerializeGroup. Initialized stays false
            /// until LoadGroupIntoView, so members added during loading raise no shell
            /// notification.
            /// </summary>
            public Group(SerializationHandler serializationHandler, string prefix, IShell shell, IEnumerable<ClientStationEvent> supportedEvents)
            {
                if (shell == null)
                {
                    throw new ArgumentNullException(nameof(shell));
                }

                if (supportedEvents == null)
                {
                    throw new ArgumentNullException(nameof(supportedEvents));
                }

                _shell = shell;
                _supportedEvents = supportedEvents;
                if (serializationHandler == null)
                {
                    return;
                }

                // A missing id yields -1, and the constructor stops with no collections set;
                // DeSerialize then skips the group.
                GroupId = serializationHandler.GetValue(prefix + "GroupId", -1);
                if (GroupId == -1)
                {
                    return;
                }

                // Ids 1 to 4 take their name, icon and color from the default table; any other id
                // not in the table becomes -1.
                if (GroupId != DefaultGroupIdBase)
                {
                    var defaultGroupData = s_defaultGroups.FirstOrDefault(dg => dg.GroupId == GroupId);
                    if (defaultGroupData != null)
                    {
                        this.Name = defaultGroupData.Name;
                        this.IconId = defaultGroupData.IconId;
                        this.Color = defaultGroupData.Color;
                    }
                    else
                    {
                        GroupId = -1;
                        return;
                    }
                }
                else
                {
                    // Id 0 is the only one that restores its stored name and icon (icon 0 if
                    // absent), but it takes the color of the first default group, since color is
                    // never serialized.
                    Name = serializationHandler.GetValue(prefix + "GroupName", "");
                    IconId =
                        (ModuleLinkingIcon)
                            serializationHandler.GetValue(prefix + "GroupIconId", 0);
                    this.Color = s_defaultGroups[DefaultGroupIdBase].Color;
                }

                // Members are not resolved yet; their instance ids are collected below and matched
                // to modules in LoadGroupIntoView.
                _members = new List<IModule>();
                MemberModuleInstanceIds = new List<string>();
                EventArgs = new Dictionary<ClientStationEvent, NotifyEventArgs>();
                // The saved instrument and contract are rebuilt into a cached
                // InstrumentContractChanged event, so the first module to join receives it through
                // Add.
                var settings = serializationHandler.GetValue(prefix + "GroupInstrument", (ModuleSettings)null);
                if (settings != null)
                {
                    var persistable = new ModuleSettingsPersistable();
                    persistable.SetModuleSettings(settings);
                    InstrumentPersistData instrumentPersistData = persistable.GetValue("GroupInstrument", InstrumentPersistData.Empty);
                    InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(instrumentPersistData);
                    ContractParameters contract = persistable.GetValue("GroupInstrumentContract", (ContractParameters)null);
                    var contractArgs = new NotifyEventArgs(ClientStationEvent.InstrumentContractChanged, new InstrumentContract(instrument, contract));

                    EventArgs[ClientStationEvent.InstrumentContractChanged] = contractArgs;
                }

                var memberModuleCount = serializationHandler.GetValue(prefix + "GroupMemberCount", 0);
                for (var i = 0; i < memberModuleCount; i++)
                {
                    // Each member entry holds a module instance id as written by SerializeGroup.
                    // Null or empty entries are dropped, so the list can be shorter than the
                    // stored count.
                    string modulePrefix = serializationHandler.GetValue(prefix + "GroupMemberPrefix" + i.ToString(CultureInfo.InvariantCulture), (string)null);
                    if (!string.IsNullOrEmpty(modulePrefix))
                    {
                        MemberModuleInstanceIds.Add(modulePrefix);
                    }
                }
            }

            /// <summary>
            /// The unique group id.
            /// </summary>
            public int GroupId { get; }

            public string Name { get; }

            public ModuleLinkingIcon IconId { get; }

            public System.Drawing.Color Color { get; }

            private bool Initialized { get; set; }

            internal IEnumerable<IModule> Members => _members;

            private List<string> MemberModuleInstanceIds { get; set; }

            /// <summary>
            /// Holds the latest NotifyEventArgs for each event type, one entry per type,
            /// overwritten by each newer notification.
            /// </summary>
            private Dictionary<ClientStationEvent, NotifyEventArgs> EventArgs { get; set; }

            /// <summary>
            /// Receives the Notify method (probably from one of the Group modules).
            /// </summary>
            /// <param name="sender">Sender of notify.</param>
            /// <param name="args">Notify NotifyEventArgs.</param>
            public void HandleNotify(object sender, NotifyEventArgs args)
            {
                // Unsupported event types are ignored; events with null Data are not cached, so an
                // earlier value for that type is kept.
                if (!_supportedEvents.Contains(args.EventType))
                {
                    return;
                }

                if (args.Data != null)
                {
                    EventArgs[args.EventType] = args;
                }
            }

            internal bool Add(IModule module)
            {
                if (module == null || module.SupportedModuleLinkingVersion == 0)
                {
                    return false;
                }

                var initializedEvents = new List<NotifyEventArgs>();
                var supportedModuleLinkingState = module.ModuleLinkingCurrentState;
                if (supportedModuleLinkingState != null)
                {
                    // Only the module's events whose type the group has not cached yet are taken
                    // over; for a type already cached, the group's value wins and is sent to the
                    // module below.
                    initializedEvents.AddRange(supportedModuleLinkingState.Where(s => !EventArgs.ContainsKey(s.EventType)).ToList());
                    foreach (NotifyEventArgs initializedEvent in initializedEvents)
                    {
                        HandleNotify(module, initializedEvent);
                    }
                }

                // The module is notified of its own change first, then the shell of the group
                // change, but only when Initialized is set.
                _members.Add(module);
                RaiseModuleModuleLinkingChanged(module);
                RaiseModuleLinkingChanged();

                // Replays cached state: an event that came from the joining module goes to every
                // other member, while an event already cached goes only to the joining module. For
                // example, if the cache holds a contract and the module brings event X, X goes to
                // the others and the contract goes to the new module.
                foreach (var kvp in EventArgs.Where(kvp => _supportedEvents.Contains(kvp.Key)))
                {
                    if (initializedEvents.Any(s => s.EventType == kvp.Key))
                    {
                        foreach (var m in _members.Where(m => m != module))
                        {
                            m.Notify(this, kvp.Value);
                        }
                        continue;
                    }

                    module.Notify(this, kvp.Value);
                }

                return true;
            }

            internal bool Remove(IModule module)
            {
                if (module == null)
                {
                    return false;
                }

                // Removing a non-member leaves the list unchanged, but the notifications still run
                // and true is returned.
                _members.Remove(module);
                RaiseModuleModuleLinkingChanged(module);
                RaiseModuleLinkingChanged();

                if (_members.Count == 0)
                {
                    // The cache is emptied when the last member leaves, so a module joining an
                    // empty group starts from its own state.
                    EventArgs.Clear();
                }

                return true;
            }

            public void CloneState(IModuleLinkingGroup original)
            {
                // Only the state of a concrete Group can be copied; anything else is ignored.
                Group originalGroup = original as Group;
                if (originalGroup == null)
                {
                    return;
                }

                if (this == originalGroup)
                {
                    // Same object crash programm
                    return;
                }

                // Cached events are replaced with the original's, passed through HandleNotify so
                // this group's supported-event filter applies. Each of the original's members is
                // then added and receives the copied state, while the original group keeps its
                // members.
                EventArgs.Clear();
                foreach (var eventArg in originalGroup.EventArgs.Values)
                {
                    HandleNotify(null, eventArg);
                }

                foreach (var module in originalGroup.Members)
                {
                    Add(module);
                }
            }

            public void SerializeGroup(SerializationInfo info, String prefix)
            {
                // Key names must match those read by the deserializing constructor; Color is not
                // written.
                info.AddValue(prefix + "GroupId", GroupId);
                info.AddValue(prefix + "GroupName", Name);
                info.AddValue(prefix + "GroupIconId", (int)IconId);

                if (EventArgs.ContainsKey(ClientStationEvent.InstrumentContractChanged))
                {
                    // Data is stored only when it is an InstrumentContract; the instrument is
                    // written as persist data, with the contract alongside, wrapped as module
                    // settings.
                    var contract = EventArgs[ClientStationEvent.InstrumentContractChanged].Data as InstrumentContract;
                    //// InstrumentContractChanged event Data can be null! In that case, skip the setting.

                    if (contract != null)
                    {
                        var persistData = contract.Instrument.GetPersistData();
                        var persistable = new ModuleSettingsPersistable();
                        persistable.SetValue("GroupInstrument", persistData);
                        persistable.SetValue("GroupInstrumentContract", contract.Contract);
                        info.AddValue(prefix + "GroupInstrument", persistable.GetModuleSettings());
                    }
                }

                var count = 0;
                foreach (var member in Members)
                {
                    // Members are stored as instance ids from the shell, numbered 0..count-1, and
                    // the count is written after them.
                    info.AddValue(prefix + "GroupMemberPrefix" + count.ToString(CultureInfo.InvariantCulture), _shell.FindModuleInstanceId(member));
                    count++;
                }

                info.AddValue(prefix + "GroupMemberCount", count);
            }

            public void LoadGroupIntoView(int viewId)
            {
                if (MemberModuleInstanceIds == null)
                {
                    return;
                }

                var view = _shell.FindView(viewId);
                if (view == null)
                {
                    return;
                }
                foreach (var prefix in MemberModuleInstanceIds)
                {
                    // Ids that match no module in the view, and modules with linking version 0,
                    // are skipped.
                    var module = view.FindModule(prefix);
                    if (module == null || module.SupportedModuleLinkingVersion == 0)
                    {
                        continue;
                    }
                    // Initialized is still false here, so Add sends no shell notification for each
                    // member; the caption button of each added module is refreshed.
                    Add(module);
                    view.UpdateModuleLinkingCaptionButton(module);
                }

                // Shell notifications turn on only after all members are loaded; when the view is
                // not found, the group stays uninitialized.
                Initialized = true;
            }

            private void RaiseModuleLinkingChanged()
            {
                if (!Initialized)
                {
                    return;
                }
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleLinkingChanged, null));
            }

            private void RaiseModuleModuleLinkingChanged(IModule module)
            {
                // Tells the module itself that its group membership changed, whatever the value of
                // Initialized.
                module.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleModuleLinkingChanged, null));
            }
        }
    }
}
