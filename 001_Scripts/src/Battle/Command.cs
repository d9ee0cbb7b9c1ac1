/*
 * Defines the battle commands that move between the network, the local player and the simulation.
 * Each subclass sets its CommandType, converts to and from its protobuf message, and implements
 * Execute for the frame it is applied in. The owner is looked up by ownerId when needed.
 * CommandRhythm also has ExecuteLocal, which predicts the local player's movement at once. Its
 * Execute later applies the authoritative result and, when the command's frame differs from the
 * current one, first reconciles the character's real route with the predicted one.
 */
using UnityEngine;
using PBMessage;
using JALVAVEL;
using Logger = JALVAVEL.Logger;

namespace Battle
{
	/// <summary>
	/// 战斗指令基类
	/// </summary>
	public class Command
	{
		public enum CommandType
		{
			None = 0,
			Rhythm = 1,
			Relive = 2,
			Skill = 3
		}

		public CommandType type;
		public long timestamp;
		private ExternalCharacter owner_;
		public long ownerId;

		/// <summary>
		/// Returns the cached owner if one is set, null when no battle instance exists, and
		/// otherwise looks the character up by ownerId on each access.
		/// </summary>
		public ExternalCharacter owner
		{
			get
			{
				if (owner_ != null)
				{
					return owner_;
				}
				if (GameBattle.Instance == null)
				{
					return null;
				}
				return CharacterManager.singleton().GetCharacterByID(ownerId);
			}
		}

		public virtual void Execute()
		{
		}
	}

	/// <summary>
	/// 复活指令
	/// </summary>
	public class CommandRelive : Command
	{
		public Vector3Int pos;

		public CommandRelive(long id)
		{
			ownerId = id;
			type = CommandType.Relive;
		}

		/// <summary>
		/// Returns null and logs when the character is unknown. The message carries only the id, so
		/// pos keeps its default value.
		/// </summary>
		public static CommandRelive FromPB(PB_Command pbmsg)
		{
			PB_Command_Relive msg = pbmsg.command_Relive;
			ExternalCharacter character = CharacterManager.singleton().GetCharacterByID(msg.id);
			if (character == null)
			{
				Logger.LogErrorFormat("CommandRhythm no user id:{0}", msg.id);
				return null;
			}
			return new CommandRelive(msg.id);
		}

		public static CommandRelive FromValue(Vector3Int relivaPos, Character ch)
		{
			return new CommandRelive(ch.roleId) { pos = relivaPos };
		}

		public PB_Command_Relive ToPB()
		{
			return new PB_Command_Relive() { id = ownerId };
		}

		public override void Execute()
		{
			base.Execute();
			if (owner == null)
			{
				Logger.LogError("CommandRelive user is null" + ownerId);
			}
			// Reliving applies only to a dead owner; commands for living or missing owners are
			// ignored.
			if (owner == null || owner.curState != Character.CharacterState.DEAD)
			{
				return;
			}
			owner.Relive(pos);
		}
	}

	/// <summary>
	/// 节拍指令
	/// </summary>
	public class CommandRhythm : Command
	{
		public static bool UseLocal = true;
		//正常速度，失误速度
		public static int[] levelSpeed = { 1100, 600 };

		public long stepCount;
		public MusicStepManager.ClickLevelType level;
		public bool CreatClickCube;
		public long comframe;
		public Vector3Int rolePos;
		public Character.Direction dir = Character.Direction.NULL;

		public CommandRhythm(long id)
		{
			ownerId = id;
			type = CommandType.Rhythm;
		}

		public static CommandRhythm FromPB(PB_Command pbmsg)
		{
			PB_Command_Rhythm msg = pbmsg.command_Rhythm;
			// Commands built from a message always create a click cube, since ToPB does not carry
			// that flag.
			return new CommandRhythm(msg.id) {
				ownerId = msg.id,
				stepCount = msg.stepCount,
				level = (MusicStepManager.ClickLevelType)msg.level,
				dir = (Character.Direction)msg.dir,
				comframe = msg.frame,
				CreatClickCube = true,
				rolePos = Tools.PBVector3IntToVector3Int(msg.position)
			};
		}

		public PB_Command_Rhythm ToPB()
		{
			return new PB_Command_Rhythm() {
				id = ownerId,
				stepCount = stepCount,
				level = (int)level,
				dir = (int)dir,
				frame = comframe,
				position = Tools.Vector3IntToPB(rolePos)
			};
		}

		//本地先行表现，只处理自己的角色
		public void ExecuteLocal()
		{
			if (!UseLocal)
			{
				return;
			}
			// Prediction runs only for the local user's own role, while the game is running and an
			// animator exists.
			if (owner == null || !owner.animator || ownerId != Main.MyUserId || !GameBattle.Instance.isGaming)
			{
				return;
			}

			int speed = levelSpeed[0];
			if (level == MusicStepManager.ClickLevelType.Click_Misstep)
			{
				speed = levelSpeed[1];
			}

			// Applies nothing unless the speed changes or a direction is given.
			if (owner.speedLocal != speed || dir != Character.Direction.NULL)
			{
				owner.posLocal = rolePos;
				owner.turnPosLocal = owner.posLocal;
				// Frames convert to time at 50 per frame, the same rate Execute uses for turnTime;
				// for example, frame 20 gives 1000.
				owner.turnTimeLocal = comframe * 50;
				owner.speedLocal = speed;
				owner.frameLocal = comframe;
				if (dir != Character.Direction.NULL && owner.turnDirLocal != dir)
				{
					owner.turnDirLocal = dir;
					// The turn point is snapped to the grid cell; positions use 100 units per
					// cell.
					owner.turnPosLocal = owner.chessPosLocal * 100;
					if (owner.myTran)
					{
						owner.myTran.localPosition = owner.chessPosLocal;
						owner.myTran.localEulerAngles = new Vector3(0, (int)dir * 90, 0);
					}
				}
			}
		}

		public override void Execute()
		{
			base.Execute();
			if (owner == null)
			{
				Logger.LogError("CommandRhythm user is null" + ownerId);
				return;
			}

			//指令不在当前帧，需要把角色的实际路线恢复到指令位置
			if (UseLocal && comframe != GameBattle.currentFrame)
			{
				// For a role flagged this way, the local prediction is thrown away and the command
				// is treated as issued now.
				if (GameBattle.Instance.IsRoleNotRecoverRoute(ownerId, comframe))
				{
					owner.RecoverLocalToActual();
					comframe = GameBattle.currentFrame;
				}
				else
				{
					Vector3Int oldPos = new Vector3Int(owner.ch.pos.x, owner.ch.pos.y, owner.ch.pos.z);
					Vector3Int oldChessPos = new Vector3Int(owner.ch.chesspos.x, owner.ch.chesspos.y, owner.ch.chesspos.z);
					owner.ch.pos = rolePos;
					// This comparison relies on chesspos following the pos set just above. If the
					// cell changed, the route cubes between the old and new cells must be
					// recovered.
					if (oldChessPos != owner.ch.chesspos)
					{
						BattleCube lastCube = CubesManager.Instance().GetCube(owner.ch.chesspos.x, owner.ch.chesspos.z);
						bool recovered = CubesManager.Instance().RecoverPlayerRoute(owner.ch, owner.ch.chesspos, oldChessPos);
						if (recovered)
						{
							owner.ch.lastRunCube = lastCube;
						}
						else
						{
							// When recovery fails, the old position is restored, the prediction is
							// reset, and the frame is recorded for this role.
							owner.ch.pos = oldPos;
							owner.RecoverLocalToActual();
							comframe = GameBattle.currentFrame;
							GameBattle.Instance.ResetRoleNotRecoverRouteFrame(owner.roleId, comframe);
						}
					}
				}
			}

			if (owner.curState == Character.CharacterState.IDLE)
			{
				owner.curState = Character.CharacterState.RUN;
				if (owner.animator && owner.animator.gameObject.activeSelf)
				{
					owner.animator.SetBool("running", true);
				}
			}

			BattleCube.HeightType height;
			int speed = levelSpeed[0];
			// Same height mapping as MusicStepManager.GetLevelHeight; a misstep also drops the
			// speed to levelSpeed[1].
			switch (level)
			{
			case MusicStepManager.ClickLevelType.Click_Perfect:
				height = BattleCube.HeightType.Height4;
				break;
			case MusicStepManager.ClickLevelType.Click_Excellent:
				height = BattleCube.HeightType.Height3;
				break;
			case MusicStepManager.ClickLevelType.Click_Common:
				height = BattleCube.HeightType.Height2;
				break;
			default:
				height = BattleCube.HeightType.Height0;
				speed = levelSpeed[1];
				break;
			}

			// A graded hit raises the combo only when it creates a cube; a misstep always resets
			// it to 0.
			if (level != MusicStepManager.ClickLevelType.Click_Misstep)
			{
				if (CreatClickCube)
				{
					owner.UpdateCombo(owner.clickcomb + 1, level);
				}
			}
			else
			{
				owner.UpdateCombo(0, level);
			}

			if (CreatClickCube)
			{
				owner.ch.AddCharacterClickHeight(height);
			}

			if (owner.Speed != speed || dir != Character.Direction.NULL)
			{
				owner.Speed = speed;
				owner.ch.turnPos = owner.ch.pos;
				owner.ch.turnTime = 50 * comframe;
				if (dir != Character.Direction.NULL && owner.ch.turnDir != dir)
				{
					owner.ch.turnDir = dir;
					owner.ch.turnPos = owner.ch.chesspos * 100;
					if (owner.myTran)
					{
						owner.myTran.localEulerAngles = new Vector3(0, (int)dir * 90, 0);
					}
				}
				// When the authoritative command reaches or passes the predicted frame, the local
				// prediction is replaced by the real state.
				if (comframe >= owner.frameLocal)
				{
					owner.RecoverLocalToActual();
				}
			}

			if (UseLocal && comframe != GameBattle.currentFrame)
			{
				// A command applied late also advances its owner by one frame here.
				owner.StepOneFrame();
			}
		}
	}

	/// <summary>
	/// 技能指令
	/// </summary>
	public class CommandSkill : Command
	{
		public long skill;

		public CommandSkill(long id)
		{
			ownerId = id;
			type = CommandType.Skill;
		}

		public static CommandSkill FromPB(PB_Command pbmsg)
		{
			PB_Command_Skill msg = pbmsg.command_Skill;
			return new CommandSkill(msg.id) { ownerId = msg.id, skill = msg.skillid };
		}

		public PB_Command_Skill ToPB()
		{
			return new PB_Command_Skill() { id = ownerId, skillid = skill };
		}

		public void ExecuteLocal()
		{
		}

		public override void Execute()
		{
			base.Execute();
			// Broadcasts the role id before the skill runs, so listeners see it ahead of any
			// movement the skill causes.
			Messenger.Broadcast<long>("Battle_MainPlayer_NOTRECOVERROUTE", owner.roleId);
			owner.playerSkill.Execute();
		}
	}
}
