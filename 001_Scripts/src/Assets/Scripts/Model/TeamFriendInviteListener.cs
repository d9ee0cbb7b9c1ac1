/*
 * Keeps one shared list of incoming team-battle invites and uses it to drive the invite-friend
 * window and a prompt loop. The handlers registered by AddNetListener put each invite notification
 * at the front of MatchTeamInviteList, with no duplicates and at most 20 entries, and open the
 * window when IsShowInviteMessage allows it. A successful join response closes the window, clears
 * the list and opens the team window. SetInviteFriendVisible checks visibility again one frame
 * later. StartShowInviteMessage runs a loop that shows one OK/Cancel box at a time for the newest
 * invite. Methods that touch the window do nothing until the callback in CreateInviteFriend has
 * assigned winInviteFriend.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PBMessage;
using System;

namespace Model
{
    public class TeamFriendInviteListener
    {
        public TeamFriendInviteListener() { }

        /// <summary>
        /// Backing field for Instance. It is created on the first read of Instance and then reused.
        /// </summary>
        private static TeamFriendInviteListener _teamFriendInviteListener = null;
        /// <summary>
        /// Handle of the pending delayed visibility check. It is kept so that a new request can
        /// stop the old one before that one runs.
        /// </summary>
        private Coroutine SetInviteFriendVisibleCoroutine;

        /// <summary>
        /// States of the prompt loop. NONE becomes SHOE_MESSAGE on the first pass. SHOE_MESSAGE
        /// means a box may be shown. NO_SHOE_MESSAGE means a box is open and waiting for a button.
        /// </summary>
        private enum SHOW_INVITE_MESSAGE_STATE
        {
            NONE,
            SHOE_MESSAGE,
            NO_SHOE_MESSAGE
        };

        /// <summary>
        /// OpenInviteFriend sets this to true and InitInviteFriend sets it to false. This class
        /// does not read it itself.
        /// </summary>
        public bool IsRefreshInviteList = false;

        public static TeamFriendInviteListener Instance
        {
            get {
                if (_teamFriendInviteListener == null)
                {
                    _teamFriendInviteListener = new TeamFriendInviteListener();
                }
                return _teamFriendInviteListener;
            }
        }

        public WinInviteFriend winInviteFriend;
        bool IsSendJoinMatchTeamInfo = false;
        private MessageBox InviteFriendInfoMessageBox;

        /// <summary>
        /// Newest invite first. After each notification the list holds at most 20 entries.
        /// </summary>
        public List<MatchTeamInvite> MatchTeamInviteList = new List<MatchTeamInvite>();

        public void CreateInviteFriend(bool isvisible)
        {
            // The window loads through a callback, so winInviteFriend stays null until the
            // callback runs, and the window methods below are no-ops until then. The isvisible
            // argument is captured and applied only once the window exists.
            WindowManager.CreateWindow(
                "ui",
                "invitefriend",
                typeof(WinInviteFriend),
                null,
                WindowManager.WindowLayer.NormalUI,
                (UnityEngine.Object obj) =>
                {
                    winInviteFriend = obj as WinInviteFriend;
                    winInviteFriend.gameObject.SetActive(isvisible);
                });
        }

        public void InitInviteFriend()
        {
            // Clears the data before touching the window, so the list is reset even when the
            // window was never created.
            MatchTeamInviteList.Clear();
            IsRefreshInviteList = false;
            if (winInviteFriend)
            {
                winInviteFriend.IsBreakOpen = true;
                winInviteFriend.CloseAllInviteFriendInfo();
            }
        }

        public void OpenInviteFriend()
        {
            if (winInviteFriend)
            {
                // Moves the window to the last sibling, so Unity UI draws it above the other
                // windows under the same parent.
                winInviteFriend.transform.SetAsLastSibling();
                IsRefreshInviteList = true;
                winInviteFriend.gameObject.SetActive(true);
            }
        }

        public void CloseInviteFriend()
        {
            if (winInviteFriend)
            {
                winInviteFriend.gameObject.SetActive(false);
            }
        }

        public void CloseAndClearInviteFriend()
        {
            // The list and flag are reset first and the window is hidden second, so the next time
            // it opens it starts from an empty list.
            InitInviteFriend();
            CloseInviteFriend();
        }

        public void AddNetListener()
        {
            // Both message ids are keys in Handlers, so each id maps to one handler.
            Main.gameClient.Handlers.Add((int)PBMessage.PBMessageID.MSG_INVITE_NOTIFY, RevInviteFriendInfoNotify);
            Main.gameClient.Handlers.Add((int)PBMessage.PBMessageID.MSG_JOINTEAM_RESPONSE, RevJoinMatchTeamInfo);
        }

        public void SetInviteFriendVisible()
        {
            // Stops any earlier delayed check, so at most one check is pending and only the latest
            // request decides visibility.
            if (this.SetInviteFriendVisibleCoroutine != null)
            {
                Main.Instance.StopCoroutine(SetInviteFriendVisibleCoroutine);
                SetInviteFriendVisibleCoroutine = null;
            }
            SetInviteFriendVisibleCoroutine = Main.Instance.StartCoroutine(SetInviteFriendVisibleIE());
        }

        IEnumerator SetInviteFriendVisibleIE()
        {
            // Waits one frame before checking, so the check sees the UI layer after this frame's
            // window changes.
            yield return 0;
            bool isvisible = IsShowInviteMessage();
            if (isvisible)
            {
                OpenInviteFriend();
            }
            else
            {
                CloseInviteFriend();
            }
        }

        /// <summary>
        /// Returns true only when no battle instance exists, the invite list is not empty, and no
        /// child of the normal UI layer carries a WinLogin, WinTeam, Updater or UILoading
        /// component. If the layer parent is missing, a non-empty list alone is enough. Example: in
        /// the lobby with one invite and the team window open, the WinTeam child makes this return
        /// false.
        /// </summary>
        public bool IsShowInviteMessage()
        {
            if (Battle.GameBattle.Instance == null)
            {
                if (MatchTeamInviteList.Count > 0)
                {
                    Transform layerparent = WindowManager.ReturnNormalUIWindowParent();
                    if (layerparent)
                    {
                        for (int i = 0; i < layerparent.childCount; i++)
                        {
                            Transform child = layerparent.GetChild(i);
                            if (child)
                            {
                                if (child.GetComponent<WinLogin>() != null || child.GetComponent<WinTeam>() != null ||
                                    child.GetComponent<Updater>() != null || child.GetComponent<UILoading>() != null)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        void RevInviteFriendInfoNotify(Net.NetPacket pkt)
        {
            // On an error code a tip is shown for 5 seconds and the list is left unchanged.
            if (pkt.errcode != 0)
            {
                WindowManager.ShowTip((int)pkt.errcode, 5f);
                return;
            }

            PBMessage.PB_MatchTeamInvite_Notify rr = pkt.DecodePB<PBMessage.PB_MatchTeamInvite_Notify>();

            bool isfind = false;
            MatchTeamInvite itemnew = new MatchTeamInvite();
            itemnew.fromPB(rr);
            // Each entry is compared against the raw notification. The first match is removed and
            // the new entry takes index 0, so a repeated invite moves to the front with fresh data
            // instead of being added twice.
            for (int i = 0; i < MatchTeamInviteList.Count; i++)
            {
                MatchTeamInvite item = MatchTeamInviteList[i];
                if (item != null)
                {
                    isfind = item.IsInviteSame(rr);
                    if (isfind)
                    {
                        MatchTeamInviteList.RemoveAt(i);
                        MatchTeamInviteList.Insert(0, itemnew);
                        break;
                    }
                }
            }
            if (isfind == false)
            {
                MatchTeamInviteList.Insert(0, itemnew);
            }
            // Trims from the oldest end. Example: with 20 entries and a new, distinct invite the
            // count becomes 21, and the last entry is dropped.
            while (MatchTeamInviteList.Count > 20)
            {
                MatchTeamInviteList.RemoveAt(MatchTeamInviteList.Count - 1);
            }
            // This only opens the window when showing is allowed. It never closes the window.
            if (IsShowInviteMessage())
            {
                OpenInviteFriend();
            }
        }

        public void SendJoinMatchTeamInfo(long roomid)
        {
            IsSendJoinMatchTeamInfo = true;
            // The team id is sent as the userdata of a generic request packet.
            Main.gameClient.SendPacket(Net.NetPacket.NewPBPacket((int)PBMessage.PBMessageID.MSG_JOINTEAM_REQUEST, new PBMessage.PB_Request { userdata = roomid }));
        }

        void RevJoinMatchTeamInfo(Net.NetPacket pkt)
        {
            // On failure a tip is shown. If the window holds a saved invite, that invite is
            // deleted through the window's own delete handler. On success the team info is
            // decoded, the invite state is cleared and the team window is opened.
            IsSendJoinMatchTeamInfo = false;
            if (pkt.errcode != 0)
            {
                WindowManager.ShowTip((int)pkt.errcode, 5f);
                if (winInviteFriend && winInviteFriend.saveMatchTeamInvite != null)
                {
                    winInviteFriend.OnClickDelInvite(winInviteFriend.saveMatchTeamInvite.tran, winInviteFriend.saveMatchTeamInvite);
                }
                return;
            }

            PBMessage.PB_MatchTeamInfo rr = pkt.DecodePB<PBMessage.PB_MatchTeamInfo>();
            CloseAndClearInviteFriend();
            UIPageJump(rr);
        }

        /// <summary>
        /// Closes normal UI windows through CloseAllNormalUIWindow, passing the invite window's
        /// name. It then creates the team window and hands it the decoded team info once it loads.
        /// </summary>
        void UIPageJump(PB_MatchTeamInfo rr)
        {
            WindowManager.CloseAllNormalUIWindow("invitefriend");
            WindowManager.CreateWindow(
                "ui",
                "team",
                typeof(WinTeam),
                null,
                WindowManager.WindowLayer.NormalUI,
                (UnityEngine.Object obj) =>
                {
                    Component c = obj as Component;
                    WinTeam w = c.GetComponent<WinTeam>();
                    if (w)
                    {
                        w.InitData(rr);
                    }
                });
        }

        bool IsRunInviteMessage = false;
        SHOW_INVITE_MESSAGE_STATE ShowInviteMessageState = SHOW_INVITE_MESSAGE_STATE.NONE;
        Coroutine Coroutine_ShowInviteMessage;
        public void StartShowInviteMessage()
        {
            // Each call starts a new loop and replaces the stored handle. StopShowInviteMessage
            // can therefore stop only the most recent loop.
            IsRunInviteMessage = true;
            Coroutine_ShowInviteMessage = Main.Instance.StartCoroutine(ShowInviteMessage());
        }

        public void StopShowInviteMessage()
        {
            // Clearing the flag lets any running loop end on its next pass. StopCoroutine ends the
            // stored loop at once. The prompt state is not reset, so a loop restarted while the
            // state is NO_SHOE_MESSAGE shows nothing until a box button sets it back.
            IsRunInviteMessage = false;
            if (Coroutine_ShowInviteMessage != null)
            {
                Main.Instance.StopCoroutine(Coroutine_ShowInviteMessage);
            }
        }

        /// <summary>
        /// Runs once per frame. Frames where the normal UI layer is not current are skipped. When a
        /// box may be shown and invites exist, it shows the newest invite (index 0) and blocks
        /// further boxes. Either button removes that invite and re-allows a box, so the next newest
        /// invite appears on a later frame. The OK button also sends the join request with the
        /// invite's team id.
        /// </summary>
        public IEnumerator ShowInviteMessage()
        {
            while (IsRunInviteMessage)
            {
                if (!WindowManager.IsNormalUILayer())
                {
                    yield return null;
                    continue;
                }

                if (ShowInviteMessageState == SHOW_INVITE_MESSAGE_STATE.NONE)
                {
                    ShowInviteMessageState = SHOW_INVITE_MESSAGE_STATE.SHOE_MESSAGE;
                }

                if (ShowInviteMessageState == SHOW_INVITE_MESSAGE_STATE.SHOE_MESSAGE && MatchTeamInviteList.Count > 0)
                {
                    ShowInviteMessageState = SHOW_INVITE_MESSAGE_STATE.NO_SHOE_MESSAGE;
                    MatchTeamInvite matchTeamInvite = TeamFriendInviteListener.Instance.MatchTeamInviteList[0];
                    MessageBox box = MessageBox.ShowMessageBox("提示",
                            matchTeamInvite.invitername + "邀请你加入团战，队伍ID：" + matchTeamInvite.teamid,
                            MessageBox.ButtonType.MB_OKCANCEL, false);

                    box.SetButtonMessage(MessageBox.ButtonID.IDOK, () =>
                    {
                        SendJoinMatchTeamInfo(matchTeamInvite.teamid);
                        MatchTeamInviteList.Remove(matchTeamInvite);
                        ShowInviteMessageState = SHOW_INVITE_MESSAGE_STATE.SHOE_MESSAGE;
                    });
                    box.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, () =>
                    {
                        MatchTeamInviteList.Remove(matchTeamInvite);
                        ShowInviteMessageState = SHOW_INVITE_MESSAGE_STATE.SHOE_MESSAGE;
                    });
                }
                yield return null;
            }
            yield return null;
        }
    }
}
