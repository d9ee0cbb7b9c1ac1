/*
 * Refreshes the debug label at most twice a second on real time, so it keeps updating when game
 * time is scaled or paused. Outside a battle it leaves the text as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using Battle;

/// <summary>
/// 战斗调试信息(commonui/DebugTip): 帧号和网络延迟
/// </summary>
public class DebugTip : MonoBehaviour
{
	private Text m_text;
	private float m_nextTime;

	void Start()
	{
		m_text = GetComponentInChildren<Text>();
	}

	void Update()
	{
		if (m_text == null || Time.realtimeSinceStartup < m_nextTime)
		{
			return;
		}
		m_nextTime = Time.realtimeSinceStartup + 0.5f;
		if (GameBattle.Instance == null)
		{
			return;
		}
		m_text.text = string.Format("frame:{0} ping:{1}ms", GameBattle.currentFrame, GameBattle.Instance.pingtime);
	}
}
