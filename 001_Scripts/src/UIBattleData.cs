/*
 * Holds the battle stats behind the top-left ranking display: the player's own rank entry, a list
 * of name and probability entries, and three counters. Every caller reaches the same object
 * through GetUIBattleData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Battle;
/// <summary>
/// 游戏左上角排名脚本
/// </summary>
class UIBattleData
{
    public class BattleRank
    {
        public string name;
        public string winningProbability;
    }

    public BattleRank selfBattleRank = new BattleRank();
    public List<BattleRank> m_BattleRank = new List<BattleRank>();

    //白草莓
    public int getGoldNum;
    //圈地面积
    public int enclosureSizeNum;
    //击杀数
    public int killNum;

    private static UIBattleData m_UIBattleData;
    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call.
    /// </summary>
    public static UIBattleData GetUIBattleData()
    {
        if (m_UIBattleData == null)
        {
            m_UIBattleData = new UIBattleData();
        }
        return m_UIBattleData;
    }

}
