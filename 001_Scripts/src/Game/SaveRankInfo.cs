/*
 * Keeps one lazily created store of eight leaderboard lists, split by mode and by friend or world
 * scope, and converts protobuf rank entries into RankRoleInfo rows. The Instance getter builds the
 * store and calls init on first access, so each list starts empty rather than null. formPB copies
 * one PB_RankRoleInfo and takes the rank from the message or from a caller-supplied index.
 */
using PBMessage;
using System.Collections.Generic;

public class SaveRankInfo
{
    public List<RankRoleInfo> RankPromotionFriendList;              // 段位晋级好友榜
    public List<RankRoleInfo> RankPromotionWorldList;               // 段位晋级世界榜
    public List<RankRoleInfo> LimitGameTimeScoreFriendList;         // 极限模式好友榜
    public List<RankRoleInfo> LimitGameTimeScoreWorldList;          // 极限模式世界榜
    public List<RankRoleInfo> TeamGameScoreFriendList;              // 组队模式好友榜
    public List<RankRoleInfo> TeamGameScoreWorldList;               // 组队模式世界榜
    public List<RankRoleInfo> SkinFriendList;                       // 皮肤好友榜
    public List<RankRoleInfo> SkinWorldList;                        // 皮肤世界榜
    private static SaveRankInfo _saveRankInfo;
    /// <summary>
    /// Constructing directly skips init, so all eight lists stay null until init is called.
    /// </summary>
    public SaveRankInfo() { }
    //访问器
    public static SaveRankInfo Instance
    {
        get
        {
            if (_saveRankInfo == null)
            {
                _saveRankInfo = new SaveRankInfo();
                _saveRankInfo.init();
            }
            return _saveRankInfo;
        }
    }
    /// <summary>
    /// Each call swaps all eight lists for new empty ones, dropping any entries held before.
    /// </summary>
    public void init()
    {
        RankPromotionFriendList = new List<RankRoleInfo>();              // 段位晋级好友榜
        RankPromotionWorldList = new List<RankRoleInfo>();               // 段位晋级世界榜
        LimitGameTimeScoreFriendList = new List<RankRoleInfo>();         // 极限模式好友榜
        LimitGameTimeScoreWorldList = new List<RankRoleInfo>();          // 极限模式世界榜
        TeamGameScoreFriendList = new List<RankRoleInfo>();              // 组队模式好友榜
        TeamGameScoreWorldList = new List<RankRoleInfo>();               // 组队模式世界榜
        SkinFriendList = new List<RankRoleInfo>();                        // 皮肤好友榜
        SkinWorldList = new List<RankRoleInfo>();                        // 皮肤世界榜
    }
}
public class RankRoleInfo
{
    public long roleid;       //玩家ID
    public string rankStr;        //玩家名次
    public long rank;         //-1代表显示榜外
    public long useicon;      //玩家图标
    public string name;       //玩家名字
    public long lv;           //玩家当前最高段位,通关最大关卡，副本最高伤害
    public long userdata;

    /// <summary>
    /// rankindex is read only when isChooseWorld is false; otherwise the message's own rank wins.
    /// </summary>
    public void formPB (PBMessage.PB_RankRoleInfo rr,bool isChooseWorld,int rankindex)
    {
        roleid = rr.roleid;
        if (isChooseWorld)
        {
            rank = rr.rank;
            // For example, rr.rank 5 gives rankStr "5", while -1 gives the fixed off-list label.
            rankStr = (rr.rank!=-1) ?  "" + rr.rank : "榜外";
        }
        else
        {
            // For example, rankindex 3 gives rank 3 and rankStr "3"; passing -1 yields the
            // off-list label.
            rank = rankindex;
            rankStr = (rankindex != -1) ? "" + rankindex : "榜外";
        }   
        useicon = rr.useicon;
        name = rr.name;
        lv = rr.lv;
        userdata = rr.userdata;
    }
}
