using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
  /// <summary>
  /// Class containing informatio about module saved in database.
  /// 
  /// Maps to ModuleItemInfo entity from DB. 
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("ID={Id} Name={ModuleName}")]
  public sealed class ModuleInfo : IEquatable<ModuleInfo>, IComparable<ModuleInfo>
  {
    public ModuleInfo(IDataRow row)
    {
      Id = DataHelper.SafeGetValue(row, "ModuleItemID", -1);
      ModuleType = DataHelper.SafeGetValue(row, "ModuleTypeID", 0);
      IconId = DataHelper.SafeGetValue(row, "IconID", -1);
      ModuleName = DataHelper.SafeGetValue(row, "ModuleName", "");
      FileNameOrUrl = DataHelper.SafeGetValue(row, "FileNameOrUrl", "");
      ClassType = DataHelper.SafeGetValue(row, "ClassType", "");
      // This overload takes two column names and yields a long, with -1 as the fallback.
      ObjectAttributes = DataHelper.SafeGetValue(row, "ObjectAttributes", "ObjectAttributesExtension", -1L);
      
      DisplayName = DataHelper.SafeGetValue(row, "DisplayName", "");
      string version = DataHelper.SafeGetValue(row, "Version", "");
      Version = new Version(0, 0, 0, 0);
      // Version(string) needs at least major.minor, so text without a dot is skipped and "12"
      // stays 0.0.0.0.
      if (!string.IsNullOrEmpty(version) && version.IndexOf('.') >= 0)
      {
        // Only ArgumentException is caught, which includes ArgumentOutOfRangeException for
        // negative parts. FormatException or OverflowException from non-numeric or oversized parts
        // leave the constructor.
        try
        {
          Version = new Version(version);
        }
        catch (ArgumentException)
        {
          // exception shows that assembly is not properly registered in database
        }
      }
      DefaultWidth = DataHelper.SafeGetValue(row, "DefaultWidth", -1);
      DefaultHeight = DataHelper.SafeGetValue(row, "DefaultHeight", -1);
      MinimumWidth = DataHelper.SafeGetValue(row, "MinimumWidth", -1);
      MinimumHeight = DataHelper.SafeGetValue(row, "MinimumHeight", -1);
      HashCode = DataHelper.SafeGetValue(row, "HashCode", "");
      LanguageHashCode = DataHelper.SafeGetValue(row, "LanguageHashCode", "");
      HelpUrl = DataHelper.SafeGetValue(row, "HelpUrl", "");
      CompatibleParameters = DataHelper.SafeGetValue(row, "CompatibleParams", 0);
      // The column is read as int and cast to InstrumentTypes; a missing value becomes 0.
      CompatibleInstruments = (InstrumentTypes)(DataHelper.SafeGetValue(row, "CompatibleInstruments", (int)0));
      ConfigMode = DataHelper.SafeGetValue(row, "ConfigMode", 0);
      // The fallback of -1 is the "not set" value documented on PanelCreationMode.
      PanelCreationMode = DataHelper.SafeGetValue(row, "DefaultPanelCreationMode", -1);
    }

    #region Module fields mapped to DB.

    #region Core module data.
    /// <summary>
    /// Unique ID.
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    /// Module's type.
    /// </summary>
    public int ModuleType { get; private set; }

    /// <summary>
    /// Icon ID, to be downloaded from Icons table.
    /// </summary>
    public int IconId { get; private set; }

    /// <summary>
    /// Module name (visible on menu)
    /// </summary>
    public string ModuleName { get; private set; }

    /// <summary>
    /// File name.
    /// </summary>
    public string FileNameOrUrl { get; private set; }

    /// <summary>
    /// Module's class type.
    /// </summary>
    public string ClassType { get; private set; }

    /// <summary>
    /// Full type of module's object attributes module uses.
    /// </summary>
    public long ObjectAttributes { get; private set; }
    #endregion

    #region Additional module data.

    /// <summary>
    /// Module's description, knownm by user.
    /// </summary>
    public string DisplayName { get; private set; }

    /// <summary>
    /// Module's version. 
    /// </summary>
    public Version Version { get; private set; }

    /// <summary>
    /// Default width 
    /// </summary>
    public int DefaultWidth { get; private set; }

    /// <summary>
    /// Default height
    /// </summary>
    public int DefaultHeight { get; private set; }

    /// <summary>
    /// Minimum width  
    /// </summary>
    public int MinimumWidth { get; private set; }

    /// <summary>
    /// Minimum height
    /// </summary>
    public int MinimumHeight { get; private set; }

    /// <summary>
    /// Hash code of dll file, used for verification, so that server will now when
    /// loaded dll has been updated.
    /// </summary>
    public string HashCode { get; private set; }

    /// <summary>
    /// Hash code of dll which contains non-localized data (names of resources)
    /// and whoch are used to inform client if his dll has been updated.
    /// </summary>
    public string LanguageHashCode { get; private set; }

    /// <summary>
    /// Web Url to help for module.
    /// </summary>
    public string HelpUrl { get; private set; }

    /// <summary>
    /// List of all PanelKeys (UnderlyingIDs)
    /// </summary>
    public int CompatibleParameters { get; private set; }

    public InstrumentTypes CompatibleInstruments { get; private set; }

    /// <summary>
    /// 0 -  ConfigurationManager
    /// 1 - ConfigModuleDlgManager
    /// 2 - DefaultConfigurationManager
    /// </summary>
    public int ConfigMode { get; private set; }

    /// <summary>
    /// Panel Functionality
    /// 
    /// Stores default value of how modules should be created, meaning if module has any panels if a module
    /// should be created for a particular panel as a separate object (new window) or should replace the parent module.
    /// 
    /// Allowed values:
    /// 
    /// -1 - not set.
    ///  0 - shoud open for new panel
    ///  1 - should create module for all panels
    /// </summary>
    public int PanelCreationMode { get; private set; }
    #endregion
    #endregion

    #region Implementation of IEquatable<ModuleInfo>
    
    /// <summary>
    /// Overloaded equals operator.
    /// </summary>
    /// <param name="a">Left-hand operator.</param>
    /// <param name="b">Right-hand operator.</param>
    /// <returns>If objects are equal returns true; otherwise returns false.</returns>
    public static bool operator ==(ModuleInfo a, ModuleInfo b)
    {
      // Two nulls are equal and a single null is unequal; otherwise Equals(object) decides.
      return object.Equals(a, b);
    }

    /// <summary>
    /// Overloaded not-equals operator.
    /// </summary>
    /// <param name="a">Left-hand operator.</param>
    /// <param name="b">Right-hand operator.</param>
    /// <returns>If objects differ returns true; otherwise returns false.</returns>
    public static bool operator !=(ModuleInfo a, ModuleInfo b)
    {
      return !object.Equals(a, b);
    }


    public override bool Equals(object obj)
    {
      // An object of another type becomes null, so Equals returns false.
      ModuleInfo data = obj as ModuleInfo;
      return Equals(data);
    }

    public bool Equals(ModuleInfo other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(other, this))
      {
        return true;
      }

      // Compares all twenty mapped fields. Strings are compared ordinally, and Version uses its
      // value == operator.
      return Id == other.Id &&
        ModuleType == other.ModuleType &&
        IconId == other.IconId &&
        string.Compare(ModuleName, other.ModuleName, StringComparison.Ordinal) == 0 &&
        string.Compare(FileNameOrUrl, other.FileNameOrUrl, StringComparison.Ordinal) == 0 &&
        string.Compare(ClassType, other.ClassType, StringComparison.Ordinal) == 0 &&
        ObjectAttributes == other.ObjectAttributes &&
        string.Compare(DisplayName, other.DisplayName, StringComparison.Ordinal) == 0 &&
        Version == other.Version &&
        DefaultWidth == other.DefaultWidth &&
        DefaultHeight == other.DefaultHeight &&
        MinimumWidth == other.MinimumWidth &&
        MinimumHeight == other.MinimumHeight &&
        string.Compare(HashCode, other.HashCode, StringComparison.Ordinal) == 0 &&
        string.Compare(LanguageHashCode, other.LanguageHashCode, StringComparison.Ordinal) == 0 &&
        string.Compare(HelpUrl, other.HelpUrl, StringComparison.Ordinal) == 0 &&
        CompatibleParameters == other.CompatibleParameters &&
        CompatibleInstruments == other.CompatibleInstruments &&
        ConfigMode == other.ConfigMode &&
        PanelCreationMode == other.PanelCreationMode;
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
    public override int GetHashCode()
    {
      // Uses only Id and LanguageHashCode, both of which are part of equality.
      return Id.GetHashCode() ^ LanguageHashCode.GetHashCode();
    }

    public int CompareTo(ModuleInfo other)
    {
      if (other == (ModuleInfo) null)
      {
        return 1;
      }

      // Orders by Id, then ordinal LanguageHashCode. Modules that differ only in other fields
      // compare as 0.
      int res = Id - other.Id;
      if (res != 0)
      {
        return res;
      }
      return string.Compare(LanguageHashCode, other.LanguageHashCode, StringComparison.Ordinal);
    }
    #endregion

  }

}
