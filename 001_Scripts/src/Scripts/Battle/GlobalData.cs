using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// 战斗全局数据, 如 GameBattle.now, GameBattle.currFrame, GameBattle.timePerFrame, CameraFollow.zonesize
	/// </summary>
	public static class GlobalData
	{
		public static Dictionary<string, long> LongData = new Dictionary<string, long>();
	}
}
