/*
 * Holds an immutable item exposed through IMultiSelectionStringItem and gives it value equality
 * keyed solely on Id: items with the same Id but different Text or Enabled compare equal and hash
 * alike.
 */
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    public class StringItemData : IMultiSelectionStringItem
    {
        /// <summary>
        /// Text stays null and the item is enabled.
        /// </summary>
        public StringItemData(string id)
            : this(id, null, true)
        { }

        public StringItemData(string id, string text, bool enabled)
        {
            Id = id;
            Text = text;
            Enabled = enabled;
        }

        public string Id { get; private set; }
        public string Text { get; private set; }
        public bool Enabled { get; private set; }

        public override string ToString()
        {
            // A null Text prints as empty, so Id "a" with no text gives "Id:a, Text:".
            return string.Format(CultureInfo.InvariantCulture, "Id:{0}, Text:{1}", Id, Text ?? string.Empty);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Requires an exact type match, so a subclass instance never equals a base instance.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            var obj2 = (StringItemData) obj;

            if (this.Id != obj2.Id)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // A null Id throws here.
            var hashCode = this.Id.GetHashCode();

            return hashCode;
        }

        public static bool operator ==(StringItemData itemData1, StringItemData itemData2)
        {
            // object.Equals returns true for two nulls and false for one before calling the
            // override.
            return Equals(itemData1, itemData2);
        }

        public static bool operator !=(StringItemData itemData1, StringItemData itemData2)
        {
            return !Equals(itemData1, itemData2);
        }
    }
}
