namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Behaviour of a plain item selector: items show their ToString, without icons, and the
	/// drop-down takes the width it needs.
	/// </summary>
	public class NoItemSelectorBehavior : ItemSelectorBehaviourBase
	{
		private IItemSelector _owner;

		public override string GetItemTextForList( object item )
		{
			return item == null ? string.Empty : item.ToString();
		}

		public override int GetItemImageIndex( object item )
		{
			return -1;
		}

		public override int GetCurrentItemImageIndex( object currentItem )
		{
			return -1;
		}

		public override int GetDesiredWidth()
		{
			return 0;
		}

		public override void SetOwnerControl( IItemSelector itemSelector )
		{
			_owner = itemSelector;
		}
	}
}
