/*
 * Builds a list of the current role's blacklisted players by cloning a hidden row template once
 * per entry, and maps each user id to its row. A row's remove button sends a delete request. When
 * the server answers with no error, the entry leaves the role's blacklist, its row is destroyed,
 * and the empty-state panel shows if nothing remains. The response handler lives from Start to
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WinBlackList : MonoBehaviour {
	/// <summary>
	/// Rows keyed by user id; filled in Start and read when the server confirms a removal, so the
	/// right clone is destroyed.
	/// </summary>
	Dictionary<long,GameObject> roleToTrans = new Dictionary<long, GameObject>();
    void Start()
    {
        transform.Find("close").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClickClose);

		GameObject temp = transform.Find("list_mask/list/temp").gameObject;


		if (Model.User.Current.CurrentRole.blacklist.Count == 0)
		{
			transform.Find("list_mask").gameObject.SetActive(false);
			transform.Find("not_have").gameObject.SetActive(true);
		}
		else
		{
			transform.Find("list_mask").gameObject.SetActive(true);
			transform.Find("not_have").gameObject.SetActive(false);

			foreach (PBMessage.PB_OtherPlayerInfo item in Model.User.Current.CurrentRole.blacklist)
			{
				GameObject trans = GameObject.Instantiate(temp);
				trans.transform.Find("name").GetComponent<Text>().text = item.name;
				// The icon id is reduced modulo 14000000 and shifted down by one to index the head
				// icon list.
				trans.transform.Find("head_bg/head").GetComponent<Image>().sprite = Model.IconList.iconhead[item.useicon % 14000000 - 1];
				trans.transform.Find("contact_grade/grade_icon").GetComponent<Image>().sprite = Model.IconList.iconsmall[Config.PlayerLevel.GetItem(item.lv).rank - 1];
				trans.transform.Find("contact_grade/grade_tag").GetComponent<Text>().text = Config.PlayerLevel.GetItem(item.lv).describe;
				trans.transform.Find("contact_grade/grade_stars/grade_star").gameObject.SetActive(true);
				trans.transform.Find("contact_grade/grade_stars/Text").gameObject.SetActive(true);
				trans.transform.Find("contact_grade/grade_stars/Text").GetComponent<Text>().text = "×" + Config.PlayerLevel.GetItem(item.lv).star;
				// Passing false keeps the template's local layout for the clone under the list
				// container.
				trans.transform.SetParent(temp.transform.parent, false);
				trans.SetActive(true);

				roleToTrans.Add(item.userid,trans);


				// The lambda captures this iteration's item, so each button sends its own user id.
				trans.transform.Find("remove").GetComponent<Button>().onClick.AddListener(() =>
				{
					OnClickRemove(item.userid);
				});
			}
		}

		Main.gameClient.Handlers.Add(PBMessage.PBMessageID.MSG_DELBLACKLIST_RESPONSE, OnRemoveSucess);
    }


	private void OnDestroy()
	{
		Main.gameClient.Handlers.Remove(PBMessage.PBMessageID.MSG_DELBLACKLIST_RESPONSE);
	}


	private void OnClickClose()
    {
        GameObject.Destroy(this.gameObject);
    }


	private void OnClickRemove(long roleid)
	{
		Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_DELBLACKLIST_REQUEST, new PBMessage.PB_Friend_Request { roleid = roleid }));

	}

	private void OnRemoveSucess(Net.NetPacket pkt)
	{
		if (pkt.errcode == 0)
		{
			// The removed id is read from the server's answer in userdata, which is what locates
			// the entry and row.
			long roleid = pkt.DecodePB<PBMessage.PB_Response>().userdata;
			foreach (PBMessage.PB_OtherPlayerInfo item in Model.User.Current.CurrentRole.blacklist)
			{
				if (item.userid == roleid)
				{
					// Breaking right after Remove stops the foreach from going on over a changed
					// list.
					Model.User.Current.CurrentRole.blacklist.Remove(item);
					break;
				}
			}

			GameObject.Destroy(roleToTrans[roleid]);
			roleToTrans.Remove(roleid);


			if (Model.User.Current.CurrentRole.blacklist.Count == 0)
			{
				transform.Find("list_mask").gameObject.SetActive(false);
				transform.Find("not_have").gameObject.SetActive(true);
			}
		}
	}

}
