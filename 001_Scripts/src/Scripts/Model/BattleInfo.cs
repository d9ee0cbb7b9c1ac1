/*
 * Holds nine best-score records for a player, one for each pairing of category (self, single,
 * group) and period (day, week, history). FromPB fills all nine from a server message. ChangeData
 * folds a new result into the three periods of one category, and ClearData resets one period
 * across all three categories. The two index schemes differ: ChangeData takes categories 0 to 2,
 * while ClearData takes periods 1 to 3.
 */
using PBMessage;

namespace Model
{
    public class BattleInfo
    {
        public BattleSingleInfo selfday = new BattleSingleInfo();
        public BattleSingleInfo selfweek = new BattleSingleInfo();
        public BattleSingleInfo selfhistory = new BattleSingleInfo();
        public BattleSingleInfo singleday = new BattleSingleInfo();
        public BattleSingleInfo singleweek = new BattleSingleInfo();
        public BattleSingleInfo singlehistory = new BattleSingleInfo();
        public BattleSingleInfo groupday = new BattleSingleInfo();
        public BattleSingleInfo groupweek = new BattleSingleInfo();
        public BattleSingleInfo grouphistory = new BattleSingleInfo();

        public BattleInfo()
        {
        }

        /// <summary>
        /// A null message leaves every record as it was. Otherwise each record copies its matching
        /// sub-message, and BattleSingleInfo.FromPB itself skips a null sub-message.
        /// </summary>
        public void FromPB(PB_BattleInfo pbmsg)
        {
            if (pbmsg == null)
            {
                return;
            }
            selfday.FromPB(pbmsg.selfday);
            selfweek.FromPB(pbmsg.selfweek);
            selfhistory.FromPB(pbmsg.selfhistory);
            singleday.FromPB(pbmsg.singleday);
            singleweek.FromPB(pbmsg.singleweek);
            singlehistory.FromPB(pbmsg.singlehistory);
            groupday.FromPB(pbmsg.groupday);
            groupweek.FromPB(pbmsg.groupweek);
            grouphistory.FromPB(pbmsg.grouphistory);
        }

        /// <summary>
        /// type picks the category: 0 self, 1 single, 2 group; any other value changes nothing. The
        /// same data array goes to the day, week and history records, so one result can raise all
        /// three maxima at once.
        /// </summary>
        public void ChangeData(int type,long[] data)
        {
            if (type == 0)
            {
                selfday.ChangeData(data);
                selfweek.ChangeData(data);
                selfhistory.ChangeData(data);
            }
            if (type == 1)
            {
                singleday.ChangeData(data);
                singleweek.ChangeData(data);
                singlehistory.ChangeData(data);
            }
            if (type == 2)
            {
                groupday.ChangeData(data);
                groupweek.ChangeData(data);
                grouphistory.ChangeData(data);
            }
        }

        /// <summary>
        /// type picks the period: 1 day, 2 week, 3 history, each cleared in all three categories. 0
        /// and any other value do nothing, unlike ChangeData, where 0 is a valid category.
        /// </summary>
        public void ClearData(int type)
        {
            if (type == 1)
            {
                selfday.ClearData();
                singleday.ClearData();
                groupday.ClearData();
            }
            if (type == 2)
            {
                selfweek.ClearData();
                singleweek.ClearData();
                groupweek.ClearData();
            }
            if (type == 3)
            {
                selfhistory.ClearData();
                singlehistory.ClearData();
                grouphistory.ClearData();
            }
        }
    }
}
