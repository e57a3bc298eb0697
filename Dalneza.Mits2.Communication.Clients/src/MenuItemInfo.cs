using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
  /// <summary>
  /// Class containing information about single menu's node.
  /// 
  /// Maps to MenuItems entity from DB. 
  /// </summary>
	[System.Diagnostics.DebuggerDisplay("ID={Id} Text={Text}")]
  public sealed class MenuItemInfo : IEquatable<MenuItemInfo>, IComparable<MenuItemInfo>
  {
    /// <summary>
    /// Falls back to -1 for ids and numbers, an empty string for text, and 4 for Type.
    /// </summary>
    public MenuItemInfo(IDataRow row)
    {
      Id = DataHelper.SafeGetValue(row, "MenuItemID", -1);
      MenuLevel = DataHelper.SafeGetValue(row, "MenuLevel", -1);
      Level0Id = DataHelper.SafeGetValue(row, "Level0MenuItemID", -1);
      ParentId = DataHelper.SafeGetValue(row, "ParentMenuItemID", -1);
      Text = DataHelper.SafeGetValue(row, "Text", string.Empty);
      LongText = DataHelper.SafeGetValue(row, "LongText", string.Empty);
      SortOrder = DataHelper.SafeGetValue(row, "SortOrder", -1);
      Type = DataHelper.SafeGetValue(row, "Type", 4);
      ModuleItemId = DataHelper.SafeGetValue(row, "ModuleItemID", -1);
      IconId = DataHelper.SafeGetValue(row, "IconID", -1);
      Url = DataHelper.SafeGetValue(row, "Url", "");
    }

    /// <summary>
    /// Unique ID.
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    /// Menu Level (0 - root menu, 1 - 1st level sub-menu, 2- 2nd level sub-menu)
    /// </summary>
    public int MenuLevel { get; private set; }

    /// <summary>
    /// MenuItemID of root Menu, from which openning of sub-menus started.
    /// This information comes from DB, therefore it will be updated each time, 
    /// newly opened sub-menu would be inserted to DB, with appropriate id of root menu, for that sub-menu.
    /// </summary>
    public int Level0Id { get; private set; }

    /// <summary>
    /// MenuItemID of direct parent (when sub-sub-sub-..-sub menu does not work).
    /// This information comes from DB, therefore it will be updated each time, 
    /// newly opened sub-menu would be inserted to DB, with appropriate id of direct parent menu, for that sub-menu.
    /// </summary>
    public int ParentId { get; private set; }

    /// <summary>
    /// Name of menu item.
    /// </summary>
    public string Text { get; private set; }

    /// <summary>
    /// Description of Menu
    /// </summary>
    public string LongText { get; private set; }

    /// <summary>
    /// Sorting order key.
    /// </summary>
    public int SortOrder { get; private set; }

    /// <summary>
    /// Menu node type.
    /// </summary>
    public int Type { get; private set; }

    /// <summary>
    /// Connected with ModuleItem;  has separate Url property; this is for transition.
    /// </summary>
    public int ModuleItemId { get; private set; }

    /// <summary>
    /// Icon ID.
    /// </summary>
    public int IconId { get; private set; }

    /// <summary>
    /// Web Url  for link.
    /// </summary>
    public string Url { get; private set; }
    #region Implementation of IEquatable<MenuItemInfo>

    /// <summary>
    /// Overloaded equals operator.
    /// </summary>
    /// <param name="a">Left-hand operator.</param>
    /// <param name="b">Right-hand operator.</param>
    /// <returns>If objects are equal returns true; otherwise returns false.</returns>
    public static bool operator ==(MenuItemInfo a, MenuItemInfo b)
    {
      // object.Equals treats two nulls as equal and one null as unequal before reaching
      // Equals(object).
      return object.Equals(a, b);
    }
    /// <summary>
    /// Overloaded not-equals operator.
    /// </summary>
    /// <param name="a">Left-hand operator.</param>
    /// <param name="b">Right-hand operator.</param>
    /// <returns>If objects differ returns true; otherwise returns false.</returns>
    public static bool operator !=(MenuItemInfo a, MenuItemInfo b)
    {
      return !object.Equals(a, b);
    }

    public override bool Equals(object obj)
    {
      MenuItemInfo data = obj as MenuItemInfo;
      // An object of another type becomes null and therefore compares unequal.
      return Equals(data);
    }

    public bool Equals(MenuItemInfo other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(other, this))
      {
        return true;
      }

      // All eleven fields take part; the strings are compared ordinally, so case matters.
      return Id == other.Id &&
        MenuLevel == other.MenuLevel &&
        Level0Id == other.Level0Id &&
        ParentId == other.ParentId &&
        string.Compare(Text, other.Text, StringComparison.Ordinal) == 0 &&
        string.Compare(LongText, other.LongText, StringComparison.Ordinal) == 0 &&
        SortOrder == other.SortOrder &&
        Type == other.Type &&
        ModuleItemId == other.ModuleItemId &&
        IconId == other.IconId &&
        string.Compare(Url, other.Url, StringComparison.Ordinal) == 0;
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
    public override int GetHashCode()
    {
      // Uses only Id, Text and LongText, a subset of the equality fields, so equal items share a
      // hash.
      return Id.GetHashCode() ^ Text.GetHashCode() ^ LongText.GetHashCode();
    }

    public int CompareTo(MenuItemInfo other)
    {
      // Goes through the overloaded == operator; null sorts before any instance.
      if (other == (MenuItemInfo) null)
      {
        return 1;
      }

      // Orders by Id, then Text, then LongText. Items that differ only in other fields compare as
      // 0 even though Equals is false.
      int res = Id - other.Id;
      if (res != 0)
      {
        return res;
      }

      res = string.Compare(Text, other.Text, StringComparison.Ordinal);
      if (res != 0)
      {
        return res;
      }
      return string.Compare(LongText, other.LongText, StringComparison.Ordinal);
    }
    #endregion

  }
}
