/*
 * Builds the board as a row-major BattleCube array over several frames, then turns character
 * movement into routes, enclosed land and kills while keeping per-group land lists in step.
 * InitChessPlane loads materials, creates the height containers and starts CreateCubes. The
 * callback runs only once CubesArray is filled, and GetCube returns null before that.
 * DrawRunLineCubes walks each move cell by cell through EnterCube. EnterCube either extends the
 * route or, back on group land, calls RectRouteCubes to flood-fill the enclosed cells and pass
 * them with the route to SeizeCubes. Update confines visibility and refresh work to a square
 * around MyRole, and outcomes go out as Messenger broadcasts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// 棋盘: 128x128 个地块, 角色走过的路线, 圈地, 各组的领地
    /// 规则:
    ///   角色走出本组领地后, 经过的地块成为他的路线(Cube_Seizing);
    ///   路线回到本组领地时, 路线和它与领地围住的地块都被占领(Cube_Seized);
    ///   别组的角色走到某人的路线上, 路线的主人被杀, 他的路线恢复原状.
    /// </summary>
    public class CubesManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy only when the destroyed component is still the
        /// registered one, so an older instance's teardown cannot wipe a newer one.
        /// </summary>
        private static CubesManager m_instance;

        /// <summary>
        /// Returns null before any instance has woken up or after the registered one is destroyed.
        /// </summary>
        public static CubesManager Instance()
        {
            return m_instance;
        }

        //地块模板(Battle预制体中的 "TempleteCube", 带MeshRenderer)
        public static GameObject TempleteCube;
        //0 chesslight, 1 chessdark, 2-10 cubeColor1-9, 11-19 cubeColor1_2-9_2(已占领的低地块)
        public static Material[] cubeMaterialArray = new Material[20];

        /// <summary>
        /// ShowWalkWave reads the "WalkWave" entry with the indexer, so that key must be present in
        /// GameBattle.Switches.
        /// </summary>
        public static Dictionary<string, bool> Switches
        {
            get { return GameBattle.Switches; }
        }

        #region 地块容器, 容器的高度就是地块的高度
        public static Transform ContainerGround;
        public static Transform ContainerBrush;
        public static Transform ContainerDisabled;
        public static Transform ContainerHeight1;
        public static Transform ContainerHeight2;
        public static Transform ContainerStandAloneHeight3;
        public static Transform ContainerStandAloneHeight4;
        public static Transform WalkWaveHeight1;
        public static Transform WalkWaveHeight2;
        public static Transform WalkWaveHeight3;
        public static Transform WalkWaveHeight4;
        //已占领的高地块按颜色和高度分开: ((color-2)*2 + (height-Height3))
        public static Transform[] ContainerColorsSplit = new Transform[18];
        #endregion

        //行走波浪的半径(格子)
        const int WalkWaveRadius = 3;
        //出生领地的半径(5x5)
        const int StartCubesRadius = 2;

        /// <summary>
        /// Row-major: cell (x, z) lives at z * CUBES_PER_ROW + x. Stays null until CreateCubes has
        /// built every cube.
        /// </summary>
        public BattleCube[] CubesArray;
        //每组占领的地块, key为groupid(个人战为roleid)
        public Dictionary<long, List<BattleCube>> m_groupSeizedCubes = new Dictionary<long, List<BattleCube>>();
        /// <summary>
        /// Read by IsFreeArea so that a respawn square is not placed over another living character.
        /// </summary>
        public List<Character> Characters = new List<Character>();
        /// <summary>
        /// Centre of the visible square. While it is null no visibility pass runs, and until one
        /// has run, Update refreshes dirty cubes across the whole board.
        /// </summary>
        public Character MyRole;
        //追帧时不刷新地块表现
        public bool m_UpdateCubes = true;

        /// <summary>
        /// Per roleId, the cubes lowered by that character's last wave, kept so the next call can
        /// restore them before lowering new ones.
        /// </summary>
        private Dictionary<long, List<BattleCube>> m_walkWaveCubes = new Dictionary<long, List<BattleCube>>();
        //当前显示的区域
        private bool m_hasVisibleArea;
        /// <summary>
        /// Centre and half-size last applied by UpdateCubeVisibility. Update compares them with
        /// MyRole and CameraFollow.zonesize to decide when to recompute.
        /// </summary>
        private Vector3Int m_visibleCenter;
        private int m_visibleZone;

        void Awake()
        {
            m_instance = this;
        }

        void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        /// <summary>
        /// Adds half a cell before flooring, so 149 gives 1, 150 gives 2, and -60 gives -1 because
        /// (-60 + 50) / 100 = -0.1 floors to -1.
        /// </summary>
        public static int getChessPos(int pos)
        {
            //坐标单位1/100格, 四舍五入到格子
            return Mathf.FloorToInt((pos + 50) / 100f);
        }

        /// <summary>
        /// Input is already in cells. Mathf.RoundToInt sends exact halves to the even neighbour, so
        /// 2.5 gives 2 while the int overload maps 250 to 3.
        /// </summary>
        public static int getChessPos(float pos)
        {
            return Mathf.RoundToInt(pos);
        }

        /// <summary>
        /// Off-board coordinates give null, which callers such as SeizeStartCubes and ShowWalkWave
        /// rely on to clip their squares at the board edge.
        /// </summary>
        public BattleCube GetCube(int x, int z)
        {
            if (CubesArray == null || x < 0 || z < 0 || x >= Constants.CUBES_PER_ROW || z >= Constants.CUBES_PER_ROW)
            {
                return null;
            }
            return CubesArray[z * Constants.CUBES_PER_ROW + x];
        }

        #region 创建棋盘
        /// <summary>
        /// Every asset key read below must exist in assets or the dictionary indexer throws; a
        /// value of another type is stored as null by the as cast.
        /// </summary>
        public void InitChessPlane(GameObject battle, Dictionary<string, UnityEngine.Object> assets, Action callback)
        {
            cubeMaterialArray[(int)BattleCube.ColorType.GroundLight] = assets["chesslight"] as Material;
            cubeMaterialArray[(int)BattleCube.ColorType.GroundDark] = assets["chessdark"] as Material;
            // cubeColor i goes to slot i + 1 and its _2 variant to slot i + 10, so i = 1 fills
            // slots 2 and 11 and i = 9 fills slots 10 and 19.
            for (int i = 1; i <= 9; i++)
            {
                cubeMaterialArray[i + 1] = assets["cubeColor" + i] as Material;
                cubeMaterialArray[i + 10] = assets["cubeColor" + i + "_2"] as Material;
            }

            //引导按 "MainGame/Battle/Main Camera" 找相机
            battle.name = "Battle";
            // battle needs a child named "TempleteCube"; otherwise Find returns null and reading
            // gameObject fails.
            TempleteCube = battle.transform.Find("TempleteCube").gameObject;

            Transform root = new GameObject("Cubes").transform;
            root.SetParent(battle.transform, false);
            //地块高4, 容器的y使地块顶面在各自的高度
            ContainerGround = CreateContainer(root, "Ground", -2f);
            ContainerBrush = CreateContainer(root, "Brush", -1.9f);
            ContainerHeight1 = CreateContainer(root, "Height1", -1.4f);
            ContainerHeight2 = CreateContainer(root, "Height2", -1f);
            ContainerStandAloneHeight3 = CreateContainer(root, "StandAloneHeight3", -0.5f);
            ContainerStandAloneHeight4 = CreateContainer(root, "StandAloneHeight4", -0.1f);
            // Each WalkWave container sits one level below its matching height: WalkWaveHeight1
            // shares the Brush offset, WalkWaveHeight2 that of Height1, WalkWaveHeight3 that of
            // Height2, and WalkWaveHeight4 that of StandAloneHeight3.
            WalkWaveHeight1 = CreateContainer(root, "WalkWaveHeight1", -1.9f);
            WalkWaveHeight2 = CreateContainer(root, "WalkWaveHeight2", -1.4f);
            WalkWaveHeight3 = CreateContainer(root, "WalkWaveHeight3", -1f);
            WalkWaveHeight4 = CreateContainer(root, "WalkWaveHeight4", -0.5f);
            for (int i = 0; i < ContainerColorsSplit.Length; i++)
            {
                // Even slots are height 3 at -0.5 and odd slots are height 4 at -0.1. For example,
                // slot 5 is named "Color3_Height4", matching the index formula for cubeColor3
                // (material slot 4) at height 4: (4 - 2) * 2 + 1.
                ContainerColorsSplit[i] = CreateContainer(root, string.Format("Color{0}_Height{1}", i / 2 + 1, i % 2 + 3), i % 2 == 0 ? -0.5f : -0.1f);
            }
            // Deactivating the parent hides every cube placed under it without changing the cubes
            // themselves.
            ContainerDisabled = CreateContainer(root, "Disabled", 0);
            ContainerDisabled.gameObject.SetActive(false);

            // Clearing m_hasVisibleArea makes the next visibility pass test every cube instead of
            // diffing against the old square.
            m_groupSeizedCubes.Clear();
            Characters.Clear();
            MyRole = null;
            m_hasVisibleArea = false;

            // Returns before the board exists; callback fires from the coroutine after the last
            // row, several frames later.
            StartCoroutine(CreateCubes(callback));
        }

        Transform CreateContainer(Transform root, string name, float y)
        {
            Transform tran = new GameObject(name).transform;
            tran.SetParent(root, false);
            tran.localPosition = new Vector3(0, y, 0);
            return tran;
        }

        //分几帧创建地块
        IEnumerator CreateCubes(Action callback)
        {
            // Builds into a local array and yields after every 16th row (z = 15, 31, ...), so each
            // frame creates at most 16 rows of cubes.
            int count = Constants.CUBES_PER_ROW;
            BattleCube[] cubes = new BattleCube[count * count];
            for (int z = 0; z < count; z++)
            {
                for (int x = 0; x < count; x++)
                {
                    cubes[z * count + x] = new BattleCube(new Vector3Int(x, 0, z));
                }
                if (z % 16 == 15)
                {
                    yield return null;
                }
            }
            // Published only when complete, so GetCube and Update keep treating the board as
            // absent while rows are still being created.
            CubesArray = cubes;
            if (callback != null)
            {
                callback();
            }
        }
        #endregion

        void Update()
        {
            if (CubesArray == null)
            {
                return;
            }
            // Recomputes when no square has been applied yet, when MyRole has moved to another
            // cell, or when the camera zone size changed. Movement within a cell does not trigger
            // it.
            if (MyRole != null && (!m_hasVisibleArea || MyRole.chesspos.x != m_visibleCenter.x || MyRole.chesspos.z != m_visibleCenter.z || CameraFollow.zonesize != m_visibleZone))
            {
                UpdateCubeVisibility(false);
            }
            // The visibility step above still runs when m_UpdateCubes is off; only the dirty-cube
            // refresh below is skipped.
            if (!m_UpdateCubes)
            {
                return;
            }
            //刷新有变化的地块
            int minx = 0, minz = 0, maxx = Constants.CUBES_PER_ROW - 1, maxz = Constants.CUBES_PER_ROW - 1;
            if (m_hasVisibleArea)
            {
                GetArea(m_visibleCenter, m_visibleZone, out minx, out minz, out maxx, out maxz);
            }
            for (int z = minz; z <= maxz; z++)
            {
                for (int x = minx; x <= maxx; x++)
                {
                    BattleCube cube = CubesArray[z * Constants.CUBES_PER_ROW + x];
                    // Only cubes flagged m_needFresh and currently shown are redrawn, by
                    // reapplying their current height. Hidden dirty cubes wait until they come
                    // into view.
                    if (cube.m_needFresh && cube.show)
                    {
                        cube.ChangeHeight(cube.height);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the square of side 2 * zone + 1 around center to the board; for example, center
        /// (1, 1) with zone 5 gives x and z from 0 to 6.
        /// </summary>
        void GetArea(Vector3Int center, int zone, out int minx, out int minz, out int maxx, out int maxz)
        {
            minx = Mathf.Max(0, center.x - zone);
            minz = Mathf.Max(0, center.z - zone);
            maxx = Mathf.Min(Constants.CUBES_PER_ROW - 1, center.x + zone);
            maxz = Mathf.Min(Constants.CUBES_PER_ROW - 1, center.z + zone);
        }

        //只显示主角周围可视范围内的地块
        public void UpdateCubeVisibility(bool force)
        {
            if (MyRole == null || CubesArray == null)
            {
                return;
            }
            Vector3Int center = MyRole.chesspos;
            int zone = CameraFollow.zonesize;
            int minx, minz, maxx, maxz;
            GetArea(center, zone, out minx, out minz, out maxx, out maxz);

            // A forced or first pass tests every cube on the board against the new square.
            if (force || !m_hasVisibleArea)
            {
                for (int i = 0; i < CubesArray.Length; i++)
                {
                    BattleCube cube = CubesArray[i];
                    bool inside = cube.pos.x >= minx && cube.pos.x <= maxx && cube.pos.z >= minz && cube.pos.z <= maxz;
                    // Here and below, show is assigned only when its value actually changes.
                    if (cube.show != inside)
                    {
                        cube.show = inside;
                    }
                }
            }
            else
            {
                // Diffing pass: hide cells of the old square that lie outside the new one, then
                // show every cell of the new one. Moving from x = 10 to 11 with zone 5 hides
                // column 5 and shows column 16; the other columns already match.
                int ominx, ominz, omaxx, omaxz;
                GetArea(m_visibleCenter, m_visibleZone, out ominx, out ominz, out omaxx, out omaxz);
                for (int z = ominz; z <= omaxz; z++)
                {
                    for (int x = ominx; x <= omaxx; x++)
                    {
                        if (x < minx || x > maxx || z < minz || z > maxz)
                        {
                            BattleCube cube = CubesArray[z * Constants.CUBES_PER_ROW + x];
                            if (cube.show)
                            {
                                cube.show = false;
                            }
                        }
                    }
                }
                for (int z = minz; z <= maxz; z++)
                {
                    for (int x = minx; x <= maxx; x++)
                    {
                        BattleCube cube = CubesArray[z * Constants.CUBES_PER_ROW + x];
                        if (!cube.show)
                        {
                            cube.show = true;
                        }
                    }
                }
            }
            // Recorded after applying, so the next Update compares against the square that was
            // actually applied.
            m_hasVisibleArea = true;
            m_visibleCenter = center;
            m_visibleZone = zone;
        }

        //角色周围已占领的地块下沉, 离角色越远越浅
        public void ShowWalkWave(Character ch, Vector3Int chesspos)
        {
            if (CubesArray == null || !Switches["WalkWave"])
            {
                return;
            }
            List<BattleCube> waveCubes;
            // One list per roleId, created on first use and reused afterwards.
            if (!m_walkWaveCubes.TryGetValue(ch.roleId, out waveCubes))
            {
                waveCubes = new List<BattleCube>();
                m_walkWaveCubes.Add(ch.roleId, waveCubes);
            }
            // Past the switch check, the previous wave is restored first, so a call for a dead or
            // distant character only lifts its old wave.
            for (int i = 0; i < waveCubes.Count; i++)
            {
                waveCubes[i].RecoverWaveHeight();
            }
            waveCubes.Clear();

            if (ch.curState == Character.CharacterState.DEAD)
            {
                return;
            }
            // Characters more than zonesize cells from MyRole on either axis get no wave; with
            // MyRole null this check is skipped.
            if (MyRole != null && (Mathf.Abs(chesspos.x - MyRole.chesspos.x) > CameraFollow.zonesize || Mathf.Abs(chesspos.z - MyRole.chesspos.z) > CameraFollow.zonesize))
            {
                return;
            }
            for (int dz = -WalkWaveRadius; dz <= WalkWaveRadius; dz++)
            {
                for (int dx = -WalkWaveRadius; dx <= WalkWaveRadius; dx++)
                {
                    BattleCube cube = GetCube(chesspos.x + dx, chesspos.z + dz);
                    // Only shown, seized cubes with an owner sink; open ground and route cubes
                    // keep their height.
                    if (cube == null || !cube.show || cube.m_seizedCh == null || cube.currCubeState != BattleCube.CubeState.Cube_Seized)
                    {
                        continue;
                    }
                    // Chebyshev distance, so the wave covers a 7x7 square: a cube at dx = 2, dz =
                    // -1 is at distance 2 and gets Height1 + 2.
                    int distance = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dz));
                    cube.ShowWaveHeight(BattleCube.HeightType.Height1 + distance);
                    waveCubes.Add(cube);
                }
            }
        }

        #region 领地
        /// <summary>
        /// Compares groupid, so land seized by any teammate counts as the character's own.
        /// </summary>
        static bool IsGroupCube(Character ch, BattleCube cube)
        {
            return cube.currCubeState == BattleCube.CubeState.Cube_Seized && cube.m_seizedCh != null && cube.m_seizedCh.groupid == ch.groupid;
        }

        //正被别人圈的地块
        static bool IsOtherSeizing(Character ch, BattleCube cube)
        {
            return cube.currCubeState == BattleCube.CubeState.Cube_Seizing && cube.m_seizingCh != null && cube.m_seizingCh != ch;
        }

        //出生点周围5x5的地块成为领地
        public void InitPlayerStartCubes(Character ch)
        {
            // A character at (3, 0) covers x 1..5 and z -2..2; GetCube drops the off-board rows,
            // leaving a 5x3 block.
            SeizeStartCubes(ch, ch.chesspos.x - StartCubesRadius, ch.chesspos.z - StartCubesRadius, ch.chesspos.x + StartCubesRadius, ch.chesspos.z + StartCubesRadius);
        }

        //矩形范围内的地块成为领地(不得分)
        public void SeizeStartCubes(Character ch, int minx, int minz, int maxx, int maxz)
        {
            List<BattleCube> list = new List<BattleCube>();
            for (int z = minz; z <= maxz; z++)
            {
                for (int x = minx; x <= maxx; x++)
                {
                    BattleCube cube = GetCube(x, z);
                    // Cells on another character's route are left out so that route stays intact.
                    if (cube != null && !IsOtherSeizing(ch, cube))
                    {
                        list.Add(cube);
                    }
                }
            }
            SeizeCubes(ch, list, BattleCube.HeightType.Height1, 0);
            CombineShadow();
            Messenger.Broadcast("EVENT_REFRESH_PLAYERINFO");
        }

        //地块成为ch所在组的领地, 从原来的组中移除
        void SeizeCubes(Character ch, List<BattleCube> list, BattleCube.HeightType height, float score)
        {
            // Losses are gathered per old groupid and removed from those groups' lists in one pass
            // after the loop.
            Dictionary<long, HashSet<BattleCube>> lost = new Dictionary<long, HashSet<BattleCube>>();
            for (int i = 0; i < list.Count; i++)
            {
                BattleCube cube = list[i];
                // Must be read before SeizingCube below overwrites the cube's owner.
                Character old = cube.m_seizedCh;
                bool own = old != null && old.groupid == ch.groupid;
                if (old != null && !own)
                {
                    HashSet<BattleCube> set;
                    if (!lost.TryGetValue(old.groupid, out set))
                    {
                        set = new HashSet<BattleCube>();
                        lost.Add(old.groupid, set);
                    }
                    set.Add(cube);
                }
                cube.SeizingCube(ch, height, BattleCube.CubeState.Cube_Seized, score);
                // Cubes already held by ch's group are re-seized at the new height but not passed
                // to AddSeizedCube again.
                if (!own)
                {
                    ch.AddSeizedCube(cube);
                }
            }
            foreach (var item in lost)
            {
                List<BattleCube> cubes;
                if (m_groupSeizedCubes.TryGetValue(item.Key, out cubes))
                {
                    HashSet<BattleCube> set = item.Value;
                    // HashSet lookup keeps each group's removal linear in the length of its list.
                    cubes.RemoveAll(c => set.Contains(c));
                }
            }
        }

        //圈地的高度为路线上地块高度的平均值, ratio为每块地的分数(平均高度)
        public static BattleCube.HeightType GetRectCubesHeight(List<BattleCube> list, out float ratio)
        {
            // A null or empty list gives Height1 with ratio 0.
            ratio = 0;
            if (list == null || list.Count == 0)
            {
                return BattleCube.HeightType.Height1;
            }
            float sum = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Route cubes use the height they are being seized at; anything below Height0
                // counts as Height0.
                BattleCube.HeightType height = list[i].currCubeState == BattleCube.CubeState.Cube_Seizing ? list[i].m_seizingHeight : list[i].height;
                if (height < BattleCube.HeightType.Height0)
                {
                    height = BattleCube.HeightType.Height0;
                }
                sum += height - BattleCube.HeightType.Height0;
            }
            ratio = sum / list.Count;
            // Example: offsets 1, 1 and 3 give ratio 5/3 ≈ 1.67, rounded to level 2 and returned
            // as Height0 + 2. The level is capped at Height4.
            int level = Mathf.Clamp(Mathf.RoundToInt(ratio), 0, BattleCube.HeightType.Height4 - BattleCube.HeightType.Height0);
            return BattleCube.HeightType.Height0 + level;
        }

        //ch的路线上仍由他占领中的地块
        static List<BattleCube> GetRouteCubes(Character ch)
        {
            // Flattens all segments, keeping only cubes still in Seizing state for ch and dropping
            // repeats. Cubes reset since they were drawn are skipped.
            List<BattleCube> route = new List<BattleCube>();
            for (int i = 0; i < ch.m_SeizingRoute.Count; i++)
            {
                List<BattleCube> cubes = ch.m_SeizingRoute[i].seizingCubes;
                if (cubes == null)
                {
                    continue;
                }
                for (int j = 0; j < cubes.Count; j++)
                {
                    if (cubes[j].currCubeState == BattleCube.CubeState.Cube_Seizing && cubes[j].m_seizingCh == ch && !route.Contains(cubes[j]))
                    {
                        route.Add(cubes[j]);
                    }
                }
            }
            return route;
        }

        //路线回到领地: 路线和被围住的地块成为领地
        void RectRouteCubes(Character ch)
        {
            List<BattleCube> route = GetRouteCubes(ch);
            // Segments are cleared even when no live route cubes remain, so a stale route cannot
            // trigger enclosure again.
            ch.m_SeizingRoute.Clear();
            if (route.Count == 0)
            {
                return;
            }

            // Enclosure is computed before SeizeCubes, so the walls are ch's land as it was plus
            // the route. Enclosed cells never overlap the route because route cells are walls.
            List<BattleCube> seize = new List<BattleCube>(route);
            seize.AddRange(FindEnclosedCubes(ch, route));

            float ratio;
            // Height and per-cube score come from the route alone, not from the enclosed cells.
            BattleCube.HeightType height = GetRectCubesHeight(route, out ratio);
            SeizeCubes(ch, seize, height, ratio * ch.ScoreRatio);
            CombineShadow();

            // The count covers route and enclosed cells together.
            Messenger.Broadcast<float, int, Character>("Battle_Rect_Cubes", ratio, seize.Count, ch);
            Messenger.Broadcast("EVENT_REFRESH_PLAYERINFO");
        }

        //领地和路线围住的地块: 把领地和路线当墙, 标记其余地块的连通域, 碰不到边界的连通域就是被围住的
        List<BattleCube> FindEnclosedCubes(Character ch, List<BattleCube> route)
        {
            // Walls are ch.SeizedCubes plus the route.
            List<BattleCube> walls = new List<BattleCube>(ch.SeizedCubes());
            walls.AddRange(route);

            //包围盒外扩一格, 盒子外的地块一定没被围住
            int minx = Constants.CUBES_PER_ROW, minz = Constants.CUBES_PER_ROW, maxx = -1, maxz = -1;
            for (int i = 0; i < walls.Count; i++)
            {
                Vector3Int p = walls[i].pos;
                minx = Mathf.Min(minx, p.x);
                minz = Mathf.Min(minz, p.z);
                maxx = Mathf.Max(maxx, p.x);
                maxz = Mathf.Max(maxz, p.z);
            }
            // Growing the box by one cell leaves a free ring around the walls unless clamped at
            // the board edge. Cells on that edge then count as border too, so land closed off only
            // by the board edge is never enclosed.
            minx = Mathf.Max(0, minx - 1);
            minz = Mathf.Max(0, minz - 1);
            maxx = Mathf.Min(Constants.CUBES_PER_ROW - 1, maxx + 1);
            maxz = Mathf.Min(Constants.CUBES_PER_ROW - 1, maxz + 1);

            int width = maxx - minx + 1;
            int depth = maxz - minz + 1;
            // Local wall grid indexed (z - minz) * width + (x - minx).
            bool[] wall = new bool[width * depth];
            for (int i = 0; i < walls.Count; i++)
            {
                wall[(walls[i].pos.z - minz) * width + walls[i].pos.x - minx] = true;
            }

            List<BattleCube> enclosed = new List<BattleCube>();
            List<BattleCube> marked = new List<BattleCube>();
            Queue<BattleCube> open = new Queue<BattleCube>();
            // An m_markIndex of 0 means unvisited, so region numbers start at 1; every cube marked
            // here is reset to 0 afterwards.
            int markIndex = 0;
            for (int z = minz; z <= maxz; z++)
            {
                for (int x = minx; x <= maxx; x++)
                {
                    BattleCube start = GetCube(x, z);
                    // Skips walls and cells already reached by an earlier region's fill.
                    if (wall[(z - minz) * width + x - minx] || start.m_markIndex != 0)
                    {
                        continue;
                    }
                    //新的连通域
                    MarkInfo mark = new MarkInfo(++markIndex, start);
                    List<BattleCube> region = new List<BattleCube>();
                    bool touchBorder = false;
                    start.m_markIndex = mark.markIndex;
                    start.m_markParent = null;
                    open.Enqueue(start);
                    // Breadth-first fill through the DirectionVector neighbours, never leaving the
                    // box or crossing walls. A cube is marked when queued, so none is queued
                    // twice.
                    while (open.Count > 0)
                    {
                        BattleCube cube = open.Dequeue();
                        region.Add(cube);
                        mark.tailCube = cube;
                        // Any region cell on the box edge means the region reaches outside, so it
                        // is not enclosed.
                        if (cube.pos.x == minx || cube.pos.x == maxx || cube.pos.z == minz || cube.pos.z == maxz)
                        {
                            touchBorder = true;
                        }
                        for (int d = 0; d < Character.DirectionVector.Length; d++)
                        {
                            int nx = cube.pos.x + Character.DirectionVector[d].x;
                            int nz = cube.pos.z + Character.DirectionVector[d].z;
                            if (nx < minx || nx > maxx || nz < minz || nz > maxz || wall[(nz - minz) * width + nx - minx])
                            {
                                continue;
                            }
                            BattleCube next = GetCube(nx, nz);
                            if (next.m_markIndex != 0)
                            {
                                continue;
                            }
                            next.m_markIndex = mark.markIndex;
                            next.m_markParent = cube;
                            open.Enqueue(next);
                        }
                    }
                    marked.AddRange(region);
                    // Example: a wall ring around a 2x2 hole yields an outer region touching the
                    // edge plus the 2x2 region, whose 4 cubes are returned.
                    if (!touchBorder)
                    {
                        for (int i = 0; i < region.Count; i++)
                        {
                            //别人正在圈的地块留给他
                            if (!IsOtherSeizing(ch, region[i]))
                            {
                                enclosed.Add(region[i]);
                            }
                        }
                    }
                }
            }
            //清除标记
            for (int i = 0; i < marked.Count; i++)
            {
                // Resetting every marked cube restores the all-zero marks the next call expects.
                marked[i].m_markIndex = 0;
                marked[i].m_markParent = null;
            }
            return enclosed;
        }
        #endregion

        #region 路线
        //每帧角色移动后调用: 处理角色从上一个地块到当前地块经过的每个地块
        public void DrawRunLineCubes(Character ch)
        {
            // An off-board position, or the same cube as last time, does nothing.
            BattleCube cube = GetCube(ch.chesspos.x, ch.chesspos.z);
            if (cube == null || cube == ch.lastRunCube)
            {
                return;
            }
            // No previous cube (lastRunCube is null): enter the current one directly with no path
            // to walk.
            if (ch.lastRunCube == null)
            {
                ch.lastRunCube = cube;
                EnterCube(ch, cube);
                return;
            }
            WalkCubes(ch, ch.lastRunCube.pos, cube.pos);
        }

        //从from走到to(不含from), 逐格处理, 冲刺等一帧走多格时路线也连续
        void WalkCubes(Character ch, Vector3Int from, Vector3Int to)
        {
            Vector3Int p = from;
            // Steps x first, then z, one cell at a time: (2, 5) to (4, 7) visits (3, 5), (4, 5),
            // (4, 6), (4, 7). With both ends on the board, every step stays on it.
            while (p.x != to.x || p.z != to.z)
            {
                if (p.x != to.x)
                {
                    p.x += to.x > p.x ? 1 : -1;
                }
                else
                {
                    p.z += to.z > p.z ? 1 : -1;
                }
                BattleCube next = GetCube(p.x, p.z);
                // Updated before EnterCube, so lastRunCube is the cube being processed if the walk
                // stops there.
                ch.lastRunCube = next;
                EnterCube(ch, next);
                // Stops at the first step after which ch is dead, leaving the rest of the path
                // unvisited.
                if (ch.curState == Character.CharacterState.DEAD)
                {
                    return;
                }
            }
        }

        //角色走上一个地块
        void EnterCube(Character ch, BattleCube cube)
        {
            //撞到别组的路线, 路线的主人被杀
            Character owner = cube.m_seizingCh;
            // Kills only when the route belongs to a living character of another group. A
            // teammate's route cube raises no kill and falls through, so SeizingCube is called on
            // it for ch.
            if (IsOtherSeizing(ch, cube) && owner.groupid != ch.groupid && owner.curState != Character.CharacterState.DEAD)
            {
                Messenger.Broadcast<Character, Character>("Battle_Kill_Character", ch, owner);
            }

            // Move events go out for every cell entered, including one that triggers enclosure.
            Messenger.Broadcast<Character, BattleCube>("Battle_Character_Move", ch, cube);
            Messenger.Broadcast<long, Vector3Int>("EVENT_MYROLE_MOVEOVER_CUBE", ch.roleId, cube.pos);

            // Back on group land with a route pending, enclosure runs; on group land with no
            // route, nothing more happens.
            if (IsGroupCube(ch, cube))
            {
                //回到领地, 圈地
                if (ch.m_SeizingRoute.Count > 0)
                {
                    RectRouteCubes(ch);
                }
            }
            else if (!(cube.currCubeState == BattleCube.CubeState.Cube_Seizing && cube.m_seizingCh == ch))
            {
                //在领地外, 画路线
                if (ch.m_SeizingRoute.Count == 0)
                {
                    // An empty segment is added so the route count is non-zero and the next return
                    // to group land runs RectRouteCubes. Re-entering ch's own route cube skips
                    // this branch entirely.
                    ch.m_SeizingRoute.Add(new CubeRouteInfo());
                }
                cube.SeizingCube(ch, BattleCube.HeightType.Height1, BattleCube.CubeState.Cube_Seizing);
            }
        }

        //指令回到之前的位置时, 把角色的路线从oldChessPos恢复到chesspos; 恢复不了返回false
        public bool RecoverPlayerRoute(Character ch, Vector3Int chesspos, Vector3Int oldChessPos)
        {
            // Only straight moves along turnDir qualify; old (10, 4) to new (13, 5) differs on
            // both axes and fails.
            if (ch.turnDir == Character.Direction.NULL || (chesspos.x != oldChessPos.x && chesspos.z != oldChessPos.z))
            {
                return false;
            }
            BattleCube target = GetCube(chesspos.x, chesspos.z);
            if (target == null)
            {
                return false;
            }
            Vector3Int dir = Character.DirectionVector[(int)ch.turnDir];
            Vector3Int delta = chesspos - oldChessPos;
            int steps = Mathf.Abs(delta.x) + Mathf.Abs(delta.z);
            // Ahead along turnDir: with dir (1, 0, 0), old (10, 4) and new (13, 4), delta is 3 *
            // dir and the three cells are walked. A zero delta also matches and walks nothing.
            if (delta == dir * steps)
            {
                //还没走到: 补走
                WalkCubes(ch, oldChessPos, chesspos);
                return true;
            }
            // Anything other than straight ahead or straight back fails here.
            if (delta != dir * -steps)
            {
                return false;
            }

            //已经走过: 撤销走过的地块, 它们只能是路线的最后几块或本组领地
            CubeRouteInfo routeinfo = ch.m_SeizingRoute.Count > 0 ? ch.m_SeizingRoute[ch.m_SeizingRoute.Count - 1] : null;
            // Undo works on the last route segment only.
            List<BattleCube> tail = routeinfo != null && routeinfo.seizingCubes != null ? routeinfo.seizingCubes : new List<BattleCube>();
            int tailIndex = tail.Count - 1;
            List<BattleCube> undo = new List<BattleCube>();
            // Going back from (10, 4) to (7, 4) checks x = 10, 9 and 8, not the target. Each cell
            // must be the segment's current tail still being seized by ch, or group land. Nothing
            // changes unless all cells pass.
            for (int i = 0; i < steps; i++)
            {
                BattleCube cube = GetCube(oldChessPos.x - dir.x * i, oldChessPos.z - dir.z * i);
                if (tailIndex >= 0 && tail[tailIndex] == cube && cube.currCubeState == BattleCube.CubeState.Cube_Seizing && cube.m_seizingCh == ch)
                {
                    undo.Add(cube);
                    tailIndex--;
                }
                else if (!IsGroupCube(ch, cube))
                {
                    return false;
                }
            }
            // Matches consumed the tail from the end in order, so undo holds exactly its last
            // entries and removing from the end removes the same cubes.
            for (int i = 0; i < undo.Count; i++)
            {
                tail.RemoveAt(tail.Count - 1);
                undo[i].RecoverSeizingCube();
            }
            // A segment left empty is dropped.
            if (routeinfo != null && tail.Count == 0)
            {
                ch.m_SeizingRoute.Remove(routeinfo);
            }
            return true;
        }

        //角色死亡: 路线恢复原状, 需要时清除领地
        public void CleanBeKilledChCubes(Character ch)
        {
            // Every cube on the dead character's route is reset through CleanDieChSeizingCubes
            // before the route is cleared.
            for (int i = 0; i < ch.m_SeizingRoute.Count; i++)
            {
                List<BattleCube> cubes = ch.m_SeizingRoute[i].seizingCubes;
                if (cubes == null)
                {
                    continue;
                }
                for (int j = 0; j < cubes.Count; j++)
                {
                    cubes[j].CleanDieChSeizingCubes(ch);
                }
            }
            ch.m_SeizingRoute.Clear();

            if (ch.ClearCubesOnDie)
            {
                List<BattleCube> seized = ch.SeizedCubes();
                List<BattleCube> cubes = new List<BattleCube>(seized);
                for (int i = 0; i < cubes.Count; i++)
                {
                    Character owner = cubes[i].m_seizedCh;
                    // A cube is cleared only if its current owner also has ClearCubesOnDie.
                    if (owner != null && owner.ClearCubesOnDie)
                    {
                        cubes[i].CleanDieChSeizedCubes(owner);
                    }
                }
                long groupid = ch.groupid;
                // The land list then keeps only cubes still owned by a member of ch's group.
                seized.RemoveAll(c => c.m_seizedCh == null || c.m_seizedCh.groupid != groupid);
                CombineShadow();
            }

            // Broadcast even when no land was cleared.
            Messenger.Broadcast<Character>("Battle_CleanBeKilledCubes", ch);
            Messenger.Broadcast("EVENT_REFRESH_PLAYERINFO");
        }

        //复活点: 团队战在本组领地上, 其他在一块没人占领的空地上
        public Vector3Int GetRelivePos(Character ch)
        {
            System.Random random = BattleRandom.GetRandom();
            // Group battles respawn on a random cube of ch's land that is in Seized state, if one
            // exists.
            if (GameBattle.battleType == BattleType.Group)
            {
                List<BattleCube> cubes = ch.SeizedCubes();
                List<BattleCube> free = cubes.FindAll(c => c.currCubeState == BattleCube.CubeState.Cube_Seized);
                if (free.Count > 0)
                {
                    return free[random.Next(free.Count)].pos;
                }
            }
            // margin 3, with Next's exclusive upper bound, gives centres 3 to CUBES_PER_ROW - 4,
            // so the 7x7 check square always fits the board.
            int margin = StartCubesRadius + 1;
            Vector3Int pos = Vector3Int.zero;
            for (int i = 0; i < 100; i++)
            {
                pos = new Vector3Int(random.Next(margin, Constants.CUBES_PER_ROW - margin), 0, random.Next(margin, Constants.CUBES_PER_ROW - margin));
                if (IsFreeArea(ch, pos, margin))
                {
                    break;
                }
            }
            // After 100 failed tries, the last random centre is returned anyway.
            return pos;
        }

        bool IsFreeArea(Character ch, Vector3Int center, int radius)
        {
            for (int z = center.z - radius; z <= center.z + radius; z++)
            {
                for (int x = center.x - radius; x <= center.x + radius; x++)
                {
                    BattleCube cube = GetCube(x, z);
                    // Every cell in the square must be unowned and Idle.
                    if (cube == null || cube.m_seizedCh != null || cube.currCubeState != BattleCube.CubeState.Cube_Idle)
                    {
                        return false;
                    }
                }
            }
            // No other living character may stand in the square, meaning within radius on both
            // axes.
            for (int i = 0; i < Characters.Count; i++)
            {
                Character other = Characters[i];
                if (other != ch && other.curState != Character.CharacterState.DEAD
                    && Mathf.Abs(other.chesspos.x - center.x) <= radius && Mathf.Abs(other.chesspos.z - center.z) <= radius)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        //合并地块阴影只是渲染优化(减少绘制), 不影响玩法, 这里不需要做
        public void CombineShadow()
        {
        }
    }
}
