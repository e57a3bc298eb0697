namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    /// <summary>
    /// сравниватель для целей сортировки
    /// </summary>
    public class PropertyConfig
    {
        /// <summary>
        /// компраер для оперирования свойствами сортировки
        /// </summary>
        public PropertyValueComparer SortValueComparer { get; set; }

        /// <summary>
        /// A config with no comparer counts as empty, meaning the column has no sort rule of its
        /// own.
        /// </summary>
        public bool IsEmpty { get { return SortValueComparer == null; } }
    }
}
