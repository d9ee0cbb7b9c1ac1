/*
 * Holds one friend entry, with its fields copied from a PB_FriendInfo message, plus the UI
 * transform that displays it. formPB overwrites every field on each call, so the same object can
 * be refilled from a newer message.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendInfo{
	public long userid;
    public string name;
    public long lv;
    public long useicon;
    public string remark;
    public long relation;
    public long state;
    public long lasttime;
	public Transform tran;
	
	private Dictionary<string,Sprite> SkillImage = new Dictionary<string, Sprite>();
	public FriendInfo() {
	}

    public void formPB(PBMessage.PB_FriendInfo friendInfo, Transform itemtran)
    {
	    userid = friendInfo.userid;
        name = friendInfo.name;
        lv = friendInfo.lv;
        useicon = friendInfo.useicon;
        remark = friendInfo.remark;
        relation = friendInfo.relation;
        state = friendInfo.state;
        lasttime = friendInfo.lasttime;
		tran = itemtran;
    }
}
