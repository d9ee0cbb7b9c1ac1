/*
 * Holds a list of KillInfo entries, each pairing two player name and icon sets with a kill count.
 */
using System.Collections.Generic;
using Battle;

public class SelfRecord
{

    public List<KillInfo> KillInfoList = new List<KillInfo>();

    public class KillInfo
    {

        public string playername_kill;
        public string playericon_kill;

        public int killcount;

        public string playername_hitkill;
        public string playericon_hitkill;

    }


}
