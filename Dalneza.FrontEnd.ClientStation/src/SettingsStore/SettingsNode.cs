/*
 * Builds a tree of named settings nodes, each linking to its parent and keeping a list of
 * children. A node's backslash-separated path is derived by walking up to the root. A fixed set of
 * nodes is created statically: a root named Settings, a CommonSettings node beneath it, and five
 * nodes beneath that.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    /// <summary>
    /// Represents node in hierarchical settings storage
    /// Use predefined settings nodes or derive own classes to create new settings storage hierarchy 
    /// </summary>
    public class SettingsNode : ISettingsNode
    {
         public static readonly string PathSeparator = @"\";

        private readonly List<SettingsNode> _children;
        
        public string Name { get; private set; }
        public SettingsNode Parent { get; private set; }

        /// <summary>
        /// Wraps the live list, so callers see children added later but cannot change the list
        /// through this view.
        /// </summary>
        public ReadOnlyCollection<SettingsNode> Children { get { return _children.AsReadOnly(); } }
        
        /// <summary>
        /// Recomputed on every read by recursion up the parent chain; for ClientAmounts it yields
        /// Settings\CommonSettings\ClientAmounts.
        /// </summary>
        public string XPath
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.XPath + PathSeparator + Name;
                }

                return Name;
            }
        }

        protected SettingsNode(SettingsNode parent, string name)
        {
            Parent = parent;
            Name = name;

            if (parent != null)
            {
                // Registering here lists every node built with a parent among that parent's
                // children. It touches only the parent's list, so it works before this node's own
                // list is created.
                parent.AddChild(this);
            }

            _children = new List<SettingsNode>();
        }

        /// <summary>
        /// Only appends: duplicates are not rejected and the child's Parent is left unchanged.
        /// </summary>
        public void AddChild(SettingsNode child)
        {
            _children.Add(child);
        }

        public bool HasChildren
        {
            get { return _children.Count != 0; }
        }
       

         #region Predefined nodes
        
        public static readonly SettingsNode RootNode = new SettingsNode(null, "Settings");
        /// <summary>
        /// Static initializers run in textual order, so RootNode must stay above this line and this
        /// field above the nodes made through CreateSubNodeToCommonSettings. Otherwise the parent
        /// passed would still be null and each such node would become a separate root.
        /// </summary>
        private static readonly SettingsNode s_commonSettings = new SettingsNode(RootNode, "CommonSettings");


        //Predefined child nodes of commanSettings node
        public static readonly SettingsNode ClientAmounts = CreateSubNodeToCommonSettings("ClientAmounts");
        public static readonly SettingsNode KeyboardShortcuts = CreateSubNodeToCommonSettings("KeybordShortcuts");
        public static readonly SettingsNode WebModuleSettings = CreateSubNodeToCommonSettings("WebModules");
        public static readonly SettingsNode Notifications = CreateSubNodeToCommonSettings("Notifications");
        public static readonly SettingsNode ChartDefaults = CreateSubNodeToCommonSettings("ChartDefaultSettings");
        #endregion

        /// <summary>
        /// Helper method to create sub-nodes to predefined node <c>CommonSettings</c>
        /// </summary>
        /// <param name="name">Name of new node</param>
        /// <returns>New instance of settings node</returns>
        protected static SettingsNode CreateSubNodeToCommonSettings(string name)
        {
            return new SettingsNode(s_commonSettings, name);
        }
    }
}
