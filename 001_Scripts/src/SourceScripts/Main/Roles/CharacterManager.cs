/*
 * Lazily created singleton that holds the battle's characters and answers lookups by id and group.
 * It also builds role info locally for battles without server data: solo mode against computer
 * opponents and the tutorial. CreateCharacter reuses a character that already has the same user id
 * and refreshes its data instead of making a second one. Local role info comes from NewRoleInfo,
 * which fills defaults and replaces unknown skins.
 */
using System.Collections.Generic;
using PBMessage;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// 本局战斗的所有角色
    /// </summary>
    public class CharacterManager
    {
        /// <summary>
        /// Public, so code can replace or clear the instance directly; singleton() recreates it
        /// when it is null.
        /// </summary>
        public static CharacterManager p_Singleton;

        public static CharacterManager singleton()
        {
            if (p_Singleton == null)
            {
                p_Singleton = new CharacterManager();
            }
            return p_Singleton;
        }

        //单人狂点的电脑对手数量
        const int LocalRobotCount = 7;
        //电脑对手的id从这里开始
        const long LocalRobotId = 1000;
        //可用的角色模型(ridecharacter中已载入)和头像
        static readonly long[] LocalSkins = { 13000003, 13000004, 13000005, 13000007, 13000009, 13000010, 13000014 };
        static readonly long[] LocalIcons = { 14000001, 14000002, 14000003, 14000004, 14000005, 14000006, 14000007 };

        public ExternalCharacter myRole;
        public List<ExternalCharacter> ExCharacters = new List<ExternalCharacter>();

        /// <summary>
        /// Linear search that returns the first match and skips null entries; null if none matches.
        /// </summary>
        public ExternalCharacter GetCharacterByID(long roleid)
        {
            for (int i = 0; i < ExCharacters.Count; i++)
            {
                if (ExCharacters[i] != null && ExCharacters[i].roleId == roleid)
                {
                    return ExCharacters[i];
                }
            }
            return null;
        }

        //同组的所有玩家
        public List<ExternalCharacter> GetGroupPlayers(long groupid)
        {
            List<ExternalCharacter> list = new List<ExternalCharacter>();
            for (int i = 0; i < ExCharacters.Count; i++)
            {
                if (ExCharacters[i].groupid == groupid)
                {
                    list.Add(ExCharacters[i]);
                }
            }
            return list;
        }

        //同组的玩家数量(包括刚加入的玩家)
        public int GetGroupPlayerCount(long groupid)
        {
            int count = 0;
            for (int i = 0; i < ExCharacters.Count; i++)
            {
                if (ExCharacters[i].groupid == groupid)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// False when either character is unknown.
        /// </summary>
        public bool IsInSameGroup(long roleid, ExternalCharacter other)
        {
            ExternalCharacter ch = GetCharacterByID(roleid);
            if (ch == null || other == null)
            {
                return false;
            }
            return ch.groupid == other.groupid;
        }

        //还没有被淘汰的队伍数量
        public int GetReliveGroupInBattle()
        {
            // Counts distinct group ids among characters not kicked out. Example: A in group 1, B
            // in group 1 kicked and C in group 2 kicked gives 1.
            List<long> groups = new List<long>();
            for (int i = 0; i < ExCharacters.Count; i++)
            {
                ExternalCharacter ch = ExCharacters[i];
                if (!ch.KickOutInGroupBattle && !groups.Contains(ch.groupid))
                {
                    groups.Add(ch.groupid);
                }
            }
            return groups.Count;
        }

        public ExternalCharacter CreateCharacter(PB_RoleFightInfo_2 roleinfo)
        {
            // A match by userid means the character already exists, as after reconnecting.
            ExternalCharacter ex = GetCharacterByID(roleinfo.userid);
            if (ex != null)
            {
                //断线重连时用服务器的数据刷新
                ex.initData(roleinfo);
                return ex;
            }
            return ExternalCharacter.createCharater(roleinfo);
        }

        //单人狂点: 自己和电脑对手, 电脑由CharacterAI控制
        public void CreateLocalPlayers()
        {
            // Seeded from the tick count, so each solo match plays out differently.
            BattleRandom.InitRandom(System.Environment.TickCount);

            Model.RoleBaseInfo baseinfo = Model.User.Current.CurrentRole.baseinfo;
            PB_RoleFightInfo_2 my = NewRoleInfo(Main.MyUserId, baseinfo.name, baseinfo.useskin, baseinfo.useicon, BattleCube.ColorType.Color1, Vector3Int.zero);
            // Set after NewRoleInfo because it always fills lv with 1.
            my.lv = baseinfo.lv;
            CreateCharacter(my);

            // Robot ids count up from 1000 and skip the player's id. Example: if MyUserId is 1003,
            // robots get 1000 to 1002 and 1004 to 1007.
            long id = LocalRobotId;
            for (int i = 0; i < LocalRobotCount; i++)
            {
                if (id == Main.MyUserId)
                {
                    id++;
                }
                // Seven robots and seven skins and icons give each robot a different one. Robot i
                // gets color value Color2 + i, so the robots take seven consecutive values
                // starting at Color2.
                PB_RoleFightInfo_2 robot = NewRoleInfo(id, string.Format("电脑{0}", i + 1), LocalSkins[i % LocalSkins.Length], LocalIcons[i % LocalIcons.Length],
                    (BattleCube.ColorType)((int)BattleCube.ColorType.Color2 + i), Vector3Int.zero);
                robot.isrobot = true;
                CreateCharacter(robot);
                id++;
            }
        }

        //新手引导: 自己, 等引导点击方向后才移动
        public void CreateGuildOwner()
        {
            Model.RoleBaseInfo baseinfo = Model.User.Current.CurrentRole.baseinfo;
            PB_RoleFightInfo_2 my = NewRoleInfo(Main.MyUserId, baseinfo.name, baseinfo.useskin, baseinfo.useicon, BattleCube.ColorType.Color1, WinGameGuide.MyCharacterPos);
            my.lv = baseinfo.lv;
            // STAND replaces NewRoleInfo's IDLE default.
            my.state = (int)Character.CharacterState.STAND;
            ExternalCharacter ex = CreateCharacter(my);

            //引导的领地从出生点向右延伸到第14步回领地的位置(63,20), 第19步向右走出领地
            Vector3Int start = ex.ch.chesspos;
            CubesManager.Instance().SeizeStartCubes(ex.ch, start.x - 2, start.z - 2, 65, start.z + 2);
        }

        //新手引导: 敌人, 由引导发指令移动
        public void CreateGuildEnemy(Vector3Int pos, long userid, BattleCube.ColorType color)
        {
            // Skin and icon are chosen by userid modulo 7. Example: userid 10 gives index 3, skin
            // 13000007 and icon 14000004.
            int index = (int)(userid % LocalSkins.Length);
            PB_RoleFightInfo_2 enemy = NewRoleInfo(userid, "敌人", LocalSkins[index], LocalIcons[index], color, pos);
            CreateCharacter(enemy);
        }

        //本地创建的角色数据, pos为0时由CubesManager选出生点
        PB_RoleFightInfo_2 NewRoleInfo(long userid, string name, long useskin, long useicon, BattleCube.ColorType color, Vector3Int pos)
        {
            // A skin with no RoleItem entry falls back to the first local skin; the icon is not
            // checked.
            if (Config.RoleItem.GetItem((int)useskin) == null)
            {
                useskin = LocalSkins[0];
            }
            PB_RoleFightInfo_2 info = new PB_RoleFightInfo_2();
            info.userid = userid;
            info.name = name;
            info.lv = 1;
            info.useskin = useskin;
            info.useicon = useicon;
            info.pos = new PB_IntVector3() { x = pos.x, y = pos.y, z = pos.z };
            info.color = (int)color;
            // Defaults for every local role: not moving, facing down, idle, with callers
            // overriding the state where needed.
            info.speed = 0;
            info.direct = (int)Character.Direction.Down;
            info.state = (int)Character.CharacterState.IDLE;
            return info;
        }
    }
}
