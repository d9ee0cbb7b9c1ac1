/*
 * Holds one shared random generator. InitRandom replaces it, and GetRandom falls back to seed 0 if
 * none was set.
 */
namespace Battle
{
	/// <summary>
	/// 战斗随机数: 所有客户端用同一个种子(rankseed), 按相同顺序取数, 得到相同的结果
	/// </summary>
	public static class BattleRandom
	{
		private static System.Random m_random;

		public static void InitRandom(int seed)
		{
			m_random = new System.Random(seed);
		}

		public static System.Random GetRandom()
		{
			if (m_random == null)
			{
				m_random = new System.Random(0);
			}
			return m_random;
		}
	}
}
