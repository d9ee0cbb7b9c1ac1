/*
 * Implements the player skills and their shared cooldown. Init reads each skill's id, cooldown and
 * parameters from config entries 1, 2 and 3. Execute does nothing while the skill is cooling down;
 * otherwise it applies the effect and records the time. The base Update, called with the current
 * battle time, marks the skill ready again once the cooldown has passed. For the local player it
 * also broadcasts the whole seconds left. The speed-up skill also undoes its boost in Update after
 * its duration.
 */
using System.Collections.Generic;
using PBMessage;
using LitJson;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 技能基类
	/// </summary>
	public class Skill
	{
		public enum SkillType
		{
			None = 0,
			Quicken = 1,
			Sprint = 2,
			Solidify = 3

		}
		public long skillid;
		public long coolTime;
		public bool skillIsReady = true;
		public ExternalCharacter owner;
		public long lastexeTime;
		/// <summary>
		/// Last seconds-left value broadcast, kept so the event fires only when the value changes.
		/// </summary>
		public int coolreadyTimeLeft;

		public virtual void Init(ExternalCharacter ch)
		{
			owner = ch;
		}

		//执行等待指令消息
		public virtual void ExecuteLocal()
		{
		}

		//执行收到指令消息
		public virtual void Execute()
		{
		}

		/// <summary>
		/// Update the specified time.
		/// 每帧更新时间，更新技能冷却只是为了通知玩家看技能是否可以使用了
		/// </summary>
		/// <param name="time">Time.</param>
		public virtual void Update(long time)
		{
			if (!skillIsReady && time - lastexeTime >= coolTime)
			{
				skillIsReady = true;
				// This ready broadcast of 0 is sent for any owner, not only the local player.
				Messenger.Broadcast<int>("EVENT_SKILL_COOLLEFT", 0);
			}

			//只有自己的，用于更新技能UI显示
			if (owner.roleId == Main.MyUserId && !skillIsReady)
			{
				// Rounds the remaining time up to whole seconds, capped at the full cooldown.
				// Example: coolTime 5000 and 1200 elapsed gives 3800/1000+1 = 4; with 0 elapsed, 6
				// is clamped to 5.
				int lefts = (int)((coolTime - time + lastexeTime)/ 1000) + 1;
				if ((lefts * 1000) > coolTime) {
					lefts = (int)(coolTime/1000);
				}
				if (lefts!=coolreadyTimeLeft)
				{
					coolreadyTimeLeft = lefts;
					Messenger.Broadcast<int>("EVENT_SKILL_COOLLEFT",coolreadyTimeLeft);
				}
			}
		}
	}

	/// <summary>
	/// 加速技能
	/// </summary>
	public class SkillQuicken:Skill
	{
		public float m_quickenTime;
		public float m_SpeedAddRatio;
		public float m_CameraScaleRatio;

		public override void Init(ExternalCharacter ch)
		{
			base.Init(ch);
			Config.SkillInfo skillinfo = Config.SkillInfo.GetItem (1);
			skillid = skillinfo.id;
			coolTime = skillinfo.cooltime;
			lastexeTime= 0;
			// detailinfo is a JSON object, and each value is read through its string form.
			JsonData data = JsonMapper.ToObject(skillinfo.detailinfo);
			m_quickenTime = float.Parse (data ["quickenTime"].ToString());
			m_SpeedAddRatio = float.Parse (data["speedaddRatio"].ToString());
			m_CameraScaleRatio = float.Parse (data ["cameraScale"].ToString());
		}

		public override void ExecuteLocal()
		{
			base.ExecuteLocal();
		}

		public override void Execute()
		{
			base.Execute();

			if (!skillIsReady)
			{
				return;
			}

			//加速技能
			lastexeTime= GameBattle.now;
			skillIsReady = false;
			owner.m_isSpeedUp = true;
			// Multiplies the speed ratio; Update divides by the same factor when the boost ends.
			owner.speedRatio *= m_SpeedAddRatio;

			if (owner.roleId == Main.MyUserId)
			{
				//加速技能触发的时候屏幕拉远一点
				ExternalCharacter.camerafollow.SacleCameraArea((1+0.02f*owner.XpLevel) * m_CameraScaleRatio);
			}
		}
		
		//玩家调用消息之后，更加技能cd时间，在规定时间清除调用
		public override void Update(long time)
		{
			base.Update(time);
			//加速技能处理
			if (time - lastexeTime >= m_quickenTime && owner.m_isSpeedUp)
			{
				owner.m_isSpeedUp = false;
				owner.speedRatio /= m_SpeedAddRatio;
				if (owner.roleId == Main.MyUserId)
				{
					//重置为正常比例
					ExternalCharacter.camerafollow.SacleCameraArea(1+0.02f*owner.XpLevel);
				}
			}
		}	
	}

	/// <summary>
	/// 固化技能
	/// </summary>
	public class SkillSolidify:Skill
	{
		public override void Init(ExternalCharacter ch)
		{
			base.Init(ch);
			Config.SkillInfo skillinfo=Config.SkillInfo.GetItem(3);
			skillid=skillinfo.id;
			coolTime=skillinfo.cooltime;
			lastexeTime=0;
		}
		
		public override void ExecuteLocal()
		{
			base.ExecuteLocal();
		}

		//固化技能
		//CustomRoutes自定义路径，会把自定义路线圈出来的所有方块进行固化。
		//如果触发的固化技能时，正在自定义的过程中，会在触发时刻的位置，自动闭环自定义路线，然后进行固化。
		public override void Execute()
		{
			base.Execute();

			if (!skillIsReady)
			{
				return;
			}

			float completeRatio;
			//固化的方块列表
			List<BattleCube> list = new List<BattleCube>();

			// Collects every cube from all seizing routes, skipping routes that have no cube list.
			for (int i=0; i < owner.ch.m_SeizingRoute.Count; i++)
			{
				if(owner.ch.m_SeizingRoute[i].seizingCubes != null)
				{
					for (int j=0; j<owner.ch.m_SeizingRoute[i].seizingCubes.Count;j++)
					{
						list.Add(owner.ch.m_SeizingRoute[i].seizingCubes[j]);
					}
				}
			}

			//为了分数中的方块百分比，固化前先算出这些方块的高度
			BattleCube.HeightType height = CubesManager.GetRectCubesHeight(list, out completeRatio);
			completeRatio *= owner.ScoreRatio; 

			for (int i=0; i<list.Count;i++)
			{
				list[i].SeizingCube(owner.ch, height, BattleCube.CubeState.Cube_Seized, completeRatio);
			}

			CubesManager.Instance().CombineShadow();
			// Clearing the routes afterwards keeps the same cubes from being solidified again.
			owner.ch.m_SeizingRoute.Clear();

			lastexeTime = GameBattle.now;
			skillIsReady = false;
		}
		
		//玩家调用消息之后，更加技能cd时间，在规定时间清除调用
		public override void Update(long time)
		{
			base.Update(time);
		}
	}

	/// <summary>
	/// 长途奔袭技能
	/// </summary>
	public class SkillSprint:Skill
	{
		public int m_sprintDistance;
		public Vector3Int[] SprintDistance = {
			new Vector3Int(0, 0, 100),		//向上移动
			new Vector3Int(100, 0, 0),		//向右移动
			new Vector3Int(0, 0, -100),		//向下移动
            new Vector3Int(-100, 0, 0)		//向左移动
		};

		public override void Init(ExternalCharacter ch)
		{
			base.Init(ch);
			Config.SkillInfo skillinfo=Config.SkillInfo.GetItem(2);
			skillid=skillinfo.id;
			coolTime=skillinfo.cooltime;
			lastexeTime=0;

			JsonData data=JsonMapper.ToObject(skillinfo.detailinfo);
			// The cast requires movedistance to be stored as an integer in the JSON.
			m_sprintDistance = (int )data ["movedistance"];
		}

		public override void ExecuteLocal()
		{
			base.ExecuteLocal();
		}

		//长途奔袭
		public override void Execute()
		{
			base.Execute();
			if (!skillIsReady)
			{
				return;
			}
			// Indexed by the current turn direction; each entry is one 100-unit cell. Example: a
			// distance of 3 with direction 1 adds (300, 0, 0).
			owner.ch.pos = owner.ch.pos + SprintDistance[(int)owner.ch.turnDir] * m_sprintDistance;
			owner.ch.turnPos = owner.ch.pos;
			owner.ch.turnTime = GameBattle.now;

			// Copies the new real state into the local prediction, so the two do not drift apart
			// after the jump.
			owner.turnTimeLocal = owner.ch.turnTime;
			owner.turnPosLocal = owner.ch.turnPos;
			owner.posLocal = owner.ch.pos;

			lastexeTime = GameBattle.now;
			skillIsReady = false;
		}
		
		//玩家调用消息之后，更加技能cd时间，在规定时间清除调用
		public override void Update(long time)
		{
			base.Update(time);
		}
	}
}
