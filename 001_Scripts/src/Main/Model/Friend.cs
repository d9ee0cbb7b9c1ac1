/*
 * Holds one contact's state for the chat list. MessageList creates these for unknown senders and,
 * on each incoming message, raises newmessage and updates lasttime.
 */
using System;
using UnityEngine;

namespace Model
{
	public class Friend
	{
		public long roleid;
		public string rolename;
		public int level;
		public long head_icon;
		public int intimacy;
		public long state;
		public DateTime lasttime;
		public string remark = "暂无备注";
		public string relation = "路人";
		public int onTop;
		public int noDisturbing;
		public Transform tran;
		public int newmessage;
	}
}
