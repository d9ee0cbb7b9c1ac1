/*
 * Plain data holder for one leaderboard row, with an icon id, a display name, a rank and a star
 * count, all set by the constructor.
 */
using UnityEngine.UI;
using UnityEngine;
using PBMessage;

public class RankList
{
    public long icon;
    public string name;
    public long rank;
    public int stars; 

    public RankList( long icon, string name, long rank,int stars)
    {
        this.icon = icon;
        this.name = name;
        this.rank = rank;
        this.stars = stars;
    }
}
