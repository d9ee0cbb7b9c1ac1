using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// 角色离开领地后走出的一段路线(轨迹线)
    /// </summary>
    public class CubeRouteInfo
    {
        //路线上正在占领的地块, 按经过的先后顺序
        public List<BattleCube> seizingCubes;
    }
}
