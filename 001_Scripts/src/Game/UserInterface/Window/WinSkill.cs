/*
 * Picks a skill. Start registers a response handler on the shared game client, loads the skill
 * config if it is empty, then clones one row per configured skill and marks the current one.
 * Clicking a row sends a save request with that skill id. The window closes on success and shows
 * the error code as a tip otherwise.
 */
using System.Collections;
using Net;
using PBMessage;
using UnityEngine;
using UnityEngine.UI;

// 技能选择: 选中的技能保存到服务器 (20126), 队伍里的人会收到 20128
public class WinSkill : Window
{
    IEnumerator Start()
    {
        // Assigning by key replaces any handler already set for this response id.
        Main.gameClient.Handlers[PBMessageID.MSG_SAVESKILLSETTING_RESPONSE] = OnSaveResponse;
        transform.Find("bg/close").GetComponent<Button>().onClick.AddListener(() => { Destroy(gameObject); });
        // Waits for the config to load before building rows, since the loop reads SkillInfos.
        if (Config.SkillInfo.SkillInfos.Count == 0)
            yield return StartCoroutine(Config.SkillInfo.InitConfigs());

        Transform temp = transform.Find("bg/list/temp");
        temp.gameObject.SetActive(false);
        long chosen = Model.User.Current.CurrentRole.baseinfo.skillid;
        if (chosen == 0)
            chosen = 1; // 同 WinTeam: 0 即技能1
        foreach (Config.SkillInfo info in Config.SkillInfo.SkillInfos.Values)
        {
            // Copied to a local so each row's click lambda captures its own skill id.
            int id = info.id;
            Transform item = Clone(temp, false);
            item.name = "skill" + id;
            item.Find("choose").gameObject.SetActive(id == chosen);
            ChangeSprite("battleui", "icon_skill" + id, item.Find("icon").GetComponent<Image>());
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                Main.gameClient.SendPacket(NetPacket.NewPBPacket(PBMessageID.MSG_SAVESKILLSETTING_REQUEST, new PB_Request { userdata = id }));
            });
        }
    }

    void OnSaveResponse(NetPacket pkt)
    {
        if (pkt.errcode != 0)
        {
            WindowManager.ShowTip((int)pkt.errcode, 3f);
            return;
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Without this, a later save response would call into a destroyed window.
        Main.gameClient.Handlers.Remove(PBMessageID.MSG_SAVESKILLSETTING_RESPONSE);
    }
}
