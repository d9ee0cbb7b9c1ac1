/*
 * Plain data record for one guide step: an id, a guide type, two texts and three integer grid
 * positions.
 */
using UnityEngine;

//引导二期，引导数据
public class Guide
{
    public int id;
    public WinGameGuide.GUIDE_TYPE type;
    public string description;
    public string savedescription;
    public Vector3Int movepos;
    public Vector3Int movepos1;
    public Vector3Int createenemypos;
}
