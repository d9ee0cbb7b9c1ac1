/*
 * Describes one marked connected region: its mark index, head and tail cubes, the root region
 * (bigBoss) and child regions. A new region starts as its own root, with the given cube as both
 * head and tail.
 */
using System.Collections.Generic;

namespace Battle
{
    public class MarkInfo
    {
        public int markIndex;

        //所属连通域的头节点
        public BattleCube headCube;
        //所属连通域的尾节点
        public BattleCube tailCube;
        //最大父节点
        public MarkInfo bigBoss;
        //直接子节点
        public List<MarkInfo> directChildMark;
        //所有子节点
        public List<MarkInfo> childMark;

        public MarkInfo(int mark, BattleCube cube)
        {
            markIndex = mark;
            headCube = cube;
            tailCube = cube;
            bigBoss = this;
            directChildMark = new List<MarkInfo>();
            childMark = new List<MarkInfo>();
        }
    }
}
