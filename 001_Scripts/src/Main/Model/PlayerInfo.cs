/*
 * Caches the current role's gold, integral and jewel balances behind a lazily created singleton;
 * getMoneyValue reads them from the role's package items.
 */
using System.Collections.Generic;
namespace Model
{
    public class PlayerInfo
    {
		public long gold;

		public long integral;

		public long jewel;

		/// <summary>
		/// 金币，道具等ID类型
		/// </summary>
		public enum COST_ID
		{
			//钻石
			JEWEL = 10000006,
			//金币
			GOLD = 10000001,
			//积分
			INTEGRAL = 10000002,
		};

		private static PlayerInfo m_PlayerInfo;

		public static PlayerInfo Instance
		{
			get
			{
				if (m_PlayerInfo == null)
				{
					m_PlayerInfo = new PlayerInfo();
				}
				return m_PlayerInfo;
			}
		}

		public void getMoneyValue()
		{
			Dictionary<long, ItemBase> temp = User.Current.CurrentRole.packageinfo.iteminfo;
			if (temp != null)
			{
				// Each enum key is cast to int and widened to the long dictionary key. A currency
				// missing from the package keeps its previous value instead of being reset to 0.
				if (temp.ContainsKey((int)COST_ID.GOLD))
				{
					gold = temp[(int)COST_ID.GOLD].objnum;
				}

				if (temp.ContainsKey((int)COST_ID.INTEGRAL))
				{
					integral = temp[(int)COST_ID.INTEGRAL].objnum;
				}

				if (temp.ContainsKey((int)COST_ID.JEWEL))
				{
					jewel = temp[(int)COST_ID.JEWEL].objnum;
				}
			}

		}
	}
}
