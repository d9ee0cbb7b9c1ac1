/*
 * Tracks one player's movement on the battle grid and the cubes it owns. Position is kept in units
 * of 1/100 of a cell. StepOneFrame rebuilds it each frame from the last turn point (turnPos,
 * turnTime), the direction and the speed, instead of adding per-frame steps; Relive resets that
 * turn point. Setting pos clamps it and derives chesspos. Seized cubes live in CubesManager's
 * per-group dictionary keyed by groupid, so characters sharing a group id share one list. Heights
 * set while crossing cells are queued and applied one per frame after the character has left each
 * cell.
 */
using Battle;
using JALVAVEL;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Character
{
    private int m_speed;
    private long m_roleid;
    private string m_username;
    private long m_groupid;
    private BattleCube m_LastRunCube;
    private Vector3Int m_lastRunChessPosLocal;
    /// <summary>
    /// Indexed by (int)Direction: Up moves +z, Right +x, Down -z, Left -x. The y component is 0 in
    /// every entry, so movement never changes height.
    /// </summary>
    public static readonly Vector3Int[] DirectionVector = { new Vector3Int(0, 0, 1), new Vector3Int(1, 0, 0), new Vector3Int(0, 0, -1), new Vector3Int(-1, 0, 0) };

    /// <summary>
    /// Multiplies Speed in StepOneFrame, and the product is truncated to int before use: Speed 150
    /// with ratio 0.5 gives 75.
    /// </summary>
    public float m_speedRatio = 1;
    public float ScoreRatio = 1;
    public bool ClearCubesOnDie = true;

    public enum CharacterState
    {
        IDLE = 0,
        RUN = 1,
        DEAD = 2,
        STAND = 3,
    }

    public CharacterState curState;
    private Vector3Int turnPos_;
    public long turnTime_;
    public enum Direction
    {
        Up = 0, Right, Down, Left, NULL
    }

    /// <summary>
    /// Route segments of the current seizing run. BattleCube.SeizingCube appends cubes to the last
    /// segment, and cubeInSeizingLine searches all of them.
    /// </summary>
    public List<CubeRouteInfo> m_SeizingRoute = new List<CubeRouteInfo>();

    public int Speed
    {
        get { return m_speed; }
        set
        {
            m_speed = value;
        }
    }
    public long roleId
    {
        get { return m_roleid; }
        set { m_roleid = value; }
    }

    public string username
    {
        get { return m_username; }
    }

    public long groupid
    {
        // A zero group id falls back to roleId, so an ungrouped character forms its own group and
        // keys its own seized-cube list.
        get { return m_groupid == 0 ? roleId : m_groupid; }
        set { m_groupid = value; }
    } 

    private BattleCube.ColorType m_cubeColor = BattleCube.ColorType.Color9;

    public Vector3Int lastRunChessPosLocal
    {
        get { return m_lastRunChessPosLocal; }
        set { m_lastRunChessPosLocal = value; }
    }

    public BattleCube lastRunCube
    {
        get { return m_LastRunCube; }
        set { m_LastRunCube = value; }
    }

    //占领cube的颜色
    public BattleCube.ColorType cubeColor
    {
        get { return m_cubeColor; }
        set { m_cubeColor = value; }
    }

    //人的行走方向
    public Direction turnDir_ = Direction.NULL;
    public Direction turnDir { get { return turnDir_; } set { turnDir_ = value; } }
    

    //玩家所有占领地块
    public List<BattleCube> SeizedCubes()
    {
        // If the group has no list yet, an empty one is created and registered, so every later
        // call and AddSeizedCube work on that same shared list.
        if (CubesManager.Instance().m_groupSeizedCubes.ContainsKey(groupid))
        {
            return CubesManager.Instance().m_groupSeizedCubes[groupid];
        }
        else
        {

            List<BattleCube> cubesList = new List<BattleCube>(64 * 64);
            CubesManager.Instance().m_groupSeizedCubes.Add(groupid, cubesList);
            return cubesList;
        }
    }

    public void AddSeizedCube(BattleCube cube)
    {
        // Same lookup as SeizedCubes; for a new group the list is created already holding the
        // cube.
        if (CubesManager.Instance().m_groupSeizedCubes.ContainsKey(groupid))
        {
            CubesManager.Instance().m_groupSeizedCubes[groupid].Add(cube);
        }
        else
        {
            List<BattleCube> cubesList = new List<BattleCube>(64 * 64);
            cubesList.Add(cube);
            CubesManager.Instance().m_groupSeizedCubes.Add(groupid, cubesList);
        }
    }

    public class HeightTypeInfo
    {
        public BattleCube.HeightType height;
        public Vector3Int pos;

        public HeightTypeInfo(Vector3Int pos, BattleCube.HeightType height)
        {
            this.height = height;
            this.pos = pos;
        }
    }

    //记录玩家经过每个地块时设置的高度
    public Queue m_chHeightQuene = new Queue();
    public void AddCharacterClickHeight(BattleCube.HeightType heightType)
    {
        // Records the cell the character stands on now. Nothing is queued when the cube there is
        // already owned by this character.
        var chHeightInfo = new HeightTypeInfo(chesspos, heightType);
        if (CubesManager.Instance().GetCube(chHeightInfo.pos.x, chHeightInfo.pos.z).m_seizedCh != this)
        {
            m_chHeightQuene.Enqueue(chHeightInfo);
        }
    }


    public void Relive(Vector3Int relivechesspos)
    {
        //实际坐标 0-12700
        this.pos = relivechesspos * 100;
        // The turn point and its time both restart here, so the elapsed delta in StepOneFrame
        // starts at zero and the character stays at the spawn cell until game time advances.
        this.turnPos = this.pos;
        turnTime = GlobalData.LongData["GameBattle.now"];
        //cube坐标战斗关卡的真实坐标 0-127
        lastRunCube = CubesManager.Instance().GetCube(chesspos.x, chesspos.z);
    }

    public Vector3Int turnPos
    {
        get
        {
            return turnPos_;
        }
        set
        {
            turnPos_ = value;
        }
    }

    public long turnTime
    {
        get
        {
            return turnTime_;
        }
        set
        {
            turnTime_ = value;
        }
    }

    private Vector3Int pos_;
    public Vector3Int pos
    {
        get
        {
            return pos_;
        }
        set
        {
            pos_ = value;
            // Only x and z are clamped to 0..12700; y passes through unchanged.
            if (pos_.x < 0)
                pos_.x = 0;
            else if (pos_.x > 12700)
                pos_.x = 12700; //显示坐标少个格子距离

            if (pos_.z < 0)
                pos_.z = 0;
            else if (pos_.z > 12700)
                pos_.z = 12700;

            // chesspos_ is written only here, so the grid position stays consistent with every
            // assignment to pos.
            chesspos_.x = CubesManager.getChessPos(pos_.x);
            chesspos_.y = CubesManager.getChessPos(pos_.y);
            chesspos_.z = CubesManager.getChessPos(pos_.z);
        }
    }

    /// <summary>
    /// Applies the same 0..12700 clamp on x and z to a float vector, in place.
    /// </summary>
    private void EnsureBound100x(ref Vector3 vector)
    {
        if (vector.x < 0)
            vector.x = 0;
        else if (vector.x > 12700f)
            vector.x = 12700f; //显示坐标少个格子距离

        if (vector.z < 0)
            vector.z = 0;
        else if (vector.z > 12700f)
            vector.z = 12700f;
    }

    private Vector3Int chesspos_;
    public Vector3Int chesspos
    {
        get
        {
            return chesspos_;
        }
    }

    /// <summary>
    /// Uses reference equality across every route segment and skips segments whose cube list is
    /// null. Returns false for an empty route.
    /// </summary>
    public bool cubeInSeizingLine(BattleCube cube)
    {
        if (this.m_SeizingRoute != null)
        {
            for (int i = 0; i < this.m_SeizingRoute.Count; i++)
            {
                if (this.m_SeizingRoute[i].seizingCubes != null)
                {
                    for (int j = 0; j < this.m_SeizingRoute[i].seizingCubes.Count; j++)
                    {
                        if (cube == this.m_SeizingRoute[i].seizingCubes[j])
                        {
                            return true;
                        }
                    }

                }
            }
        }

        return false;
    }
    public void StepOneFrame()
    {
        // Elapsed game time since the last turn, in the units of "GameBattle.now".
        int delta = (int)(GlobalData.LongData["GameBattle.now"] - turnTime);
        Vector3Int direction = DirectionVector[(int)turnDir];
        // With delta 500 and an effective speed of 200, the move is direction*100000. Dividing by
        // 1000 gives 100, which is one cell at 1/100 per unit.
        Vector3Int deltaMov = direction * delta * (int)(Speed * m_speedRatio);
        // Integer division truncates toward zero, so tiny moves round to 0. Only x and z are
        // divided, because y is always 0.
        deltaMov.x /= 1000;
        deltaMov.z /= 1000;
        //人的坐标单位是1/100
        pos = turnPos + deltaMov;

        //处理队列 高度提升，其中地块状态不能是已占领状态
        if (this.m_chHeightQuene.Count > 0)
        {
            // Peek leaves the entry queued, so only the head is handled and it waits while the
            // character is still on its cell.
            HeightTypeInfo heightTypeInfo = (HeightTypeInfo)this.m_chHeightQuene.Peek();
            int chPosx = heightTypeInfo.pos.x;
            int chPosz = heightTypeInfo.pos.z;
            // The recorded cell is applied only once the character has moved off it.
            if (chPosx != this.chesspos.x || chPosz != this.chesspos.z)
            {
                BattleCube cube = CubesManager.Instance().GetCube(chPosx, chPosz);

                //只有行驶路线上的点才设置高度
                if (cubeInSeizingLine(cube))
                {
                    // The height is applied only to cubes on the current seizing route. Off-route
                    // entries are dropped below, so each handled entry is dequeued either way.
                    cube.ChangeSeizingHeight(heightTypeInfo.height);
                    this.m_chHeightQuene.Dequeue();

                }
                else
                {
                    this.m_chHeightQuene.Dequeue();
                }
            }
        }

        //划线
        CubesManager.Instance().DrawRunLineCubes(this);
    }
}
