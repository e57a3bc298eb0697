/*
 * Supports trading key bindings with three parts. The first holds account flags and a shell
 * reference for action validation. The second loads an optional trading keyboard handler by
 * reflection. The third maps integer key codes to key actions and reads and writes them as XML. It
 * does this by overriding the SerializableDictionary hooks for the root element and for each
 * binding element. Each KeyBinding element becomes one of three action kinds, chosen by its
 * numeric type attribute. DeepCopy clones every non-null action, so editing the copy leaves the
 * original's actions untouched.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.ClientStation.SettingsStore;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    /// <summary>
    /// Info regarding action validation support
    /// </summary>
    public class ActionValidationSupportInfo
    {
        /// <summary>
        /// List of all available accounts
        /// </summary>
        public Dictionary<string, bool> AvailableAccounts { get; private set; }

        /// <summary>
        /// Sets or gets the Shell member
        /// </summary>
        public IShell Shell { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ActionValidationSupportInfo()
        {
            // Account names compare ordinally and ignore case, so "abc" and "ABC" are the same
            // entry.
            AvailableAccounts = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        }
    }

    #region TradingKeyboardLoader

    /// <summary>
    /// Defines the <see cref="TradingKeyboardLoader"/>
    /// </summary>
    public class TradingKeyboardLoader
    {
        /// <summary>
        /// These two names must match the deployed assembly and type exactly. A mismatch gives a
        /// null handler at runtime, not a build error.
        /// </summary>
        private const string TradingKeyboardAssembly = "DalnezaTradingKeyboard";
        private const string TradingKeyboardClassFullName = "Dalneza.FrontEnd.ClientStation.TradingKeyboard.TradingKeyboardHandler";

        /// <summary>
        /// Create a new keyboard handler
        /// Can return null if handler could not be loaded
        /// </summary>
        /// <returns>
        /// The <see cref="ITradingKeyboardHandler"/>
        /// </returns>
        public static ITradingKeyboardHandler CreateKeyboardHandler()
        {
            ITradingKeyboardHandler handler = null;

            try
            {
                // Only the simple name is set, so binding resolves without a version, culture or
                // public key.
                var assemblyName = new System.Reflection.AssemblyName { Name = TradingKeyboardAssembly };
                // Throws FileNotFoundException when the assembly cannot be found; the catch below
                // handles it.
                var instance = System.Reflection.Assembly.Load(assemblyName);

                // Assembly.CreateInstance returns null when the type is missing, so the handler
                // stays null and nothing is logged. The cast throws if the type does not implement
                // ITradingKeyboardHandler.
                handler = (ITradingKeyboardHandler)instance.CreateInstance(TradingKeyboardClassFullName);
            }
            catch (Exception ex)
            {
                // Every failure is logged and swallowed, so callers must handle a null result.
                ClientStation.Log.Error("Failed to load trading keyboard handler", ex);
            }

            return handler;
        }
    }

    #endregion

    #region SerializableKeyActionDictionary

    /// <summary>
    /// Defined the <see cref="SerializableKeyActionDictionary"/>
    /// </summary>
    public class SerializableKeyActionDictionary : SerializableDictionary<int, IKeyAction>, ISerializableKeyActionDictionary
    {
        #region Constants

        private static readonly string XmlElementName = "KeyBindings";
        private static readonly string XmlElementKeybinding = "KeyBinding";
        private static readonly string XmlAttributeKey = "key";
        private static readonly string XmlAttrValuetype = "type";
        private static readonly string XmlAttrAction = "action";
        private static readonly string XmlAttrModifiableType = "modifiabletype";
        private static readonly string XmlAttributeTradingKeyboardEnabled = "tradingKeyboardEnabled";

        #endregion

        #region Serializable

        /// <summary>
        /// Supplies "KeyBindings" as the root element name used for this dictionary's XML.
        /// </summary>
        protected override string XmlElementDict
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary>
        /// Get or set whether trading keyboard is enabled
        /// </summary>
        public bool TradingKeyboardEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Make a deep copy
        /// </summary>
        /// <returns>
        /// The <see cref="ISerializableKeyActionDictionary"/>
        /// </returns>
        public ISerializableKeyActionDictionary DeepCopy()
        {
            // The new instance starts with TradingKeyboardEnabled false, which is why the flag is
            // copied explicitly below.
            ISerializableKeyActionDictionary dictionaryDeepCopy = new SerializableKeyActionDictionary();

            foreach (KeyValuePair<int, IKeyAction> entry in this)
            {
                // Null actions are kept as null entries, because calling Clone on them would
                // throw.
                if (entry.Value == null)
                {
                    dictionaryDeepCopy.Add(entry.Key, null);
                }
                else
                {
                    // Clone returns object, so the cast assumes each action clones to an
                    // IKeyAction.
                    dictionaryDeepCopy.Add(entry.Key, (IKeyAction)entry.Value.Clone());
                }
            }

            dictionaryDeepCopy.TradingKeyboardEnabled = TradingKeyboardEnabled;

            return dictionaryDeepCopy;
        }

        #endregion

        #region IXmlSerializable

        /// <summary>
        /// Deserialize from xml
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>
        /// </returns>
        bool ISerializableKeyActionDictionary.ReadXml(XmlReader reader)
        {
            return ReadXml(reader);
        }

        /// <summary>
        /// Serialize to xml
        /// </summary>
        void ISerializableKeyActionDictionary.WriteXml(XmlWriter writer)
        {
            WriteXml(writer);
        }

        /// <summary>
        /// Reads attributes of the root node.
        /// </summary>
        /// <param name="reader">
        /// The reader.
        /// </param>
        protected override void ReadXMLRootNode(XmlReader reader)
        {
            // The attribute is optional. When it is absent the current value is kept. bool.Parse
            // accepts "True" or "false" in any case and throws FormatException on any other text.
            var tradingKeyboardEnabled = reader.GetAttribute(XmlAttributeTradingKeyboardEnabled);
            if (tradingKeyboardEnabled != null)
            {
                TradingKeyboardEnabled = bool.Parse(tradingKeyboardEnabled);
            }
        }

        /// <summary>
        /// Deserialize a keybinding from xml.
        /// </summary>
        /// <param name="reader">XmlReader</param>
        protected override void ReadXMLCurrentNode(XmlReader reader)
        {
            var key = reader.GetAttribute(XmlAttributeKey);
            // The key and type attributes are required. int.Parse throws ArgumentNullException
            // when an attribute is missing and FormatException when it is not numeric.
            int keyCode = int.Parse(key);

            var action = reader.GetAttribute(XmlAttrValuetype);
            int type = int.Parse(action);

            // ModifyAll is used when the modifiabletype attribute is missing or empty.
            var modifiabletype = ModifiableType.ModifyAll;

            var modifiabletypes = reader.GetAttribute(XmlAttrModifiableType);
            if (!string.IsNullOrEmpty(modifiabletypes))
            {
                // Enum.Parse here is case-sensitive. It accepts a member name or a numeric string
                // and throws on an unknown name.
                modifiabletype = (ModifiableType)Enum.Parse(
                    typeof(ModifiableType),
                    modifiabletypes);
            }

            // The number is cast without validation. A value matching no case below leaves
            // keyAction null, and the binding is then skipped.
            BindingType bindingType = (BindingType)type;
            IKeyAction keyAction = null;
            var actionOnValue = reader.GetAttribute(XmlAttrAction);
            switch (bindingType)
            {
                case BindingType.System:
                    // For system bindings the action attribute holds the menu item as a number,
                    // matching what WriteXMLKeyPairNode writes.
                    int menuitem = int.Parse(actionOnValue);
                    keyAction = new SystemKeyAction((Menus.SystemMenuItem)menuitem, modifiabletype);
                    break;

                case BindingType.ModuleLaunch:
                    // For module launches the action attribute is the module id; the parameters
                    // are built by ModuleParameterHelper from the current reader.
                    keyAction = new LaunchModuleAction(actionOnValue, ModuleParameterHelper.CreateModuleParameters(reader), modifiabletype);
                    break;

                case BindingType.TradingCommand:
                    // For trading commands the action attribute must be a TradingAction member
                    // name; otherwise Enum.Parse throws.
                    keyAction = new ModuleKeyAction((TradingAction)Enum.Parse(typeof(TradingAction), actionOnValue), ModuleParameterHelper.CreateModuleParameters(reader), modifiabletype);
                    break;
            }

            if (keyAction != null)
            {
                // The indexer overwrites, so when two elements share a key code the later one
                // wins.
                this[keyCode] = keyAction;
            }

            // Advances past this element so the reader sits on the next content node for the
            // following binding. An empty element is consumed with Read; otherwise the closing tag
            // is consumed with ReadEndElement. MoveToContent then skips whitespace.
            if (!reader.IsEmptyElement)
            {
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
            reader.MoveToContent();
        }

        /// <summary>
        /// Write attributes to root node
        /// </summary>
        /// <param name="writer">
        /// xml writer
        /// </param>
        protected override void WriteXMLRootNode(XmlWriter writer)
        {
            // The attribute is written only when true. On reading, its absence leaves a fresh
            // dictionary at false, so the flag survives a round trip.
            if (TradingKeyboardEnabled)
            {
                writer.WriteAttributeString(XmlAttributeTradingKeyboardEnabled, bool.TrueString);
            }        
        }

        /// <summary>
        /// Serialize a keybinding to xml.
        /// </summary>
        /// <param name="writer">xml writer</param>
        protected override void WriteXMLKeyPairNode(XmlWriter writer, int key)
        {
            writer.WriteStartElement(XmlElementKeybinding);
            // The key is written as a decimal string, which ReadXMLCurrentNode parses back with
            // int.Parse.
            writer.WriteAttributeString(XmlAttributeKey, "" + key);
            IKeyAction keyAction = this[key];
            // The binding type is written as its integer value, which is the number the reader's
            // switch converts back.
            writer.WriteAttributeString(XmlAttrValuetype, "" + (int)keyAction.BindingType);
            // The type checks run in order: system action first, then module launch, then module
            // key action. Other action types get only the key and type attributes.
            var systemAction = keyAction as SystemKeyAction;
            if (systemAction != null)
            {
                writer.WriteAttributeString(XmlAttrAction, "" + (int)systemAction.MenuItem);
            }
            else
            {
                var launchAction = keyAction as LaunchModuleAction;
                if (launchAction != null)
                {
                    // The launch module's id and default parameters are written, the counterpart
                    // of the ModuleLaunch case on reading.
                    writer.WriteAttributeString(XmlAttrAction, launchAction.Id);

                    ModuleParameterHelper.WriteToXml(writer, launchAction.DefaultParameters);
                }
                else
                {
                    var action = keyAction as ModuleKeyAction;
                    if (action != null)
                    {
                        // The reader parses this id with Enum.Parse into TradingAction, so it must
                        // be a TradingAction member name.
                        writer.WriteAttributeString(XmlAttrAction, action.Id);

                        ModuleParameterHelper.WriteToXml(writer, action.DefaultParameters);
                    }
                }
            }

            writer.WriteEndElement();
        }

        #endregion
    }

    #endregion
}
