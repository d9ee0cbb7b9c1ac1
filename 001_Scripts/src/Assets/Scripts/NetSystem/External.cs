/*
 * Keeps the music beat for the local player and turns taps into rhythm commands. Awake picks the
 * beat interval from the current role's music settings. GameReady starts the audio and a coroutine
 * that raises m_stepCount once per beat, and GameEnd stops that coroutine. PlayerClick grades each
 * tap by how close it lands to a beat, records it in m_LastStep and passes the grade to
 * GenCommand. The coroutine also calls GenCommand with a misstep when a beat passes without a tap.
 * GenCommand builds a CommandRhythm for the next frame and either puts it in the role's
 * current-frame command list or adds it straight to the battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using PBMessage;
using JALVAVEL;

namespace Battle
{
	///生成的节拍数据
	public class MusicStepInfo
	{
		/// <summary>
		/// Beat number of the last recorded tap; 0 means no tap has been counted yet, which makes
		/// PlayerClick measure from the music start and turns off missed-beat checks in
		/// RecordStepCount.
		/// </summary>
		public int stepCount;
		/// 该节拍的等级
		public MusicStepManager.ClickLevelType currLevel;
		/// 上一次玩家操作的方向
		public Character.Direction dir;
		///上次点击的时间
		public float clicktime;

		public MusicStepInfo()
		{
		}

		public MusicStepInfo(int count, MusicStepManager.ClickLevelType level, float clicktime)
		{
			stepCount = count;
			currLevel = level;
			this.clicktime = clicktime;
		}

		public void RestInfo(int count, MusicStepManager.ClickLevelType level, float clicktime)
		{
			stepCount = count;
			currLevel = level;
			this.clicktime = clicktime;
		}
	}
	
	public class MusicStepManager :MonoBehaviour
	{
		public enum ClickLevelType
		{
			Click_Perfect,		// 完美
			Click_Excellent,	// 卓越
			Click_Common,		// 一般
			Click_Misstep		// 失误
		}

		/// <summary>
		/// Upper bounds on the normalised beat distance computed in PlayerClick, indexed by the
		/// ClickLevelType value; anything above the last entry is a misstep.
		/// </summary>
		public float[] levelScale = {
			0.3f,   //完美等级
			0.5f,   //卓越等级
			0.7f   //一般等级
		};

		public MusicStepInfo m_LastStep = new MusicStepInfo();

		private static MusicStepManager m_instance = null;

		public static MusicStepManager Instance()
		{
			return m_instance;
		}

		/// <summary>
		/// Same level-to-height mapping that CommandRhythm.Execute applies; every level other than
		/// the three graded ones gives Height0.
		/// </summary>
		public static BattleCube.HeightType GetLevelHeight(ClickLevelType level)
		{
			switch (level) {
			case ClickLevelType.Click_Perfect:
				return BattleCube.HeightType.Height4;

			case ClickLevelType.Click_Excellent:
				return BattleCube.HeightType.Height3;

			case ClickLevelType.Click_Common:
				return BattleCube.HeightType.Height2;

			default:
				return BattleCube.HeightType.Height0;
			}
		}

		private float m_musicStartTime = 0.0f; //启动时间

		public float MusicStartTime
		{
			get{return m_musicStartTime;}
			set{m_musicStartTime=value;}
		}

		private float m_musicSteptime = 0.5f; //节拍间隔

		public float MusicStepTime
		{
			get{return m_musicSteptime;}
			set{m_musicSteptime=value;}
		}

		//计算当前节拍数
		private Coroutine Coroutine_RecordStepCount;

		//计算当前节拍数
		public int m_stepCount = 0;


		public void GameReady()
		{
			// Requires an AudioSource on Main's GameObject; the beat clock below starts at the
			// same moment as the music.
			Main.Instance.gameObject.GetComponent<AudioSource>().Play();
			m_stepCount = 0;
			MusicStartTime=Time.time;
			// Stops any earlier counter first, so calling GameReady again does not leave two
			// coroutines raising m_stepCount.
			if (Coroutine_RecordStepCount != null) StopCoroutine(Coroutine_RecordStepCount);
			Coroutine_RecordStepCount = StartCoroutine(RecordStepCount());
		}

		public void GameEnd()
		{
            if (Coroutine_RecordStepCount != null)
            {
                StopCoroutine(Coroutine_RecordStepCount);
            }
		}

		public void PlayerClick(Character.Direction dir)
		{
			ExternalCharacter character = CharacterManager.singleton().GetCharacterByID(Main.MyUserId);
			// 如果角色不存在，或已经死亡，则不再触发节奏指令
			if (character == null || character.curState == Character.CharacterState.DEAD)
			{
				return;
			}

			float fCurTime = Time.time;
			float f_delta;
			ClickLevelType lecel;

			if (m_LastStep.stepCount == 0)
			{
				// Distance to the nearest beat, scaled to 0 on a beat and 1 halfway between beats.
				// Example with a 0.5 s interval and a tap 0.6 s after the start:
				// (0.6-0.25)%0.5=0.35, minus 0.25 gives 0.1, and 0.1/0.25=0.4, so the grade is
				// Excellent.
				f_delta = Mathf.Abs(((fCurTime - MusicStartTime - MusicStepTime / 2) % MusicStepTime) - MusicStepTime / 2) / (MusicStepTime / 2);
			}
			else
			{
				// After the first counted tap the phase is measured from the previous tap instead
				// of the music start, so the grading follows the player's own timing.
				f_delta = Mathf.Abs(((fCurTime - m_LastStep.clicktime - MusicStepTime / 2) % MusicStepTime) - MusicStepTime / 2) / (MusicStepTime / 2);
			}
			
			if (f_delta <= levelScale[(int)ClickLevelType.Click_Perfect])
            {
				lecel = ClickLevelType.Click_Perfect;
			}
            else if(f_delta <= levelScale[(int)ClickLevelType.Click_Excellent])
            {
				lecel = ClickLevelType.Click_Excellent;
			}
            else if( f_delta <= levelScale[(int)ClickLevelType.Click_Common])
            {
				lecel = ClickLevelType.Click_Common;
			}
            else
            {
				lecel = ClickLevelType.Click_Misstep;
			}

			//新节拍才产生点击方块，同一节拍保留原等级
			bool addCube = false;
			// Only the first tap in a beat adds a cube and sets the level. Later taps in the same
			// beat keep the earlier level and only refresh the click time.
			if (m_stepCount != m_LastStep.stepCount)
			{
				addCube = true;
				m_LastStep.RestInfo(m_stepCount, lecel, fCurTime);
			}
			else
			{
				m_LastStep.RestInfo(m_stepCount, m_LastStep.currLevel, fCurTime);
			}

			// 发送指令，为了增强体验，发送的只是命令，不直接执行
			GenCommand(lecel, dir, addCube);
		}

		/// 计算节拍
		IEnumerator RecordStepCount()
		{
			// Waits until the rhythm window exists, because it is both configured here and used by
			// GenCommand.
			while (WinBattleRhythm.m_Instance == null)
			{
				yield return null;
			}

			WinBattleRhythm.m_Instance.setBattleRhythm(MusicStepTime);

			// 按前一个节拍的时间位置，对齐新节拍。否则回发生当前节拍比前一个节拍长的情况
			yield return new WaitForSeconds(MusicStepTime/2);
			while (true)
			{
				m_stepCount++;
				yield return new WaitForSeconds(MusicStepTime);

				//上一次节拍有戳到，才产生断拍方块，也就是第一下不戳，不产生断头方块
				if (m_stepCount - m_LastStep.stepCount > 1 && m_LastStep.stepCount!=0)
                {
					GenCommand(ClickLevelType.Click_Misstep, Character.Direction.NULL, true);
				}
			}
		}

		private void GenCommand(ClickLevelType level, Character.Direction dir, bool addCube=false)
		{
			WinBattleRhythm.m_Instance.SetShowRhythmText(level);

			ExternalCharacter character = CharacterManager.singleton().GetCharacterByID(Main.MyUserId);

			// Scheduled one frame ahead and carries the local predicted position, which
			// CommandRhythm.Execute later uses to reconcile the real route.
			CommandRhythm com = new CommandRhythm(character.roleId) {
				dir = dir,
				level = level,
				stepCount = m_stepCount,
				CreatClickCube = addCube,
				comframe = GameBattle.currentFrame+1, //指令延后一帧执行
				rolePos=character.posLocal
			};

			// 战斗回放流程不操作 
			if (GameBattle.battleType != BattleType.Play && GameBattle.battleType != BattleType.Guide && GameBattle.battleType != BattleType.Local)
			{
				GameBattle.Instance.myRoleCurFrameCommands.Add(com);
				com.ExecuteLocal();
			}
			else
			{
				// 战斗推演模式下不发送指令
				GameBattle.AddCommand(com);
				if(GameBattle.battleType != BattleType.Guide)
				{
					com.ExecuteLocal();
				}
			}
		}

		/// <summary>
		/// FT战斗，玩家戳死后，节拍系统需要重置
		/// </summary>
		public void FTPlayerBekilled()
		{
			// Returning to beat 0 makes the next tap measure from the music start again and pauses
			// missed-beat checks until the player taps.
			m_LastStep.RestInfo(0,ClickLevelType.Click_Perfect,Time.time);
		}

		void Awake () 
		{
			m_instance = this;

			// Stays 0.5 s when no music item is found or useclock is not 1, 2 or 3.
			m_musicSteptime = 0.5f;
			Model.Role cr = Model.User.Current.CurrentRole;
			Config.MusicItem musicItem = Config.MusicItem.GetItem(cr.baseinfo.usemucis);
			if (musicItem != null)
			{
				switch (cr.baseinfo.useclock)
				{
				case 1:
					m_musicSteptime = (float)musicItem.zhongsu;
					break;
				case 2:
					m_musicSteptime = (float)musicItem.kuaisu;
					break;
				case 3:
					m_musicSteptime = (float)musicItem.jisu;
					break;
				default:
					break;
				}
			}
		}

		// Use this for initialization
		void Start () 
		{
		
		}
		
		// Update is called once per frame
		void Update () 
		{
		
		}
	}
}
