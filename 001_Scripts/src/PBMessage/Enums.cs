// 协议里用到的枚举

// 通用错误码 (与 error_code 表一致)
public enum errorcode
{
    SUCCESS = 0,
    AWARDPLAYER_ERROR_CROSS_DAY = 26,
}

namespace StructDefine
{
    public enum ErrorCode
    {
        SUCCESS = 0,
    }
}

// 商店类型: 音乐 1, 坐骑 2, 皮肤 3 (WinStore.STORE_TYPE), 道具(喇叭) 4
public enum SHOP_TYPE
{
    SHOP_TYPE_SEAL = 4,
}

// 查询玩家: 0 搜索, 1 按 ID 查询详细信息
public enum SeachType
{
    seachtype__ID = 1,
}

// 查询回复: 1 玩家详细信息
public enum SeachBackType
{
    Player_Info = 1,
}
