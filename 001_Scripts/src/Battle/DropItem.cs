/*
 * Base type for an item lying on a cube; its creation, pickup and height-change hooks are all
 * empty virtual methods in this class.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 地块上的道具(金币,经验珠)
	/// </summary>
	public class DropItem
	{
		public int itemID;
		public Transform myTran;
		//圈地时自动拾取
		public bool rectAutoPick;

		//从startcube撒落到endcube
		public virtual void OnCreate(BattleCube startcube, BattleCube endcube, float value)
		{
		}

		public virtual void pickUpItem(Character ch)
		{
		}

		//所在地块高度变化
		public virtual void ChangeY(BattleCube.HeightType height)
		{
		}
	}
}
