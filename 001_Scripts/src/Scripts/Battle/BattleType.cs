namespace Battle
{
	/// <summary>
	/// 战斗类型, 数值与服务器的 battletype / roomtype 一致
	/// </summary>
	public enum BattleType
	{
		Local = 0,	// 单人狂点(本地)
		Single = 1,	// 个人对战
		Group = 2,	// 团队对战
		Guide = 3,	// 新手引导
		Play = 4,	// 战斗推演(回放)
	}
}
