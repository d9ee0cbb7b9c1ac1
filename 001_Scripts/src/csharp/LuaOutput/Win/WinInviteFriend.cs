/*
 * Shows the pending team invites held by the shared invite listener, either as an expanded list of
 * rows with accept and decline buttons or as a collapsed badge with a count. Awake caches the UI
 * parts, takes the listener's list by reference and draws it expanded. Setting the listener's
 * refresh flag, as the header click and the decline button do, makes Update redraw once on the
 * next frame and clear the flag. The expanded view reuses existing rows by index and clones the
 * template only when there are more invites than rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinInviteFriend:Window
{
	/// <summary>
	/// True draws the expanded list, false the collapsed badge; flipped by the header button.
	/// </summary>
	public bool IsBreakOpen;
	/// <summary>
	/// Same list object as the listener's, so removals made here also change the listener's data.
	/// </summary>
	private List<Model.MatchTeamInvite> MatchTeamInviteList;
	private RectTransform rectlist0;
	private RectTransform rectlist1;
	private RectTransform rectlist1_list;
	private RectTransform rectlist2;
	private Transform inviteFriendInfoClone;
	private RectTransform invite_tran;
	private Text invite_tittle;
	private Text invite_num;
	private RectTransform invite_jiantou;
	private Transform invite_redpoint;
	private Text invite_Text;
	private Button invite_btn;
	public const string invitefriend="invitefriend";
	/// <summary>
	/// Set to the invite last accepted through OnClickInvite.
	/// </summary>
	public Model.MatchTeamInvite saveMatchTeamInvite;
	private void Awake()
	{
		this.rectlist0=this.transform.Find("bg/list_0").GetComponent<RectTransform>();
		this.rectlist1=this.transform.Find("bg/list_1").GetComponent<RectTransform>();
		this.rectlist1_list=this.transform.Find("bg/list_1/scroll/list").GetComponent<RectTransform>();
		this.rectlist2=this.transform.Find("bg/list_2").GetComponent<RectTransform>();
		this.inviteFriendInfoClone=this.transform.Find("bg/clone/temp");
		this.invite_tran=this.transform.Find("bg/clone/yaoqing").GetComponent<RectTransform>();
		this.invite_tittle=this.invite_tran.Find("tittle").GetComponent<Text>();
		this.invite_num=this.invite_tran.Find("bg/num").GetComponent<Text>();
		this.invite_jiantou=this.invite_tran.Find("bg/jiantou").GetComponent<RectTransform>();
		this.invite_redpoint=this.invite_tran.Find("bg/redpoint");
		this.invite_Text=this.invite_tran.Find("bg/Text").GetComponent<Text>();
		this.invite_btn=this.invite_tran.Find("bg").GetComponent<Button>();
		this.invite_btn.onClick.RemoveAllListeners();
		this.invite_btn.onClick.AddListener(
			() => 
			{
				this.OnClickOpenInvite();
			}
		);
		this.MatchTeamInviteList=Model.TeamFriendInviteListener.Instance.MatchTeamInviteList;
		this.IsBreakOpen=true;
		this.ShowInviteFriend();
	}
	public void OnClickOpenInvite()
	{
		// Only flips the mode and raises the refresh flag; Update does the redraw on the next
		// frame.
		this.IsBreakOpen=!this.IsBreakOpen;
		Model.TeamFriendInviteListener.Instance.IsRefreshInviteList=true;
	}
	private void OnDestroy()
	{
	}
	private void SetInviteTitleText(int count)
	{
		if(this.invite_tittle!=null)
		{
			this.invite_tittle.text=string.Format("收到{0}个组队邀请",count);
		}
	}
	private void Update()
	{
		if(Model.TeamFriendInviteListener.Instance.IsRefreshInviteList==true)
		{
			// Clearing the flag before redrawing gives one redraw per request, even when several
			// callers set it in the same frame.
			Model.TeamFriendInviteListener.Instance.IsRefreshInviteList=false;
			this.ShowInviteFriend();
		}
	}
	public void ShowInviteFriend()
	{
		RectTransform rectlist=null;
		int childCount=0;
		int def_i=0;
		int listCount=this.MatchTeamInviteList.Count;
		// With no invites left, the listener's close-and-clear call takes over and nothing is
		// drawn.
		if(listCount<=0)
		{
			Model.TeamFriendInviteListener.Instance.CloseAndClearInviteFriend();
			return;
		}
		if(this.IsBreakOpen==true)
		{
			// More than five invites use the scrolling list; its header sits in list_1 outside the
			// scroll content, so every content child is a row and def_i is 0.
			if(listCount>5)
			{
				this.rectlist0.gameObject.SetActive(false);
				this.rectlist1.gameObject.SetActive(true);
				this.rectlist2.gameObject.SetActive(false);
				this.invite_tran.parent=this.rectlist1;
				this.invite_tran.SetAsFirstSibling();
				this.invite_tran.anchoredPosition3D=new Vector3(215.0f,-35.0f,0.0f);
				rectlist=this.rectlist1_list;
				// Rows of the short list past its first child move into the scroll content so they
				// can be reused there.
				while(this.rectlist0.childCount>1)
				{
					Transform tran=this.rectlist0.GetChild(1);
					if(tran!=null)
					{
						tran.parent=rectlist;
					}
				}
				childCount=rectlist.childCount;
				def_i=0;
			}
			else
			{
				// Five or fewer use list_0, where the header is child 0 and rows start at index 1,
				// hence def_i 1 and one subtracted from the child count.
				this.rectlist0.gameObject.SetActive(true);
				this.rectlist1.gameObject.SetActive(false);
				this.rectlist2.gameObject.SetActive(false);
				this.invite_tran.parent=this.rectlist0;
				this.invite_tran.SetAsFirstSibling();
				rectlist=this.rectlist0;
				while(this.rectlist1_list.childCount>0)
				{
					Transform tran=this.rectlist1_list.GetChild(0);
					if(tran!=null)
					{
						tran.parent=rectlist;
					}
				}
				childCount=rectlist.childCount;
				childCount=childCount-1;
				def_i=1;
			}
			this.invite_tittle.gameObject.SetActive(true);
			this.invite_num.gameObject.SetActive(false);
			this.invite_jiantou.localEulerAngles=Vector3.zero;
			this.SetInviteTitleText(listCount);
			// Surplus rows are hidden and renamed. Example: header plus 5 rows and 3 invites gives
			// childCount 5 and def_i 1, so children 4 and 5 are hidden and the invites fill
			// children 1 to 3.
			if(childCount>listCount)
			{
				for(int i=listCount+def_i;i<childCount+def_i;i++)
				{
					Transform tran=rectlist.transform.GetChild(i);
					if(tran!=null)
					{
						tran.gameObject.SetActive(false);
						tran.name="temp";
					}
				}
			}
			int num=0;
			for(int i=0;i<listCount;++i)
			{
				Model.MatchTeamInvite data=this.MatchTeamInviteList[i];
				Transform temp=null;
				if(data!=null)
				{
					// num counts only non-null invites, so rows stay packed when null entries are
					// dropped.
					if(num<childCount)
					{
						temp=rectlist.transform.GetChild(num+def_i);
					}
					else
					{
						temp=this.Clone(this.inviteFriendInfoClone);
						temp.parent=rectlist;
					}
					temp.gameObject.SetActive(true);
					// The invite keeps a link to its row, and the row is named after the team id.
					data.tran=temp;
					temp.name=string.Empty+data.teamid;
					this.ShowInviteFriendInfo(temp,data);
					num++;
				}
				else
				{
					// Null entries are removed from the shared list; stepping i and listCount back
					// keeps the next entry from being skipped.
					this.MatchTeamInviteList.RemoveAt(i);
					--i;
					--listCount;
				}
			}
			if(this.invite_redpoint!=null)
			{
				this.invite_redpoint.gameObject.SetActive(false);
			}
		}
		else
		{
			// Collapsed mode shows only list_2 with the header, which carries the count, an arrow
			// turned 180 degrees and the red point.
			this.rectlist0.gameObject.SetActive(false);
			this.rectlist1.gameObject.SetActive(false);
			this.rectlist2.gameObject.SetActive(true);
			this.invite_tran.parent=this.rectlist2;
			this.invite_tran.anchoredPosition3D=new Vector3(-16.0f,-54.0f,0.0f);
			rectlist=this.rectlist2;
			this.invite_tittle.gameObject.SetActive(false);
			this.invite_num.gameObject.SetActive(true);
			this.invite_jiantou.localEulerAngles=new Vector3(0,180f,0);
			this.invite_num.text=string.Empty+this.MatchTeamInviteList.Count;
			if(this.invite_redpoint!=null)
			{
				this.invite_redpoint.gameObject.SetActive(true);
			}
		}
	}
	public void CloseAllInviteFriendInfo()
	{
		this.CloseAllInviteFriendInfo(this.rectlist0);
		this.CloseAllInviteFriendInfo(this.rectlist1_list);
		this.rectlist0.gameObject.SetActive(false);
		this.rectlist1.gameObject.SetActive(false);
		this.rectlist2.gameObject.SetActive(false);
	}
	/// <summary>
	/// Hides every child except one whose name matches the header, so the header stays visible.
	/// </summary>
	public void CloseAllInviteFriendInfo(RectTransform rectlist)
	{
		if(rectlist==null)
		{
			Debug.LogError("rectlist is null !");
			return;
		}
		for (int j=0;j<rectlist.childCount; ++j)
		{
			Transform tran = rectlist.GetChild(j);
			if (tran!=null)
			{
				if (this.invite_tran!=null && tran.name.Equals(this.invite_tran.name))
				{
					continue;
				}
				tran.gameObject.SetActive(false);
			}
		}
	}
	public void ShowInviteFriendInfo(Transform tran,Model.MatchTeamInvite match)
	{
		if(tran==null || match==null)
		{
			Debug.LogError("tran or match is null !");
			return;
		}
		tran.Find("id").GetComponent<Text>().text=string.Empty+match.invitername;
		Button btn_1=tran.Find("invite_btn").GetComponent<Button>();
		// Rows are reused across redraws, so old listeners are cleared first; otherwise one click
		// would fire every earlier binding.
		btn_1.onClick.RemoveAllListeners();
		btn_1.onClick.AddListener(
			() => 
			{
				this.OnClickInvite(tran,match);
			}
		);
		Button btn_2=tran.Find("uninvite_btn").GetComponent<Button>();
		btn_2.onClick.RemoveAllListeners();
		btn_2.onClick.AddListener(
			() => 
			{
				this.OnClickDelInvite(tran,match);
			}
		);
	}
	public void OnClickInvite(Transform tran,Model.MatchTeamInvite match)
	{
		if(tran==null || match==null)
		{
			Debug.LogError("tran or match is null !");
			return;
		}
		this.saveMatchTeamInvite=match;
		// Accepting sends the team id through the listener; the list itself is left unchanged
		// here.
		Model.TeamFriendInviteListener.Instance.SendJoinMatchTeamInfo(match.teamid);
	}
	public void OnClickDelInvite(Transform tran,Model.MatchTeamInvite match)
	{
		if(tran==null || match==null)
		{
			Debug.LogError("tran or match is null !");
			return;
		}
		if(tran!=null)
		{
			tran.gameObject.SetActive(false);
		}
		// Removes the invite from the shared list and raises the refresh flag so Update redraws
		// without it.
		this.MatchTeamInviteList.Remove(match);
		Model.TeamFriendInviteListener.Instance.IsRefreshInviteList=true;
	}
}
