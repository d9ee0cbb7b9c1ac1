/*
 * Carries another player's profile as plain fields plus protobuf battle info and guard lists, with
 * no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using PBMessage;

namespace Model
{
	public class FriendInfo
	{
		public long roleid;
		public string rolename;
		public int lv;
		public int lvhistory;
		public long head_icon;
		public long praise;
		public long skin;
		public long goldlimit;
		public long glamour;
		public long guardvalue;
		public PB_BattleInfo battleInfo;
		public List<PB_Guard> guardlist;
		public List<PB_GuardRecord> recordlist;
	}
}
