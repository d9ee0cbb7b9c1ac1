/*
 * Handles link clicks in a text component whose href names hold a four-letter action code followed
 * by a numeric user id. A search code opens a popup for that user. An add-friend code shows a tip
 * for an existing friend, asks to drop a blacklisted user first, or otherwise sends a friend
 * request.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyTextLink : MonoBehaviour {
    public LinkImageText textPic;

	// Use this for initialization
	void Awake () {
        textPic = gameObject.GetComponent<LinkImageText>();
	}

    private void OnEnable()
    {
        textPic.onHrefClick.AddListener(OnHrefClick);
    }
    private void OnDisable()
    {
        textPic.onHrefClick.RemoveListener(OnHrefClick);
    }

    private void OnHrefClick(string hrefName)
    {
        try
        {
			// For example "addf123" gives the code "addf" and user id 123; any other code does
			// nothing.
			string opttype = hrefName.Substring(0, 4);
			long roleid = long.Parse(hrefName.Substring(4));
			switch (opttype) {
			case "seac":
				WindowManager.CreateWindow("ui", "popwindow", typeof(WinPop), null,WindowManager.WindowLayer.NormalUI,(obj)=>{
					WinPop win = obj as WinPop;
					win.roleid = roleid;
				});
				break;
			case "addf":
				
                if (Model.User.Current.CurrentRole.friends.ContainsKey(roleid))
                {
                    WindowManager.ShowTip("提示", "对方已经是你的好友了", 3.0f);
                }
                else
                {
                    if (Model.User.Current.CurrentRole.isinblacklist(roleid))
                    {
                        MessageBox msgBox = MessageBox.ShowMessageBox("提示", "该玩家在你的黑名单中，是否移除后重新添加", MessageBox.ButtonType.MB_OKCANCEL, false);
                        msgBox.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
                        {
                            OnClickRemoveBL(roleid);
                        });
                    }
                    else
                    {
                        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_ADDFRIEND_REQUEST, new PBMessage.PB_Friend_Request { roleid = roleid }));
                    }
                }
				break;
			}
		}
		catch {
            Model.User.Current.CurrentRole.chatmsg.ClearMessage(0);
		}
    }

    private void OnClickRemoveBL(long roleid)
    {
        // The local blacklist entry is removed before the friend request is sent.
        foreach (PBMessage.PB_OtherPlayerInfo item in Model.User.Current.CurrentRole.blacklist)
        {
            if (item.userid == roleid)
            {
                Model.User.Current.CurrentRole.blacklist.Remove(item);
                break;
            }
        }

        Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_ADDFRIEND_REQUEST, new PBMessage.PB_Friend_Request { roleid = roleid }));

    }

}
