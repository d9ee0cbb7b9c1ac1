/*
 * Runs the chat window: a left-hand contact list built from the current role's friends and
 * temporary friends, and a right-hand pane that lays out the message history of the chosen
 * contact, or of system messages when the chat id is 0. Awake registers network handlers and
 * Messenger events, and OnDestroy removes them. Start builds the list rows through CreatTransform,
 * then sorts showfriends and calls FriendListSort to order and size the rows. ChatTo, nowchoose,
 * hasSysMsg and lastChoose carry the current selection and tab between the click handlers, the
 * network responses and the flush events. The window also covers a search-and-add-friend panel,
 * the blacklist check and a QR code of the role id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using UnityEngine.EventSystems;
using LinkImageTextSpace;

public class WinChat : Window {
	/// <summary>
	/// Every contact row created so far, in display order. Each sort reorders this list, and
	/// FriendListSort then copies that order onto the sibling indices of the rows.
	/// </summary>
	List<Model.Friend> showfriends = new List<Model.Friend> ();
	/// <summary>
	/// Looked up by widget name in Awake and Start, so it must be present on the same GameObject
	/// before the window starts.
	/// </summary>
	WidgetDictionary WidgetDir;
	Transform lt_buttons;
	Transform root;
	Button new_friend_btr;

	InputField message_inputfield;
	Button message_submit;
	InputField seach_inputfield;

	/// <summary>
	/// Owns every Messenger subscription made in register(), so one RemoveAllListener call in
	/// destroy() drops them all.
	/// </summary>
	Messenger.Listener listener = new Messenger.Listener ();
	/// <summary>
	/// Role id of the contact shown in the right pane; 0 means the system-message view or nothing
	/// selected.
	/// </summary>
	long ChatTo = 0;
	/// <summary>
	/// Index of the active left tab: 0 recent, 1 friends, 2 group chat. OnClickltButton uses it to
	/// skip work when the active tab is clicked again.
	/// </summary>
	int nowchoose = 0;
	/// <summary>
	/// True while the recent tab is active. It picks the sort: Comparelasttime when true,
	/// CompareIntimacy when false. It also adds one row of height for the system-message entry.
	/// </summary>
	bool hasSysMsg = true;
	/// <summary>
	/// Row whose "checked" marker is on, so BeingChecked can turn it off before marking another
	/// row.
	/// </summary>
	Transform lastChoose = null;
	/// <summary>
	/// One shared handle for both close coroutines, so starting either one stops the other if it is
	/// still pending.
	/// </summary>
	Coroutine coroutineDelayHide = null;

	RawImage m_QRCode = null;

	
	/// <summary>
	/// Moves the window in depth by writing the layer into the z of its local position. x and y
	/// stay as they were.
	/// </summary>
	public void SetLayer(int layer)
	{
		Vector3 thisVector = ((RectTransform)gameObject.GetComponent<RectTransform>()).localPosition;
		thisVector.z = layer;
		((RectTransform)gameObject.GetComponent<RectTransform>()).localPosition = thisVector;

	}

	/// <summary>
	/// Must run before any chat or add-friend response arrives. Awake calls it, and destroy()
	/// undoes every registration made here.
	/// </summary>
	void register()
	{
		Main.gameClient.Handlers.Add (PBMessage.PBMessageID.MSG_SENDCHATMESSAGE_RESPONSE, OnSendSucess);
		Main.gameClient.Handlers.Add (PBMessage.PBMessageID.MSG_ADDFRIEND_RESPONSE, OnFriendAddSuccess);
		listener.AddListener<long> ("EVENT_QRSEACH_RESULT", OnQRResult);
		listener.AddListener<long> ("EVENT_FLUSH_MESSAGE", OnFlushMessage);
		listener.AddListener<Model.Friend> ("EVENT_FLUSH_FRIEND_STATE", OnFlushState);
		listener.AddListener ("EVENT_SYSMESSAGE_ADD", OnSystemMessageAdd);
		listener.AddListener ("EVENT_CHAT_FLUSH_LEFT", ChangeLeft);
		listener.AddListener<long> ("EVENT_CHAT_FLUSH_RIGHT", ChangeRight);
		listener.AddListener<long> ("EVENT_CHAT_FLUSH_MSG", ChangeRightMsg);
		listener.AddListener<long> ("EVENT_CHAT_FLUSH_DELETE", ChnageRightTips);
		listener.AddListener<long> ("EVENT_CHAT_FLUSH_CLEAR", ChangeRightClear);
	}

	/// <summary>
	/// Removes exactly the two packet handlers and the Messenger listeners added in register(). The
	/// search handler added in OnSeachPlayer is removed separately, in OnSeachResponse.
	/// </summary>
	void destroy()
	{
		Main.gameClient.Handlers.Remove (PBMessage.PBMessageID.MSG_SENDCHATMESSAGE_RESPONSE);
		Main.gameClient.Handlers.Remove (PBMessage.PBMessageID.MSG_ADDFRIEND_RESPONSE);
		listener.RemoveAllListener ();
	}

	/// <summary>
	/// WidgetDir and m_QRCode are set here because Start needs both, and register() runs early so
	/// responses that arrive before the first frame still reach this window.
	/// </summary>
	void Awake ()
	{
		WidgetDir = gameObject.GetComponent<WidgetDictionary>();
		m_QRCode = WidgetDir.GetComponent<RawImage>("QRCode");
		register();
	}

	// Use this for initialization
	void Start () {
		// The QR code encodes "role" followed by the role id, drawn at 285 by 285.
		GenerateQRImage2("role"+Model.User.Current.CurrentRole.roleid,285,285);
		lt_buttons = WidgetDir.GetComponent<Transform>("lt_buttons");
		root = transform.Find ("left/left_ui/left_bottom_list_bg/left_bottom_list");
		new_friend_btr = WidgetDir.GetComponent<Button>("newfriend");
		message_inputfield = transform.Find ("right/message_input/message_inputfield").GetComponent<InputField> ();
		message_submit = transform.Find ("right/message_input/message_submit").GetComponent<Button> ();
		seach_inputfield = transform.Find("makefriend_window/mw_bg/mw_right/role_name_input").GetComponent<InputField>();
		seach_inputfield.onEndEdit.AddListener(OnSeachPlayer);

		Button[] bs = lt_buttons.GetComponentsInChildren<Button> ();

		foreach (Button b in bs) {
			Button bt = b;
			// bt is a fresh copy made on each pass of the loop, so each closure keeps its own
			// button rather than sharing the loop variable.
			bt.onClick.AddListener (delegate() {
				OnClickltButton(bt);
			});
		}

		new_friend_btr.onClick.AddListener (OnClickNewFriend);

		Transform close = transform.Find ("right/close");
		close.GetComponent<Button> ().onClick.AddListener (delegate() {
			OnClickClose ();	
		});

		Transform makefriend_win_close = transform.Find("makefriend_window/mw_bg/mw_top/mw_close");
		makefriend_win_close.GetComponent<Button>().onClick.AddListener(delegate(){
			// mw_close sits under mw_top, which sits under mw_bg, which sits under
			// makefriend_window, so three parent steps reach the panel itself.
			OnClickCloseMf (makefriend_win_close.parent.parent.parent);
		});
					                              
		// Rows must exist before sorting, since FriendListSort moves each friend's tran. The
		// recent-tab sort (Comparelasttime) matches nowchoose 0 and hasSysMsg true at startup.
		LoadFriendList ();
		showfriends.Sort (Comparelasttime);
		FriendListSort ();
	}

	void OnDestroy ()
	{
		destroy ();
	}

	/// <summary>
	/// Clones the "temp_gray" template for state 1 and the "temp" template for any other state,
	/// then fills in the row. It stores the clone in ftemp.tran and appends ftemp to showfriends,
	/// so each call adds one row and one list entry. The row shows the remark, or the role name
	/// when the remark is empty. The head icon index is head_icon % 14000000 - 1, so 14000003 gives
	/// index 2. The rank icon and the "×n" star text come from the level config. Clicking the row
	/// opens the chat, and the arrow opens the pop window.
	/// </summary>
	void CreatTransform(Model.Friend ftemp)
	{
		GameObject tempObj = root.Find ("temp").gameObject;
		GameObject tempGrayObj = root.Find ("temp_gray").gameObject;
		if (ftemp.state == 1) {
			GameObject newobj = GameObject.Instantiate (tempGrayObj) as GameObject;
			newobj.transform.SetParent (tempObj.transform.parent.transform, false);
			newobj.SetActive (true);
			ftemp.tran = newobj.transform;
			showfriends.Add (ftemp);
			// An empty remark falls back to the role name, both here and in the else branch below.
			if (ftemp.remark != string.Empty) {
				newobj.transform.Find ("contact_id").GetComponent<Text> ().text = ftemp.remark;
			} else {
				newobj.transform.Find ("contact_id").GetComponent<Text> ().text = ftemp.rolename;
			}
			newobj.transform.Find ("contact_icon_bg/contact_icon").GetComponent<Image> ().sprite = Model.IconList.iconhead [ftemp.head_icon % 14000000 - 1];
			newobj.transform.Find ("contact_grade/grade_icon").GetComponent<Image> ().sprite = Model.IconList.iconsmall [Config.PlayerLevel.GetItem (ftemp.level).rank - 1];
			newobj.transform.Find ("contact_grade/grade_tag").GetComponent<Text> ().text = Config.PlayerLevel.GetItem (ftemp.level).describe;
			float tagWidth = newobj.transform.Find ("contact_grade/grade_tag").GetComponent<Text> ().preferredWidth;
			float tagHeight = newobj.transform.Find ("contact_grade/grade_tag").GetComponent<Text> ().preferredHeight;
			newobj.transform.Find ("contact_grade/grade_tag").GetComponent<RectTransform> ().sizeDelta = new Vector2 (tagWidth, tagHeight);
			// The red badge appears only when the contact is not muted (noDisturbing 0) and has
			// unread messages. Otherwise it keeps the template's state.
			if (ftemp.noDisturbing == 0 && ftemp.newmessage != 0) {
				newobj.transform.Find ("redbar/msgnum").GetComponent<Text> ().text = ftemp.newmessage.ToString ();
				newobj.transform.Find ("redbar").gameObject.SetActive (true);
			}
			int gradenum = (int)Config.PlayerLevel.GetItem (ftemp.level).star;
			GameObject grade_temp_star = newobj.transform.Find ("contact_grade/grade_stars/grade_star_temp").gameObject;
			grade_temp_star.SetActive (true);
			grade_temp_star.transform.parent.Find ("Text").GetComponent<Text> ().text = "×"+gradenum;
			grade_temp_star.transform.parent.Find ("Text").gameObject.SetActive (true);
			
			newobj.transform.Find ("arrow_social").GetComponent<Button> ().onClick.AddListener (delegate () {
				// The lambda captures ftemp and newobj, so each row's buttons keep pointing at the
				// friend they were created for.
				OnClickPopWindow (ftemp.roleid, newobj.GetComponent<Button> ());
			});
			newobj.GetComponent<Button> ().onClick.AddListener (delegate () {
				OnClickSendMessage (ftemp.roleid);
			});
		} else {
			GameObject newobj = GameObject.Instantiate (tempObj) as GameObject;
			newobj.transform.SetParent (tempObj.transform.parent.transform, false);
			newobj.SetActive (true);
			ftemp.tran = newobj.transform;
			showfriends.Add (ftemp);
			if (ftemp.remark != string.Empty) {
				newobj.transform.Find ("contact_id").GetComponent<Text> ().text = ftemp.remark;
			} else {
				newobj.transform.Find ("contact_id").GetComponent<Text> ().text = ftemp.rolename;
			}
			newobj.transform.Find ("contact_icon_bg/contact_icon").GetComponent<Image> ().sprite = Model.IconList.iconhead [ftemp.head_icon % 14000000 - 1];
			newobj.transform.Find ("contact_grade/grade_icon").GetComponent<Image> ().sprite = Model.IconList.iconsmall [Config.PlayerLevel.GetItem (ftemp.level).rank - 1];
			newobj.transform.Find ("contact_grade/grade_tag").GetComponent<Text> ().text = Config.PlayerLevel.GetItem (ftemp.level).describe;
			float tagWidth = newobj.transform.Find ("contact_grade/grade_tag").GetComponent<Text> ().preferredWidth;
			float tagHeight = newobj.transform.Find ("contact_grade/grade_tag").GetComponent<Text> ().preferredHeight;
			// Only states 3 and 4 write a label into "state". Other states keep whatever text the
			// template holds.
			if(ftemp.state == 3){
				newobj.transform.Find("state").GetComponent<Text> ().text = "游戏中";

			}
			if (ftemp.state == 4) {
				
				newobj.transform.Find("state").GetComponent<Text> ().text = "匹配中";
			}

			newobj.transform.Find ("contact_grade/grade_tag").GetComponent<RectTransform> ().sizeDelta = new Vector2 (tagWidth, tagHeight);
			if (ftemp.noDisturbing == 0 && ftemp.newmessage != 0) {
				newobj.transform.Find ("redbar/msgnum").GetComponent<Text> ().text = ftemp.newmessage.ToString ();
				newobj.transform.Find ("redbar").gameObject.SetActive (true);
			}
			int gradenum = (int)Config.PlayerLevel.GetItem (ftemp.level).star;
			GameObject grade_temp_star = newobj.transform.Find ("contact_grade/grade_stars/grade_star_temp").gameObject;
			grade_temp_star.SetActive (true);
			grade_temp_star.transform.parent.Find ("Text").GetComponent<Text> ().text = "×"+gradenum;
			grade_temp_star.transform.parent.Find ("Text").gameObject.SetActive (true);
			newobj.transform.Find ("arrow_social").GetComponent<Button> ().onClick.AddListener (delegate () {
				OnClickPopWindow (ftemp.roleid, newobj.GetComponent<Button> ());
			});
			newobj.GetComponent<Button> ().onClick.AddListener (delegate () {
				OnClickSendMessage (ftemp.roleid);
			});
		}
	}

	/// <summary>
	/// Shows the system-message row with its unread badge, then creates a row for every friend and
	/// every temporary friend. After that it applies the recent-tab visibility rule and sets
	/// hasSysMsg to match that tab.
	/// </summary>
	void LoadFriendList ()
	{
		GameObject contactSystem = root.Find ("contact_system").gameObject;
		contactSystem.SetActive (true);
		contactSystem.GetComponent<Button> ().onClick.AddListener (delegate() {
			OnClickSysMessage (contactSystem.GetComponent<Button> ());
		});
		// The badge is only shown when the count is non-zero. A zero leaves the template's state.
		if (Model.User.Current.CurrentRole.newsysmessage != 0) {
			contactSystem.transform.Find ("redbar/msgnum").GetComponent<Text> ().text = Model.User.Current.CurrentRole.newsysmessage.ToString ();
			contactSystem.transform.Find ("redbar").gameObject.SetActive (true);
		}

		foreach (Model.Friend f in Model.User.Current.CurrentRole.friends.Values) {
			CreatTransform (f);
		}
		foreach (Model.Friend f in Model.User.Current.CurrentRole.tempfriends.Values) {
			CreatTransform (f);
		}
		foreach (Model.Friend f in Model.User.Current.CurrentRole.friends.Values) {
			
			// Duration() makes the gap absolute, so a lasttime up to 24 hours in the future also
			// counts as recent.
			TimeSpan ts1 = DateTime.Now.Subtract (f.lasttime).Duration ();
			f.tran.gameObject.SetActive (false);
			// A friend stays visible if pinned (onTop 1), in state 2, or active within 24 hours.
			// Example: a friend last seen 30 hours ago, not pinned, in state 3, is hidden.
			if (f.onTop == 1 || f.state == 2 || ts1.TotalSeconds <= 24 * 3600) {
				f.tran.gameObject.SetActive (true);
			}
		}
		// Temporary friends are always shown on the recent tab, whatever their time or state.
		foreach (Model.Friend f in Model.User.Current.CurrentRole.tempfriends.Values) {
			f.tran.gameObject.SetActive (true);
		}
		hasSysMsg = true;
	}

	/// <summary>
	/// The parameters come in as (f2, f1) and the body compares f1 to f2, so List.Sort orders
	/// descending. Pinned rows come first, then higher state values, then higher level. A null
	/// counts as smaller, so nulls sort to the end.
	/// </summary>
	static int CompareIntimacy (Model.Friend f2, Model.Friend f1)
	{
		if (f1 == null && f2 == null) {
			return 0;
		}
		if (f1 != null && f2 == null) {
			return 1;
		}
		if (f1 == null && f2 != null) {
			return -1;
		}
		if (f1.onTop.CompareTo(f2.onTop)!=0) {
			return f1.onTop.CompareTo(f2.onTop);
		}
		if (f1.state.CompareTo(f2.state)!=0) {
			return f1.state.CompareTo(f2.state);
		}
		return f1.level.CompareTo (f2.level);
	}

	/// <summary>
	/// Same descending order as CompareIntimacy, except the last key is lasttime, so among equal
	/// onTop and state the most recently active contact comes first.
	/// </summary>
	static int Comparelasttime (Model.Friend f2, Model.Friend f1)
	{  
		if (f1 == null && f2 == null) {
			return 0;
		}
		if (f1 != null && f2 == null) {
			return 1;
		}
		if (f1 == null && f2 != null) {
			return -1;
		}
		if (f1.onTop.CompareTo(f2.onTop)!=0) {
			return f1.onTop.CompareTo(f2.onTop);
		}
		if (f1.state.CompareTo(f2.state)!=0) {
			return f1.state.CompareTo(f2.state);
		}
		return f1.lasttime.CompareTo (f2.lasttime);
	}

	/// <summary>
	/// Sets each row's sibling index to its list position plus 3, which places every row after the
	/// root's first three children. It then sizes the list to 98 per active row, plus one row for
	/// the system entry on the recent tab. Example: 5 active rows with hasSysMsg gives 6 * 98 =
	/// 588.
	/// </summary>
	void FriendListSort ()
	{
		for (int i = 0; i < showfriends.Count; i++) {
			// The check on tran skips entries whose row has been destroyed.
			if (showfriends [i].tran) {
				showfriends [i].tran.SetSiblingIndex (i + 3);
			}
		}
		float height;
		int count = 0;
		foreach (Model.Friend f in showfriends) {
			// Only rows active in the hierarchy count, so rows hidden by the tab filters take no
			// height.
			if (f.tran && f.tran.gameObject.activeInHierarchy)
				count++;
		}
		if (hasSysMsg) {
			height = (count+1) * 98;
		} else {
			height = count* 98;
		}
		float width = root.GetComponent<RectTransform> ().sizeDelta.x;
		root.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width, height);
	}

	/// <summary>
	/// Moves the "checked" marker from the previous row to the row for roleid. 0 picks the system
	/// row. Any other id is looked up in friends first, then in tempfriends, so it must be in one
	/// of the two.
	/// </summary>
	void BeingChecked (long roleid)
	{
		if (lastChoose != null) {
			lastChoose.Find ("checked").gameObject.SetActive (false);
		}
		if (roleid == 0) {
			lastChoose = transform.Find ("left/left_ui/left_bottom_list_bg/left_bottom_list/contact_system");
		} else if (Model.User.Current.CurrentRole.friends.ContainsKey (roleid)) {
			lastChoose = Model.User.Current.CurrentRole.friends [roleid].tran;
		} else {
			lastChoose = Model.User.Current.CurrentRole.tempfriends [roleid].tran;
		}
		lastChoose.Find ("checked").gameObject.SetActive (true);
	}

	/// <summary>
	/// Selects the system-message view. ChatTo 0 and the "系统消息" title are what OnFlushMessage later
	/// checks to decide whether to refresh it. The input bar is hidden because system messages take
	/// no reply.
	/// </summary>
	void OnClickSysMessage(Button bt)
	{
		ChatTo = 0;
		BeingChecked (0);
		transform.Find ("right/title/mail_to").GetComponent<Text> ().text = "系统消息";
		transform.Find ("right/message_tips").gameObject.SetActive (false);
		transform.Find ("right/message_input").gameObject.SetActive (false);
		transform.Find ("right/mail_bg").gameObject.SetActive (true);
		GetMessageHistory (0);
	}

	/// <summary>
	/// Only refreshes the badge from newsysmessage. It does not reload the history even if the
	/// system view is open.
	/// </summary>
	void OnSystemMessageAdd ()
	{
		Transform t = root.Find ("contact_system/redbar");
		t.gameObject.SetActive (true);
		t.Find ("msgnum").GetComponent<Text> ().text = Model.User.Current.CurrentRole.newsysmessage.ToString ();
	}

	/// <summary>
	/// Opens a chat with roleid. A temporary friend with no row yet gets one built first, because
	/// BeingChecked and GetMessageHistory both read its tran.
	/// </summary>
	void OnClickSendMessage (long roleid)
	{
		ChatTo = roleid;

		if (Model.User.Current.CurrentRole.tempfriends.ContainsKey (roleid) && Model.User.Current.CurrentRole.tempfriends [roleid].tran == null) {
			CreatTransform (Model.User.Current.CurrentRole.tempfriends [roleid]);
		}

		BeingChecked (roleid);

		((UnityEventBase)message_submit.onClick).RemoveAllListeners ();
		// The submit button's listeners were just cleared, so only the contact opened last is
		// bound to submit.
		message_submit.onClick.AddListener (delegate() {
			OnClickSubmit (roleid);	
		});

		Model.Friend f;
		if (Model.User.Current.CurrentRole.friends.ContainsKey (roleid)) {
			f = Model.User.Current.CurrentRole.friends [roleid];
		} else {
			f = Model.User.Current.CurrentRole.tempfriends [roleid];
		}
		string mailTo = string.Empty;
		// With a remark the title reads "remark(rolename)", otherwise just the role name.
		// ChangeRight builds the same format.
		if (f.remark != string.Empty) {
			mailTo += f.remark;
			mailTo += "(" + f.rolename + ")";
		} else {
			mailTo += f.rolename;
		}
		transform.Find ("right/title/mail_to").GetComponent<Text> ().text = mailTo;
		transform.Find ("right/message_tips").gameObject.SetActive (false);
		transform.Find ("right/message_input").gameObject.SetActive (true);
		transform.Find ("right/mail_bg").gameObject.SetActive (true);
		GetMessageHistory (roleid);
	}

	/// <summary>
	/// Reacts to a new-message event. roleid 0 means system messages, which reload only while the
	/// system title is shown. For a contact it updates the badge when not muted, reloads the
	/// history if that chat is open, and re-sorts on the recent tab.
	/// </summary>
	void OnFlushMessage (long roleid)
	{
		// The system view is recognised by its title text, so the text here must match the one set
		// in OnClickSysMessage.
		if (roleid == 0) {
			//最新聊天界面是系统消息，则刷新
			if (transform.Find ("right/title/mail_to").GetComponent<Text> ().text == "系统消息") {
				GetMessageHistory (0);
			}
		} else {
			if (Model.User.Current.CurrentRole.friends.ContainsKey (roleid)) {
				if (Model.User.Current.CurrentRole.friends [roleid].noDisturbing == 0) {
					Model.User.Current.CurrentRole.friends [roleid].tran.transform.Find ("redbar/msgnum").GetComponent<Text> ().text = Model.User.Current.CurrentRole.friends [roleid].newmessage.ToString ();
					Model.User.Current.CurrentRole.friends [roleid].tran.transform.Find ("redbar").gameObject.SetActive (true);
				}

				//【修改】如果找到要显示的好友聊天框，则刷新时会显示，查到ChatTo
				if (Model.User.Current.CurrentRole.friends [roleid].rolename == transform.Find ("right/title/mail_to").GetComponent<Text> ().text) {
					GetMessageHistory (roleid);
				}
				if (Model.User.Current.CurrentRole.friends [roleid].roleid == ChatTo) {
					GetMessageHistory (roleid);
				}
			}
			if (Model.User.Current.CurrentRole.tempfriends.ContainsKey (roleid)) {
				// A temporary friend who has just messaged may have no row yet. One is built and
				// the list re-sorted so the badge lines below have a tran to write to.
				if (Model.User.Current.CurrentRole.tempfriends [roleid].tran == null) {
					CreatTransform (Model.User.Current.CurrentRole.tempfriends [roleid]);
					showfriends.Sort (Comparelasttime);
					FriendListSort ();
				}
				if (Model.User.Current.CurrentRole.tempfriends [roleid].noDisturbing == 0) {
					Model.User.Current.CurrentRole.tempfriends [roleid].tran.transform.Find ("redbar/msgnum").GetComponent<Text> ().text = Model.User.Current.CurrentRole.tempfriends [roleid].newmessage.ToString ();
					Model.User.Current.CurrentRole.tempfriends [roleid].tran.transform.Find ("redbar").gameObject.SetActive (true);
				}
				if (Model.User.Current.CurrentRole.tempfriends [roleid].roleid == ChatTo) {
					GetMessageHistory (roleid);
				}
			}

			// Only the recent tab re-sorts here, because its order depends on lasttime.
			if (hasSysMsg) {
				showfriends.Sort (Comparelasttime);
				FriendListSort ();
			} 

		}
	}

	/// <summary>
	/// Rebuilds one friend's row after a state change. State decides which template CreatTransform
	/// uses, so the row is recreated rather than edited. The old list entry goes first, so
	/// CreatTransform's re-add leaves a single entry.
	/// </summary>
	void OnFlushState (Model.Friend fr)
	{
		for (int i = 0; i < showfriends.Count; i++) {
			if (showfriends [i].roleid == fr.roleid) {
				showfriends.RemoveAt (i);
			}
		}               
		// DestroyImmediate removes the old row from the hierarchy at once, so FriendListSort
		// counts only the new row.
		DestroyImmediate (fr.tran.gameObject);
		CreatTransform (fr);
		if (hasSysMsg) {
			showfriends.Sort (Comparelasttime);
		} else 
		{
			showfriends.Sort (CompareIntimacy);
		}
		FriendListSort ();

	}

		
	/// <summary>
	/// Clears the unread count and badge for chatid, then rebuilds the message pane from
	/// chatmsg.MsgMap. The pane ends with a time row before each gap, one bubble per message, and a
	/// height that fits them. It ends by broadcasting EVENT_CHATREDBUTTON so other views can
	/// refresh their unread markers.
	/// </summary>
	void GetMessageHistory (long chatid)
	{	
		if (Model.User.Current.CurrentRole.friends.ContainsKey (chatid)) {
			Model.User.Current.CurrentRole.friends [chatid].tran.Find ("redbar").gameObject.SetActive (false);
			Model.User.Current.CurrentRole.friends [chatid].newmessage = 0;
		}
		if (Model.User.Current.CurrentRole.tempfriends.ContainsKey (chatid)) {
			Model.User.Current.CurrentRole.tempfriends [chatid].tran.Find ("redbar").gameObject.SetActive (false);
			Model.User.Current.CurrentRole.tempfriends [chatid].newmessage = 0;
		}
		if (chatid == 0) {
			root.Find ("contact_system/redbar").gameObject.SetActive (false);
			Model.User.Current.CurrentRole.newsysmessage = 0;
		}
			



		GameObject mail = transform.Find ("right/mail_bg/mail").gameObject;
		List<GameObject> goes = new List<GameObject> ();
		Transform t = mail.transform;
		// The first four children of "mail" are the four templates found below, so only clones
		// from index 4 on are removed.
		for (int count = t.childCount, i = 4; i < count; i++) {
			goes.Add (t.GetChild (i).gameObject);
		}
		goes.ForEach (GameObject.Destroy);

		int height = 0;

		GameObject system_message = transform.Find ("right/mail_bg/mail/temp_message_system").gameObject;
		GameObject in_message = transform.Find ("right/mail_bg/mail/temp_message_in").gameObject;
		GameObject out_message = transform.Find ("right/mail_bg/mail/temp_message_out").gameObject;
		GameObject time_message = transform.Find ("right/mail_bg/mail/temp_time").gameObject;

		List<ChatMessage> chatlog = new List<ChatMessage> ();
		// A chat id with no stored log gives an empty list, and the pane ends with height 0.
		if (Model.User.Current.CurrentRole.chatmsg.MsgMap.ContainsKey (chatid)) {
			chatlog = Model.User.Current.CurrentRole.chatmsg.MsgMap [chatid];
		}

		Sprite _sprite = new Sprite ();

		// The other party's head icon is looked up only for real contacts. The system view (chatid
		// 0) never builds incoming bubbles that use it.
		if (chatid != 0) {
			long iconid;
			if(Model.User.Current.CurrentRole.friends.ContainsKey (chatid)){
				iconid = Model.User.Current.CurrentRole.friends [chatid].head_icon;
			}
			else{
				iconid = Model.User.Current.CurrentRole.tempfriends [chatid].head_icon;   
			}
			_sprite =Model.IconList.iconhead [iconid % 14000000 - 1];
		}


		// The window starts at year 1, so the first message always falls outside it and always
		// gets a time row.
		DateTime thistime = new DateTime (1, 1, 1, 0, 0, 0);
		DateTime nexttime = thistime.AddMinutes (10);

		foreach (ChatMessage c in chatlog) {
			GameObject newobj;
			// A message within 10 minutes of the last time row shares that row. Otherwise a new
			// row is added and the window restarts from this message. Example: messages at 12:00,
			// 12:05 and 12:12 give time rows for 12:00 and 12:12.
			if (c.time >= thistime && c.time <= nexttime) {
			}
			else {
				newobj = GameObject.Instantiate (time_message) as GameObject;
				newobj.GetComponent<Text> ().text = c.time.ToString ("yy-MM-dd HH:mm:ss");
				newobj.transform.SetParent (time_message.transform.parent.transform, false);
				newobj.SetActive (true);
				height += (int)newobj.GetComponent<RectTransform> ().sizeDelta.y + 20;
				thistime = c.time;
				nexttime = c.time.AddMinutes (10);
			}

			float Widthbefore;
			float Heightbefore;

			// type 0 is an outgoing bubble with the player's own icon, type 1 an incoming bubble
			// with the contact's icon, and anything else a system bubble with link text.
			if (c.type == 0) {
				newobj = GameObject.Instantiate (out_message) as GameObject;
				newobj.transform.Find ("m_out_hand/hand_icon").GetComponent<Image> ().sprite = Model.User.Current.CurrentRole.headicon;
				newobj.transform.Find ("m_out_message_bg/m_out_message").GetComponent<Text> ().text = c.msg;

				Widthbefore = newobj.transform.Find("m_out_message_bg/m_out_message").GetComponent<Text>().preferredWidth + 10;
				// The bubble is preferredWidth + 10 wide, one 30-unit line per 450 of width, plus
				// 50. Text 200 wide gives 210 → height 80, width 255. Text 500 wide gives 510 →
				// height 110, width 450.
				Heightbefore = (float)(Math.Ceiling(Widthbefore / 450f) * 30) + 50;
				// Widths over 405 are capped at 450. Otherwise 45 of padding is added, so the
				// bubble never passes 450.
				if (Widthbefore > 405) {
					Widthbefore = 450;
				}
				else {
					Widthbefore = Widthbefore + 45;
				}

				newobj.transform.Find("m_out_message_bg").GetComponent<RectTransform>().sizeDelta = new Vector2(Widthbefore,Heightbefore);
			} else if (c.type == 1) {
				newobj = GameObject.Instantiate (in_message) as GameObject;
				newobj.transform.Find ("m_in_hand/hand_icon").GetComponent<Image> ().sprite = _sprite;
				newobj.transform.Find ("m_in_message_bg/m_in_message").GetComponent<Text> ().text = c.msg;

				Widthbefore = newobj.transform.Find("m_in_message_bg/m_in_message").GetComponent<Text>().preferredWidth + 10;
				Heightbefore = (float)(Math.Ceiling(Widthbefore / 450f) * 30) + 50;
				if (Widthbefore > 405) {
					Widthbefore = 450;
				}
				else
				{
					Widthbefore = Widthbefore + 45;
				}
				newobj.transform.Find("m_in_message_bg").GetComponent<RectTransform>().sizeDelta = new Vector2(Widthbefore,Heightbefore);
			} else {
				newobj = GameObject.Instantiate (system_message) as GameObject;
				newobj.transform.Find ("m_in_message_bg/m_in_message").GetComponent<LinkImageText> ().text = c.msg;
				newobj.transform.Find ("m_in_message_bg/m_in_message").gameObject.AddComponent<MyTextLink> ();

				Widthbefore = newobj.transform.Find("m_in_message_bg/m_in_message").GetComponent<LinkImageText>().getWidthTrue();
				// System bubbles wrap at 378 with 27.5 per line plus 38. They use the same 405/450
				// width rule as the chat bubbles.
				Heightbefore = (float)(Math.Ceiling(Widthbefore / 378f) * 27.5f) + 38;
				if (Widthbefore > 405) {
					Widthbefore = 450;
				}
				else{
					Widthbefore = Widthbefore + 45;
				}
				newobj.transform.Find("m_in_message_bg").GetComponent<RectTransform>().sizeDelta = new Vector2(Widthbefore,Heightbefore);
			}
			// Each message row is at least 100 tall, and grows to the bubble height when that is
			// larger.
			if (Heightbefore < 100){
				newobj.GetComponent<RectTransform>().sizeDelta = new Vector2(newobj.GetComponent<RectTransform>().sizeDelta.x,100);
			}
			else{
				newobj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (newobj.GetComponent<RectTransform> ().sizeDelta.x, Heightbefore);
				}
			newobj.transform.SetParent (system_message.transform.parent.transform, false);
			newobj.SetActive (true);
			// Each row adds its height plus 20 of spacing to the pane height, the same as time
			// rows.
			height += (int)newobj.GetComponent<RectTransform> ().sizeDelta.y + 20;
		}

		GameObject _mail = transform.Find ("right/mail_bg/mail").gameObject;
		_mail.GetComponent<RectTransform> ().sizeDelta = new Vector2 (_mail.GetComponent<RectTransform> ().sizeDelta.x, height);
		// Content under 450 is anchored and pivoted at the top, so it starts at the top of the
		// pane. Taller content is anchored at the bottom, so extra height grows upward from the
		// bottom edge.
		if (height < 450) {
			_mail.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 1);
			_mail.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 1);
			_mail.GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 1);
		} else {
			_mail.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 0);
			_mail.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 0);
			_mail.GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 0);
		}
		Vector3 vector = _mail.GetComponent<RectTransform> ().position;
		_mail.GetComponent<RectTransform> ().position = new Vector3 (vector.x, vector.y, vector.z);
		Messenger.Broadcast("EVENT_CHATREDBUTTON");
	}

	void OnClickPopWindow(long roleid, Button bt)
	{
		// Opens the pop window and passes it the contact's roleid through the creation callback.
		WindowManager.CreateWindow ("ui","popwindow", typeof(WinPop), null, WindowManager.WindowLayer.NormalUI, (o) => {
			WinPop win = o as WinPop;
			win.roleid = roleid;
		});
	}

	/// <summary>
	/// Fills the player's own name, id and head into the make-friend panel and shows it. Every
	/// operation button first gets a placeholder tip, then the buttons at indices 0, 1, 3 and 4 in
	/// hierarchy order are rebound. Index 2 keeps the tip.
	/// </summary>
	void OnClickNewFriend ()
	{
		Transform makefriend_window = transform.Find ("makefriend_window");
		Transform self_message = makefriend_window.Find ("mw_bg/mw_left/self_message");
		self_message.Find("name").GetComponent<Text>().text = Model.User.Current.CurrentRole.name;
		self_message.Find("id").GetComponent<Text>().text = Model.User.Current.CurrentRole.roleid.ToString ();
		self_message.Find("head_bg/head").GetComponent<Image>().sprite = Model.User.Current.CurrentRole.headicon;
		makefriend_window.gameObject.SetActive (true);
		foreach (Button b in makefriend_window.Find("mw_bg/mw_right/operation_buttons").GetComponentsInChildren<Button>()) {
			(b.onClick).RemoveAllListeners ();
			b.onClick.AddListener (delegate() {
				WindowManager.ShowTip ("提示", "施工中，此功能暂未开放", 3f);	
			});
		}
			
		Button blackbtn = makefriend_window.Find ("mw_bg/mw_right/operation_buttons").GetComponentsInChildren<Button> () [4];
		(blackbtn.onClick).RemoveAllListeners ();
		blackbtn.onClick.AddListener (CallBlackList);
		Button playerbtn = makefriend_window.Find("mw_bg/mw_right/operation_buttons").GetComponentsInChildren<Button>()[1];
		(playerbtn.onClick).RemoveAllListeners();
		playerbtn.onClick.AddListener(CallLastPlayer);
		Button qrbtn = makefriend_window.Find ("mw_bg/mw_right/operation_buttons").GetComponentsInChildren<Button> () [0];
		(qrbtn.onClick).RemoveAllListeners ();
		qrbtn.onClick.AddListener (CallQRCode);
		Button socialbtn = makefriend_window.Find ("mw_bg/mw_right/operation_buttons").GetComponentsInChildren<Button> () [3];
		(socialbtn.onClick).RemoveAllListeners ();
		socialbtn.onClick.AddListener (CallSocialContact);
	}

	/// <summary>
	/// Each Call method opens its window only if no window of that type already exists under the
	/// container, so repeated clicks do not stack copies.
	/// </summary>
	void CallSocialContact ()
	{
		if (!WindowManager.Container.GetComponentInChildren<WinSocialContact> ())
			WindowManager.CreateWindow ("ui","socialcontact", typeof(WinSocialContact), null, WindowManager.WindowLayer.NormalUI);
	}

	void CallQRCode ()
	{
		ApiRequest.SendEvent ("ScanQR", "扫一扫",null, 1);
		if (!WindowManager.Container.GetComponentInChildren<WinQRSeach> ()) {
			WindowManager.CreateWindow ("ui","qrseachwindow",typeof(WinQRSeach), null, WindowManager.WindowLayer.NormalUI, (o) => {
				WinQRSeach win = o as WinQRSeach;

			});
		}
	}

	void CallBlackList ()
	{
		if(!WindowManager.Container.GetComponentInChildren<WinBlackList>()){
			WindowManager.CreateWindow ("ui","blacklistwindow", typeof(WinBlackList), null, WindowManager.WindowLayer.NormalUI, (o) => {
				WinBlackList win = o as WinBlackList;

			});
		}
	}

	void CallLastPlayer ()
	{
		if (!WindowManager.Container.GetComponentInChildren<WinLastPlayer>()){
			WindowManager.CreateWindow("ui","lastplayer",typeof(WinLastPlayer),null,WindowManager.WindowLayer.NormalUI,(o)=>{
				WinLastPlayer win = o as WinLastPlayer;

			});
		}
	}

	/// <summary>
	/// Marks the clicked tab with its "yes" child and every sibling with "no". It then rebuilds the
	/// list for that tab unless nowchoose shows it is already active.
	/// </summary>
	void OnClickltButton (Button btn)
	{
		Button[] bs = btn.transform.parent.GetComponentsInChildren<Button> ();
		foreach (Button b in bs) {
			b.transform.Find ("yes").gameObject.SetActive (false);
			b.transform.Find ("no").gameObject.SetActive (true);
		}
		btn.transform.Find ("yes").gameObject.SetActive (true);
		btn.transform.Find ("no").gameObject.SetActive (false);

		//【修改】先构建list，然后刷新
		if (btn.name == "recent") {
			// Recent tab: system row on, the 24-hour, pinned or state-2 filter for friends, all
			// temporary friends shown, sorted by last activity.
			if (nowchoose != 0) {
				transform.Find ("left/left_ui/left_bottom_list_bg").gameObject.SetActive (true);
				transform.Find ("left/left_ui/left_bottom_locked").gameObject.SetActive (false);
				transform.Find ("left/left_ui/left_bottom_list_bg/left_bottom_list/contact_system").gameObject.SetActive (true);
				foreach (Model.Friend f in Model.User.Current.CurrentRole.friends.Values) {
					TimeSpan ts1 = DateTime.Now.Subtract (f.lasttime).Duration ();
					f.tran.gameObject.SetActive (false);
					if (f.onTop == 1 || f.state == 2 || ts1.TotalSeconds <= 24 * 3600) {
						f.tran.gameObject.SetActive (true);
					}
				}             
				foreach (Model.Friend f in Model.User.Current.CurrentRole.tempfriends.Values) {
					f.tran.gameObject.SetActive (true);
				}
				showfriends.Sort (Comparelasttime);
				hasSysMsg = true;
				nowchoose = 0;
				FriendListSort ();
			};
		} else if (btn.name == "friends") {
			// Friends tab: system row and temporary friends hidden, all friends shown, sorted by
			// pin, state and level.
			if (nowchoose != 1) {
				transform.Find ("left/left_ui/left_bottom_list_bg").gameObject.SetActive (true);
				transform.Find ("left/left_ui/left_bottom_locked").gameObject.SetActive (false);
				transform.Find ("left/left_ui/left_bottom_list_bg/left_bottom_list/contact_system").gameObject.SetActive (false);
				foreach (Model.Friend f in Model.User.Current.CurrentRole.friends.Values) {
					f.tran.gameObject.SetActive (true);
				}
				foreach (Model.Friend f in Model.User.Current.CurrentRole.tempfriends.Values) {
					f.tran.gameObject.SetActive (false);
				}
				showfriends.Sort (CompareIntimacy);
				hasSysMsg = false;
				nowchoose = 1;
				FriendListSort ();
			}
		} else if (btn.name == "groupchat") {
			// The group-chat tab only swaps the list for the locked panel. Rows and order stay as
			// they were.
			if (nowchoose != 2) {
				transform.Find ("left/left_ui/left_bottom_list_bg").gameObject.SetActive (false);
				transform.Find ("left/left_ui/left_bottom_locked").gameObject.SetActive (true);
				nowchoose = 2;
			}
		}

	}

	/// <summary>
	/// Sends the input text to roleid unless the contact is in state 1, which shows a tip instead.
	/// An empty input sends nothing. The bubble is only added when OnSendSucess gets the response.
	/// </summary>
	void OnClickSubmit (long roleid)
	{
		ApiRequest.SendEvent ("SendChat", "发送聊天",null, 0.01f);
		ChatTo = roleid;
		bool isonline = false;
		if (Model.User.Current.CurrentRole.friends.ContainsKey (roleid)) {
			if (Model.User.Current.CurrentRole.friends [roleid].state != 1)
				isonline = true;
		} else {
			if (Model.User.Current.CurrentRole.tempfriends [roleid].state != 1)
				isonline = true;
		}

		if (isonline) {
			if (message_inputfield.text != string.Empty) {
				Main.gameClient.SendPacket (Net.NetPacket.NewPBPacket(PBMessage.PBMessageID.MSG_SENDCHATMESSAGE_REQUEST, new PBMessage.PB_FriendMessage_Request{ userid = roleid, message = message_inputfield.text }));
			}
		} else {
			WindowManager.ShowTip ("提示", "无法向离线玩家发送消息", 3f);
		}
	}

	/// <summary>
	/// On errcode 0 it stores the text still in the input field as an outgoing message. The time
	/// comes from the response's lasttime and is also written to the contact. It then re-sorts on
	/// the recent tab and redraws the chat. The input must keep its text until this response
	/// arrives. errcode 42 only clears the input.
	/// </summary>
	void OnSendSucess (Net.NetPacket pkt)
	{
		if (pkt.errcode == 0) {
			var data = pkt.DecodePB<PBMessage.PB_FriendMessage_Response> ();            
			ChatMessage thismessage = new ChatMessage (0,ChatMessage.ConvertStringToDateTime(data.senderInfo.lasttime.ToString()),message_inputfield.text);
			if (Model.User.Current.CurrentRole.friends.ContainsKey (ChatTo)) {
				Model.User.Current.CurrentRole.friends [ChatTo].lasttime = ChatMessage.ConvertStringToDateTime (data.senderInfo.lasttime.ToString ());
			}          
			if (Model.User.Current.CurrentRole.tempfriends.ContainsKey (ChatTo)) {
				Model.User.Current.CurrentRole.tempfriends [ChatTo].lasttime=ChatMessage.ConvertStringToDateTime(data.senderInfo.lasttime.ToString());                       
			}
			Model.User.Current.CurrentRole.chatmsg.HasPostMessage (ChatTo, thismessage);
			if (hasSysMsg) {
				showfriends.Sort (Comparelasttime);
				FriendListSort ();
			} 
			GetMessageHistory(ChatTo);
			message_inputfield.text = string.Empty;
		} else if(pkt.errcode == 42) {
			message_inputfield.text = string.Empty;
		}
	}

	/// <summary>
	/// Fades the window and the listed sub-panels to 0 alpha over 0.2 seconds. CloseDelay destroys
	/// the window when the fade ends, and OnDestroy then unregisters everything.
	/// </summary>
	void OnClickClose ()
	{
		if (coroutineDelayHide != null)
			StopCoroutine (coroutineDelayHide);
		coroutineDelayHide = StartCoroutine (CloseDelay ());

		LeanTween.alpha (transform.GetComponent<RectTransform> (), 0, 0.2f);
		// setFrom fixes the starting alpha of each panel, for example 1/255 or about 0.365. The
		// fade then runs from those values rather than from 1.
		LeanTween.alpha (transform.Find ("left/left_ui/left_bottom_list_bg").GetComponent<RectTransform> (), 0, 0.2f).setFrom (new Vector3 (1f / 255, 0, 0));
		LeanTween.alpha (transform.Find ("bg").GetComponent<RectTransform> (), 0, 0.2f).setFrom (new Vector3 (0.3647059f, 0, 0));
		LeanTween.alpha (transform.Find ("right/mail_bg/mail").GetComponent<RectTransform> (), 0, 0.2f).setFrom (new Vector3 (1f / 255, 0, 0));
		LeanTween.alpha (transform.Find ("right/mail_bg").GetComponent<RectTransform> (), 0, 0.2f).setFrom (new Vector3 (1f / 255, 0, 0));
	}

	IEnumerator CloseDelay ()
	{
		yield return new WaitForSeconds (0.2f);
		UnityEngine.Object.Destroy (this.gameObject);
	}
	/// <summary>
	/// Clears the search box and result list right away, then fades the panel. CloseMFDelay hides
	/// it after 0.2 seconds.
	/// </summary>
	void OnClickCloseMf (Transform tr)
	{
		tr.Find ("mw_bg/mw_right/role_name_input").GetComponent<InputField> ().text = string.Empty;
		tr.Find ("mw_bg/mw_right/seach_list").gameObject.SetActive (false);
		if (coroutineDelayHide != null)
			StopCoroutine (coroutineDelayHide);
		coroutineDelayHide = StartCoroutine (CloseMFDelay());
		LeanTween.alpha (tr.GetComponent<RectTransform> (), 0, 0.2f);
		LeanTween.alpha (tr.Find ("bg").GetComponent<RectTransform> (), 0, 0.2f).setFrom (new Vector3 (0.5529412f, 0, 0));


	}

	IEnumerator CloseMFDelay (){
		yield return new WaitForSeconds (0.2f);
		transform.Find ("makefriend_window").gameObject.SetActive (false);
		// After hiding, alpha is set back at once to 1 for the panel and about 0.553 for its
		// backdrop, so the next time it opens it is visible.
		LeanTween.alpha (transform.Find ("makefriend_window").GetComponent<RectTransform> (), 1f, 0.00001f);
		LeanTween.alpha (transform.Find("makefriend_window/bg").GetComponent<RectTransform>(),0.5529412f, 0.00001f);
	}

	/// <summary>
	/// On success, a temporary friend is moved into friends and keeps its row, with lasttime set to
	/// now. An unknown player is built from the response into a new Friend with a new row. The list
	/// is then re-sorted for the current tab. Errcodes 36 and 52 show their own tips. Whatever the
	/// errcode, the search box is cleared, and a sibling "popwindow", if one exists, switches from
	/// its add button to its friend-settings button.
	/// </summary>
	void OnFriendAddSuccess (Net.NetPacket pkt)
	{
		ApiRequest.SendEvent ("AddFriend", "添加好友", null, 1);
		if (pkt.errcode == 0) {
			var data = pkt.DecodePB<PBMessage.PB_Friend_Notify> ();
			List<PBMessage.PB_FriendInfo> friendinfos = data.roleinfos;
			foreach (PBMessage.PB_FriendInfo f in friendinfos) {
				WindowManager.ShowTip ("提示", "对玩家" + f.name + "添加关注成功，可以给他发消息啦", 3f);
				// The entry is added to friends before it is removed from tempfriends, so the same
				// Friend object and its row move across unchanged.
				if (Model.User.Current.CurrentRole.tempfriends.ContainsKey (f.userid)) {
					Model.User.Current.CurrentRole.friends.Add (f.userid, Model.User.Current.CurrentRole.tempfriends [f.userid]);
					Model.User.Current.CurrentRole.friends [f.userid].lasttime = DateTime.Now;
					Model.User.Current.CurrentRole.tempfriends.Remove (f.userid);
				} else {
					Model.Friend F = new Model.Friend ();
					F.rolename = f.name;
					F.roleid = f.userid;
					F.level = (int)f.lv;
					F.head_icon = f.useicon;
					F.intimacy = (int)f.relation;
					F.state = f.state;
					F.lasttime = ChatMessage.ConvertStringToDateTime (f.lasttime.ToString ());
					F.remark = f.remark;
					F.onTop = (int)f.istop;
					CreatTransform (F);
					Model.User.Current.CurrentRole.friends.Add (F.roleid, F);
				}
			}
			if (hasSysMsg) {
				showfriends.Sort (Comparelasttime);
			} else {
				showfriends.Sort (CompareIntimacy);
			}        
			FriendListSort ();
		} else if (pkt.errcode == 36) {
			WindowManager.ShowTip ("提示", "无法将自己加为好友", 3f);
		} else if (pkt.errcode == 52) {
			WindowManager.ShowTip ("提示", "好友数量已达上限", 3f);
		}
		//全局聊天界面添加好友逻辑
		seach_inputfield.text=string.Empty;
		seach_inputfield.transform.parent.Find("seach_list").gameObject.SetActive(false); 
		Transform popwindow = transform.parent.Find("popwindow");
		if (popwindow!=null){
			popwindow.GetComponent<WidgetDictionary>().GetComponent<Button>("friend_set").gameObject.SetActive(true);
			popwindow.GetComponent<WidgetDictionary>().GetComponent<Button>("add_friend").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// An empty search hides the result list. Any other text asks the server for that player and
	/// registers OnSeachResponse for the reply. OnSeachResponse removes the handler again, so each
	/// search keeps it only until one reply.
	/// </summary>
	void OnSeachPlayer (string str)
	{
		ApiRequest.SendEvent ("SeachPlayer", "搜索好友",null, 0.01f);
		if (str == string.Empty) {
			seach_inputfield.transform.parent.Find ("seach_list").gameObject.SetActive (false);
		} else {
			Main.gameClient.SendPacket (Net.NetPacket.NewPBPacket (PBMessage.PBMessageID.MSG_GET_OTHERUSERDATA_REQUEST, new PBMessage.PB_GetOtherPlayerInfo_Request{ data = str, requestType = 0 }));
			Main.gameClient.Handlers.Add (PBMessage.PBMessageID.MSG_ROLEDATA_RESPONSE, OnSeachResponse);
		}

	}
		
	void OnSeachResponse (Net.NetPacket pkt)
	{
		// The handler is removed first, so each registration serves exactly one reply.
		Main.gameClient.Handlers.Remove (PBMessage.PBMessageID.MSG_ROLEDATA_RESPONSE);
		Transform parent = seach_inputfield.transform.parent.Find ("seach_list");
		if (pkt.errcode == 0) {             
			var pbmsg = pkt.DecodePB<PBMessage.PB_OtherPlayerInfo> ();
			// Only responseType 0 fills the "has_find" card. errcode 11 shows "not_find" instead.
			if (pbmsg.responseType == 0) {
				parent.gameObject.SetActive (true);
				Transform tran = parent.Find ("has_find");
				tran.gameObject.SetActive (true);
				tran.Find ("name").GetComponent<Text> ().text = pbmsg.name;
				tran.Find ("head_bg/head").GetComponent<Image> ().sprite = Model.IconList.iconhead [pbmsg.useicon % 14000000 - 1];
				tran.Find ("contact_grade/grade_icon").GetComponent<Image> ().sprite = Model.IconList.iconsmall [Config.PlayerLevel.GetItem (pbmsg.lv).rank - 1];
				tran.Find ("contact_grade/grade_tag").GetComponent<Text> ().text = Config.PlayerLevel.GetItem (pbmsg.lv).describe;
				float tagWidth = tran.Find ("contact_grade/grade_tag").GetComponent<Text> ().preferredWidth;
				float tagHeight = tran.Find ("contact_grade/grade_tag").GetComponent<Text> ().preferredHeight;
				tran.Find ("contact_grade/grade_tag").GetComponent<RectTransform> ().sizeDelta = new Vector2 (tagWidth, tagHeight);

				int gradenum = (int)Config.PlayerLevel.GetItem(pbmsg.lv).star;
				GameObject grade_temp_star = tran.Find ("contact_grade/grade_stars/grade_star_temp").gameObject;
			    List<GameObject> goes = new List<GameObject> ();
				Transform t = grade_temp_star.transform.parent;
				// Children from index 2 on are star clones from an earlier search. They are
				// cleared so stars do not pile up.
				for (int count = t.childCount, i = 2; i < count; i++) {
					goes.Add (t.GetChild (i).gameObject);
				}
				goes.ForEach (GameObject.Destroy);

				// More than 5 stars are shown as one star with "×n". Five or fewer are drawn as
				// that many cloned stars, with the template and label hidden.
				if (gradenum > 5) {
					grade_temp_star.SetActive (true);
					grade_temp_star.transform.parent.Find ("Text").GetComponent<Text> ().text = "×"+gradenum;
					grade_temp_star.transform.parent.Find ("Text").gameObject.SetActive (true);
				} else {
					grade_temp_star.SetActive (false);
					grade_temp_star.transform.parent.Find ("Text").gameObject.SetActive (false);
					for (int i = 0; i < gradenum; i++) {
						GameObject grade_star = GameObject.Instantiate (grade_temp_star) as GameObject;
						grade_star.transform.SetParent (grade_temp_star.transform.parent, false);
						grade_star.SetActive (true);
					}
				}
				Button adddbutton = tran.Find ("add").GetComponent<Button> ();
				(adddbutton.onClick).RemoveAllListeners ();
				// The add button is cleared and rebound on each result, so it always targets the
				// last player found.
				adddbutton.onClick.AddListener (delegate () {
					OnClickSeachAdd (pbmsg.userid);
				});
				parent.Find ("not_find").gameObject.SetActive (false);
			}
		}
		if (pkt.errcode == 11) {
			parent.gameObject.SetActive (true);
			parent.Find ("has_find").gameObject.SetActive (false);
			parent.Find ("not_find").gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Adding an existing friend only shows a tip. A blacklisted player asks for confirmation
	/// first, and OK goes through OnClickRemoveBL. Anyone else gets an add-friend request sent at
	/// once.
	/// </summary>
	void OnClickSeachAdd (long roleid)
	{
		//限制
		if (Model.User.Current.CurrentRole.friends.ContainsKey (roleid)) {
			WindowManager.ShowTip ("提示", "对方已经是你的好友了", 3f);
		} else if (Model.User.Current.CurrentRole.isinblacklist (roleid)) {
			MessageBox mb = MessageBox.ShowMessageBox ("提示", "该玩家在你的黑名单中，是否移除后重新添加", MessageBox.ButtonType.MB_OKCANCEL ,false);                                  
			mb.SetButtonMessage (MessageBox.ButtonID.IDOK, new Dialog.ClickCallback (() => {
				OnClickRemoveBL (roleid);
			}));
		} else {
			Main.gameClient.SendPacket (Net.NetPacket.NewPBPacket (PBMessage.PBMessageID.MSG_ADDFRIEND_REQUEST, new PBMessage.PB_Friend_Request { roleid = roleid }));
		}
	}

	/// <summary>
	/// Removes the first blacklist entry with this userid from the local list, with break ending
	/// the loop right after the removal, then sends the add-friend request.
	/// </summary>
	void OnClickRemoveBL (long roleid)
	{
		foreach (PBMessage.PB_OtherPlayerInfo p in Model.User.Current.CurrentRole.blacklist) {
			if (p.userid == roleid) {
				Model.User.Current.CurrentRole.blacklist.Remove (p);
				break;
			}
		}
		Main.gameClient.SendPacket (Net.NetPacket.NewPBPacket (PBMessage.PBMessageID.MSG_ADDFRIEND_REQUEST, new PBMessage.PB_Friend_Request { roleid = roleid }));
	}

	/// <summary>
	/// Re-sorts with the comparer for the current tab and re-applies sibling order and list height.
	/// </summary>
	void ChangeLeft ()
	{
		if (hasSysMsg) {
			showfriends.Sort (Comparelasttime);
		} else {
			showfriends.Sort (CompareIntimacy);
		}
		FriendListSort ();
	}

	/// <summary>
	/// Refreshes the title only when roleid is the open chat. ChatTo 0, the system view, is never
	/// matched.
	/// </summary>
	void ChangeRight (long roleid)
	{
		if (ChatTo != 0 && ChatTo == roleid) {
			Model.Friend f;
			if (Model.User.Current.CurrentRole.friends.ContainsKey (roleid)) {
				f = Model.User.Current.CurrentRole.friends [roleid];
			} else {
				f = Model.User.Current.CurrentRole.tempfriends [roleid];
			}
			Text MailTo = transform.Find ("right/title/mail_to").GetComponent<Text> ();
			if (f.remark == string.Empty) {
				MailTo.text = f.rolename;
			} else {
				MailTo.text = f.remark + "(" + f.rolename + ")";
			}
		}
	}

	/// <summary>
	/// Always switches the right pane to roleid, even if another chat is open.
	/// </summary>
	void ChangeRightMsg (long roleid)
	{
		OnClickSendMessage (roleid);
	}

	/// <summary>
	/// Reloads only if the cleared chat is the one open.
	/// </summary>
	void ChangeRightClear (long roleid)
	{
		if (ChatTo == roleid) {
			OnClickSendMessage(roleid);
		}	
	}

	/// <summary>
	/// If the deleted contact is the open chat, the pane returns to the tips view. ChatTo is reset
	/// to 0 in every case, even when another chat was open.
	/// </summary>
	void ChnageRightTips (long roleid)
	{
		Text MailTo = transform.Find ("right/title/mail_to").GetComponent<Text> ();
		if (ChatTo == roleid) {
			MailTo.text = string.Empty;
			transform.Find ("right/message_tips").gameObject.SetActive (true);
			transform.Find ("right/mail_bg").gameObject.SetActive (false);
			transform.Find ("right/message_input").gameObject.SetActive (false);
		}
		ChatTo = 0;
	}

	/// <summary>
	/// A QR scan result takes the same checks as a search add: already a friend, blacklisted, or
	/// send the request.
	/// </summary>
	void OnQRResult(long roleid)
	{
		OnClickSeachAdd(roleid);	
	}

	/// <summary>
	/// Writes the generated texture to the QRCode image that Awake looked up.
	/// </summary>
	void GenerateQRImage2(string content, int width, int height)
	{		
		m_QRCode.texture = QRCode.GenerateTexture(content, width, height);			
	}
}
