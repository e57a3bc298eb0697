namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// A combo box entry: the text shown and the value it stands for.
    /// </summary>
    public class ListItem
    {
        public ListItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }

        public object Value { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
