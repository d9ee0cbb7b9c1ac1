/*
 * Keeps five best values for one battle record. ChangeData only ever raises them, while FromPB and
 * ClearData set them outright.
 */
using PBMessage;

public class BattleSingleInfo
{
    public long maxscoreall;
    public long maxscorerectl;
    public long maxscorekill;
    public long maxscoreclickcomb;
    public long maxnumclick;

    /*
BattleSingleInfo
{ 
   maxscoreall = 	// 最高积分
   maxscorerectl = 	// 有效连击最高积分
   maxscorekill = 	// 绝杀最高积分
   maxscoreclickcomb = 	// 单次非重复点击最高积分
   maxnumclick = 	// 最高点击数
}
*/
    public BattleSingleInfo()
    {
    }

    public void FromPB(PB_BattleSingleInfo pbmsg)
    {
        if (pbmsg == null)
        {
            return;
        }
        maxscoreall = pbmsg.maxscoreall;
        maxscorerectl = pbmsg.maxscorerectl;
        maxscorekill = pbmsg.maxscorekill;
        maxscoreclickcomb = pbmsg.maxscoreclickcomb;
        maxnumclick = pbmsg.maxnumclick;
    }

    /// <summary>
    /// data must hold at least five entries, in the order total, effective combo, kill, single
    /// non-repeated click, click count. Each field takes the larger of its current value and the
    /// new one. For example, maxscoreall 500 with data[0] 420 stays 500, and with data[0] 650
    /// becomes 650.
    /// </summary>
    public void ChangeData(long[] data)
    {
        if (maxscoreall < data[0])
        {
            maxscoreall = data[0];
        }
        if (maxscorerectl < data[1])
        {
            maxscorerectl = data[1];
        }
        if (maxscorekill < data[2])
        {
            maxscorekill = data[2];
        }
        if (maxscoreclickcomb < data[3])
        {
            maxscoreclickcomb = data[3];
        }
        if (maxnumclick < data[4])
        {
            maxnumclick = data[4];
        }
    }

    /// <summary>
    /// Zeroing works as a reset because ChangeData only compares upward, so the next result sets
    /// every non-negative field.
    /// </summary>
    public void ClearData()
    {
        maxscoreall = 0;
        maxscorerectl = 0;
        maxscorekill = 0;
        maxscoreclickcomb = 0;
        maxnumclick = 0;
    }
}
