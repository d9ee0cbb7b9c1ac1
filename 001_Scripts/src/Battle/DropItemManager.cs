/*
 * Only an enum of item content ids, one per item template.
 */
namespace Battle
{
	public class DropItemManager
	{
		//道具id
		public enum ContentID
		{
			DropItemCoin = 10000001,	//金币
			DropItemXpGem = 10000100,	//经验珠(100经验的模板)
		}
	}
}
