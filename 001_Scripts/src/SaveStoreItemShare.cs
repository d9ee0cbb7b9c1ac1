using UnityEngine;

/// <summary>
/// formPB overwrites every field on each call without validation, so nulls are stored as given.
/// </summary>
public class SaveStoreItemShare 
{
    public string name;
    public int type;
    public string tipstr;
    public long objid;
    public Transform storetran;
    /// <summary>
    /// 填充物品数据
    /// </summary>
    /// <param name="name">物品名字</param>
    /// <param name="type">物品类型</param>
    /// <param name="tipstr">物品提示文字</param>
    /// <param name="objid"> PB对象ID</param>
    /// <param name="storetran">物品节点</param>
    public void formPB(string name, int type, string tipstr, long objid ,Transform storetran )
    {
        this.name = name;

        this.type = type;
        this.tipstr = tipstr;
        this.objid = objid;
        // Holds a reference to the Transform, not a copy.
        this.storetran = storetran;
    }
    
}
