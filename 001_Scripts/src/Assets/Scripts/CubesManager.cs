/*
 * Each BattleCube wraps one instantiated grid tile and tracks who owns it (m_seizedCh), who is
 * claiming it (m_seizingCh), its state, color and height. The color and height setters only mark
 * m_needFresh. ChangeHeight applies the visuals: material, scale, parent container by height and
 * state, and looping LeanTween bobbing for tall cubes being claimed. SeizingCube moves a cube into
 * the claiming or owned state. RecoverSeizingCube and ClearCube roll it back, and the CleanDie
 * methods do this for a dead character. Neighbors are found lazily and only inside the same
 * m_markIndex; parent and h hold per-search data for path finding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using JALVAVEL;

namespace Battle
{
    public class BattleCube
    {
        public static float animaTime = 0.3f;

        /// <summary>
        /// Values 0 and 1 are the two checkerboard ground shades. Player colors start at 2, and
        /// ChangeHeight and ChangeDiffrentColor rely on that offset.
        /// </summary>
        public enum ColorType
        {
            GroundLight = 0,
            GroundDark = 1,
            Color1 = 2,
            Color2 = 3,
            Color3 = 4,
            Color4 = 5,
            Color5 = 6,
            Color6 = 7,
            Color7 = 8,
            Color8 = 9,
            Color9 = 10,
        }

        public enum CubeState
        {
            Cube_Idle = 0, //空闲   
            Cube_Seized = 1, //定格
            Cube_Seizing = 2, //定格中
        };

        /// <summary>
        /// The order matters: ShowWaveHeight compares heights with &gt;=, and ChangeDiffrentColor
        /// splits at value 5 (Height3).
        /// </summary>
        public enum HeightType
        {
            Ground = 0,  //地面
            Brush = 1,   //灌木
            Height0 = 2,//已占领的底部地块
            Height1 = 3,
            Height2 = 4,
            Height3 = 5,
            Height4 = 6,
        }

        public BattleCube parent;
        private bool adjecent_calced;
        /// <summary>
        /// Manhattan distance to the current search target, written by GreedBestFirstSearch. It is
        /// not reset by Clear unless Clear is called.
        /// </summary>
        public int h;
        private BattleCube.ColorType color_;
        public bool m_needFresh;
        private BattleCube.HeightType height_;
        private MeshRenderer render;
        public Transform tran;
        public Character m_seizedCh;//当前占领地panel的ch
        public BattleCube.HeightType m_seizedHeight;
        public BattleCube.HeightType m_seizingHeight;
        public Character m_seizingCh;//正在占领地panel
        public GameObject gameObj;
        private List<BattleCube> adjecent_ = new List<BattleCube>();//相邻cube
        /// <summary>
        /// 0 means unmarked. getNeighbors only links cubes whose index matches this one.
        /// </summary>
        public int m_markIndex;//默认为0，值是MarkInfo中索引
        public BattleCube m_markParent;
        private bool show_ = true;
        public BattleCube.CubeState currCubeState;
        public DropItem m_dropItem;
        public float seizedScore;//占领道具加的积分
        public int dirZ = 0;
        public short tryDir = 0;
        public Vector3Int pos;
        /// <summary>
        /// Tweens started on this cube, kept so CancelAllTween can stop them before the next height
        /// change.
        /// </summary>
        private List<LTDescr> tweens = new List<LTDescr>();
        /// <summary>
        /// When set, the next ChangeHeight reparents while keeping world position and delays the
        /// ground color. The cube then sinks or rises from where it was instead of jumping.
        /// </summary>
        private bool needSlowMoveAni;
        /// <summary>
        /// Makes the next DelayChangeHeight wait exactly animaTime instead of a random delay.
        /// </summary>
        private bool recoverWalkWave;
        public BattleCube(Vector3Int pos)
        {
            if (gameObj == null)
            {
                this.pos = pos;
                //地块实例化
                gameObj = UnityEngine.Object.Instantiate(CubesManager.TempleteCube, new Vector3(pos.x, 0, pos.z), Quaternion.identity);
                this.render = gameObj.GetComponent<MeshRenderer>();
                this.tran = gameObj.transform;
                this.height = BattleCube.HeightType.Ground;

                // Checkerboard: cells whose x and z share parity get material 1, the others
                // material 0. The same rule is used by ClearCube and ChangeDiffrentColor.
                if (pos.x % 2 == pos.z % 2)
                {
                    this.render.material = CubesManager.cubeMaterialArray[1];
                }
                else
                {
                    this.render.material = CubesManager.cubeMaterialArray[0];
                }
                // The cube is new, so currCubeState is Cube_Idle. ChangeHeight then uses the 0.9
                // scale and the ground container.
                this.ChangeHeight(this.height);
                gameObj.name = string.Format("Cube{0}_{1}", pos.x, pos.z);
                gameObj.SetActive(true);
            }
        }

        public List<BattleCube> adjecent
        {
            get
            {
                // Cached after the first access. Clear resets the flag so the next search
                // recomputes neighbors, for example after mark indices change.
                if (!this.adjecent_calced)
                {
                   this. getNeighbors();
                }
                return this.adjecent_;
            }
        }

        private void getNeighbors()
        {
         
            // The flag must be set before the Adds below, because they go through the adjecent
            // property and would otherwise re-enter getNeighbors.
            this.adjecent_calced = true;
            this.adjecent_.Clear();
            var cubeManager = CubesManager.Instance();
            // Order of checks is +z, -z, +x, -x. A null result (no cube) or a different mark index
            // is skipped.
            var b = cubeManager.GetCube(this.pos.x, this.pos.z + 1);
            if (b != null && b.m_markIndex == m_markIndex)
            {
                this.adjecent.Add(b);
            }   
            b = cubeManager.GetCube(this.pos.x, this.pos.z - 1);
            if (b != null && b.m_markIndex == m_markIndex)
            {
                this.adjecent.Add(b);
            }
            b = cubeManager.GetCube(this.pos.x + 1, this.pos.z);
            if (b != null && b.m_markIndex == m_markIndex)
            {
                this.adjecent.Add(b);
            }
            b = cubeManager.GetCube(this.pos.x - 1, this.pos.z);
            if (b != null && b.m_markIndex == m_markIndex)
            {
                this.adjecent.Add(b);
            }
        }

        /// <summary>
        /// Resets the per-search fields only. Ownership, color and height are left alone.
        /// </summary>
        public void Clear()
        {
            this.parent = null;
            this.h = 0;
            this.adjecent_calced = false;
        }

        //地块颜色
        public BattleCube.ColorType color
        {
            get
            {
                return this.color_;
            }
            set
            {
                // Only a real change sets m_needFresh, so assigning the same color does not
                // trigger a refresh.
                if (this.color_ != value)
                {
                    this.color_ = value;
                    this.m_needFresh = true;
                }
            }
        }

        void CancelAllTween()
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                // Only live tweens still bound to this transform are cancelled. The list is
                // emptied regardless.
                if (tweens[i].trans == tran && tweens[i].toggle)
                {
                    LeanTween.cancel(tweens[i].uniqueId);
                }
            }
            tweens.Clear();
        }

        public BattleCube.HeightType height
        {
            get
            {
                return this.height_;
            }
            set
            {
                if (this.height_ !=value)
                {
                    this.height_ = value;
                    this.m_needFresh = true;
                }
            }
        }

        public void DelayChangeHeight()
        {
            // A random delay of 0 to 0.5 s staggers cubes returning to y = 0. After a walk wave
            // the delay is exactly animaTime instead.
            float delay = UnityEngine.Random.Range(0f,0.5f);
            if (recoverWalkWave)
            {
                delay = animaTime;//行走海浪下沉后回去正常高度
                recoverWalkWave = false;
            }
            // BattleCube is a plain class, so the coroutine runs on the CubesManager instance.
            CubesManager.Instance().StartCoroutine(this.ChangeHeightOnTime(delay));
        }

        private IEnumerator ChangeHeightOnTime(float time)
        {
            // With cube animation switched off, the duration is near zero and the cube reaches y =
            // 0 on the first frame.
            if (!CubesManager.Switches["CubeAnim"])
            {
                time = 0.00001f;
            }
            float totaltime = 0f;
            Vector3 startPos = this.gameObj.transform.localPosition;
            Vector3 targetPos = new Vector3(startPos.x, 0, startPos.z);
            // totaltime is capped at time, so the last Lerp factor is exactly 1 and the cube ends
            // at y = 0.
            while (totaltime < time)
            {
                totaltime += Time.deltaTime;
                if (totaltime>time)
                {
                    totaltime = time;
                }
                if (this.gameObj != null)
                {
                    this.gameObj.transform.localPosition =  Vector3.Lerp(startPos, targetPos, totaltime/time);
                }
                yield return 1;
            }
            // Ground colors were skipped in ChangeHeight during a slow move. They are applied
            // here, once the cube has settled.
            if (this.height == BattleCube.HeightType.Ground) {
                this.ChangeDiffrentColor(this.height);
            }
        }

        public bool show
        {
            get
            {
                return this.show_;
            }
            set
            {
                // Hiding parks the tile under ContainerDisabled. Showing reruns ChangeHeight,
                // which reparents it to the container for its height.
                show_ = value;
                if (value)
                {
                    this.gameObj.SetActive(true);
                    this.ChangeHeight(this.height_);
                }
                else
                {
                    this.gameObj.SetActive(false);
                    this.tran.SetParent(CubesManager.ContainerDisabled);
                }
            }
        }

        public void ChangeHeight(BattleCube.HeightType height)
        {

            if (!CubesManager.Switches["CubeAnim"])
            {
                this.needSlowMoveAni = false;
            }
            var cubeManager = CubesManager.Instance();
            CancelAllTween();
            if (this.currCubeState != BattleCube.CubeState.Cube_Seized && this.currCubeState != BattleCube.CubeState.Cube_Idle)
            {
                // A cube being claimed is full width (1). Owned and idle cubes use 0.9, which
                // leaves a visible gap between tiles.
                tran.localScale = new Vector3(1, 4, 1);
            }
            else
            {
                tran.localScale = new Vector3(0.9f, 4, 0.9f);
            }

            
            // Color is applied now unless the cube is slowly sinking to ground. In that case
            // ChangeHeightOnTime applies it after the move.
            if (height != BattleCube.HeightType.Ground || !this.needSlowMoveAni)
            {
                this.ChangeDiffrentColor(height);
            }
           
            switch (height)
            {
                case BattleCube.HeightType.Ground:
                    if (this.needSlowMoveAni)
                    {
                        // SetParent without false keeps the world position, so the cube starts
                        // where it was. With false it takes its local position under the new
                        // container at once.
                        this.tran.SetParent(CubesManager.ContainerGround);
                    }
                    else
                    {
                        this.tran.SetParent(CubesManager.ContainerGround,false);
                    }
                    break;
                case BattleCube.HeightType.Brush:
                    this.tran.SetParent(CubesManager.ContainerBrush,false);
                    break;
                // Height0 uses the brush container as well.
                case BattleCube.HeightType.Height0:
                    this.tran.SetParent(CubesManager.ContainerBrush, false);
                    break;
                case BattleCube.HeightType.Height1:
                    if (this.needSlowMoveAni)
                    {
                        this.tran.SetParent(CubesManager.ContainerHeight1);
                    }
                    else
                    {
                        this.tran.SetParent(CubesManager.ContainerHeight1, false);
                    }
                    break;
                case BattleCube.HeightType.Height2:
                    if (this.needSlowMoveAni)
                    {
                        this.tran.SetParent(CubesManager.ContainerHeight2);
                    }
                    else
                    {
                        this.tran.SetParent(CubesManager.ContainerHeight2, false);
                    }
                    break;
                case BattleCube.HeightType.Height3:
                    // A claiming Height3 cube bobs in a standalone container. setOnCompleteOnStart
                    // runs the callback at once and setRepeat(-1) repeats it every 1 s, each time
                    // moving down to -1.3 and then settling at -1.
                    if (this.currCubeState == BattleCube.CubeState.Cube_Seizing)
                    {
                        this.tran.SetParent(CubesManager.ContainerStandAloneHeight3, false);
                        this.tweens.Add(LeanTween.delayedCall(this.gameObj, 1f, () =>
                        {
                            this.tweens.Add(LeanTween.moveLocalY(this.gameObj, -1.3f, 0.47f).setEase(LeanTweenType.easeOutCirc));
                            this.tweens.Add(LeanTween.moveLocalY(this.gameObj, -1f, 0.03f).setDelay(0.47f));
                            this.tweens.Add(LeanTween.moveLocalY(this.gameObj, -1f, 0.5f).setDelay(0.5f));
                        }).setOnCompleteOnStart(true).setRepeat(-1));
                    }
                    else if (this.currCubeState == BattleCube.CubeState.Cube_Seized)
                    {
                        // Two containers per player color: ((color-2)*2 + (height-5)). Color1 (2)
                        // at Height3 (5) is 0, Color1 at Height4 is 1, and Color2 at Height3 is 2.
                        this.tran.SetParent(CubesManager.ContainerColorsSplit[((int)this.color-2)*2+((int)height-5)]);
                    }
                    break;
                case BattleCube.HeightType.Height4:
                    // Same bobbing as Height3, between -0.75 and -0.1.
                    if (this.currCubeState == BattleCube.CubeState.Cube_Seizing)
                    {
                        this.tran.SetParent(CubesManager.ContainerStandAloneHeight4, false);
                        this.tweens.Add(LeanTween.delayedCall(this.gameObj, 1f, () =>
                        {
                            this.tweens.Add(LeanTween.moveLocalY(this.gameObj, -0.75f, 0.47f).setEase(LeanTweenType.easeOutCirc));
                            this.tweens.Add(LeanTween.moveLocalY(this.gameObj, -0.1f, 0.03f).setDelay(0.47f));
                            this.tweens.Add(LeanTween.moveLocalY(this.gameObj, -0.1f, 0.5f).setDelay(0.5f));
                        }).setOnCompleteOnStart(true).setRepeat(-1));
                    }
                    else if (this.currCubeState == BattleCube.CubeState.Cube_Seized)
                    {
                        this.tran.SetParent(CubesManager.ContainerColorsSplit[((int)this.color - 2) * 2 + ((int)height - 5)]);
                    }
                    break;
                default:
                    break;

            }
            // Compares the stored height with the requested one, so a drop item moves only when
            // they differ.
            if (this.height !=height && m_dropItem!=null)
            {
                m_dropItem.ChangeY(height);
            }
            this.m_needFresh = false;
            needSlowMoveAni = false;
            // A cube left above or below y = 0 by a tween or a kept world position is eased back
            // to 0 after a delay.
            if (this.tran.localPosition.y != 0)
            {
                this.DelayChangeHeight();
            }
        }

        public void ChangeDiffrentColor(BattleCube.HeightType height)
        {
            // Heights below Height3 use the color+9 material when owned with a player color, so
            // Color1 (2) maps to 11. Unowned ground first resets its checkerboard shade.
            if ((int)height < 5)
            {
                int matIndex = 0;
                if ((int)this.color > 1 && currCubeState == BattleCube.CubeState.Cube_Seized)
                {
                    matIndex = (int)this.color + 9;
                }
                else
                {
                    if ((int)height == 0)
                    {
                        if (pos.x % 2 == pos.z % 2)
                        {
                            this.color = BattleCube.ColorType.GroundDark;
                        }
                        else
                        {
                            this.color = BattleCube.ColorType.GroundLight;
                        }
                    }
                    matIndex = (int)this.color;
                }
                this.render.material = CubesManager.cubeMaterialArray[matIndex];

            }
            else
            {
                // Height3 and Height4 use the material at the color index directly.
                this.render.material = CubesManager.cubeMaterialArray[(int)this.color];
            }
        }

        public void SeizingCube(Character ch, BattleCube.HeightType m_heightType, BattleCube.CubeState m_cubeSate,float score=0)
        {
            // A claim is recorded in the character's last route segment, and that segment's list
            // is created on the first cube. With no segment the error is logged and the cube is
            // left unchanged.
            if (m_cubeSate == BattleCube.CubeState.Cube_Seizing)
            {

                if (ch.m_SeizingRoute.Count > 0)
                {
                    CubeRouteInfo routeinfo = ch.m_SeizingRoute[ch.m_SeizingRoute.Count - 1];
                    if (routeinfo.seizingCubes == null)
                    {
                        List<BattleCube> firstCubes = new List<BattleCube>();
                        firstCubes.Add(this);
                        routeinfo.seizingCubes = firstCubes;
                    }
                    else
                    {
                        routeinfo.seizingCubes.Add(this);
                    }
                }
                else
                {
                    JALVAVEL.Logger.LogErrorFormat("路线出错，m_SeizingRoute.count = 0, userid:{0}, cubepos:{1}", ch.roleId, pos);
                    return;
                }
               
            }

            if (m_cubeSate == BattleCube.CubeState.Cube_Seizing)
            {
                this.m_seizingCh = ch;
                this.currCubeState = m_cubeSate;
                // Claiming a cube this character already owns keeps its color and height and
                // copies the owned height into m_seizingHeight.
                if (m_seizedCh != ch)
                {
                    this.color = ch.cubeColor;
                    this.height = m_heightType;
                    this.m_seizingHeight = m_heightType;
                }
                else
                {
                    this.m_seizingHeight = m_seizedHeight;
                }
            }
            else if (m_cubeSate == BattleCube.CubeState.Cube_Seized)
            {
                // Becoming owned ends any mark membership and any pending claim.
                m_markIndex = 0;
                this.m_markParent =null;
                this.m_seizingCh = null;

                if (m_dropItem != null )
                {
                    // A drop item is picked up only when it is flagged rectAutoPick; otherwise it
                    // stays on the cube.
                    if (m_dropItem.rectAutoPick)
                    {
                        m_dropItem.pickUpItem(ch);
                        m_dropItem = null;
                    }
                } 
               
                if (this.m_seizedCh != ch)
                {
                    if (this.m_seizedCh != null)
                    {
                        // The previous owner is notified with the score this cube had given it,
                        // before ownership passes to ch.
                        Messenger.Broadcast<float, Character>("Battle_UnRect_Cube",this.seizedScore, this.m_seizedCh);
                    }
                   
                    this.m_seizedCh = ch;
                }
                this.seizedScore = score;
                this.m_seizedHeight = m_heightType;
                this.currCubeState = m_cubeSate;
                this.color = ch.cubeColor;
                this.height = m_heightType;
                // Set explicitly, because the color and height setters flag a refresh only when
                // their value changes.
                this.m_needFresh = true;
            }
        }

        public void ChangeSeizingHeight(BattleCube.HeightType m_height)
        {
            this.m_seizingHeight = m_height;
            this.height = m_height;
        }

        /// <summary>
        /// Ends a claim: the cube goes back to its owner's color and owned height, or to idle
        /// ground if it has no owner.
        /// </summary>
        public void RecoverSeizingCube()
        {
            this.m_seizingCh = null;
            if (this.m_seizedCh != null)
            {
                this.currCubeState = BattleCube.CubeState.Cube_Seized;
                this.color = this.m_seizedCh.cubeColor;
                this.height = this.m_seizedHeight;
            }
            else
            {
                this.ClearCube();
            }
        }

        /// <summary>
        /// Resets to an unowned, idle, checkerboard ground cube. seizedScore and m_seizingCh are
        /// not touched.
        /// </summary>
        public void ClearCube()
        {
            this.m_seizedCh = null;
            if (this.pos.x % 2 == this.pos.z % 2)
            {
                this.color = BattleCube.ColorType.GroundDark;
            }
            else
            {
                this.color = BattleCube.ColorType.GroundLight;
            }
            this.currCubeState = BattleCube.CubeState.Cube_Idle;
            this.height = BattleCube.HeightType.Ground;
        }

       //每个玩家死亡时调用，对于处于定格状态下的地块若为占领方则回退到定格前状态
        public void CleanDieChSeizingCubes(Character ch)
        {
            if (this.currCubeState == BattleCube.CubeState.Cube_Seizing)
            {
                // Ownership by the dead character is dropped first, so the recovery below falls
                // through to ClearCube.
                if (this.m_seizedCh == ch)
                {
                    this.m_seizedCh = null;
                }

                // The claim is undone only when the dead character is the one claiming (matched by
                // roleId) or nobody is.
                if (this.m_seizingCh == null || this.m_seizingCh.roleId == ch.roleId)
                {
                    this.RecoverSeizingCube();
                }
            }
        }

        //每个玩家死亡时调用，对于处于已占领有色地块若为占领方直接变回非占领方
        public void CleanDieChSeizedCubes(Character ch)
        {
            if (this.currCubeState == BattleCube.CubeState.Cube_Seized)
            {
                if (this.m_seizedCh == ch)
                {
                    //广播消息
                    Messenger.Broadcast<float, Character>("Battle_UnRect_Cube", this.seizedScore, this.m_seizedCh);
                    // Set before ClearCube so the coming ChangeHeight sinks the cube visibly to
                    // ground.
                    this.needSlowMoveAni = true;
                    this.ClearCube();
                }
            } else if (this.currCubeState == BattleCube.CubeState.Cube_Seizing)
            {
                this.CleanDieChSeizingCubes(ch);
            }
        }

        public void ShowWaveHeight(BattleCube.HeightType waveheight)
        {
            
            // Only owned cubes at or above the wave height take part, using the enum order: a
            // Height4 cube joins a Height2 wave, a Height1 cube does not.
            if (this.m_seizedCh!=null && this.m_seizedHeight >= waveheight)
            {
               
                float delaytime = 0;
                switch (waveheight)
                {
                    case BattleCube.HeightType.Height1:
                        // At or below world y -2, the cube takes the wave container's local
                        // placement. Otherwise it keeps its world position.
                        if (tran.position.y<=-2)
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight1,false);
                        }else
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight1);
                        }
                        break;

                    case BattleCube.HeightType.Height2:
                        if (tran.position.y <= -2)
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight2, false);
                        }
                        else
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight2);
                        }
                        break;
                    case BattleCube.HeightType.Height3:
                        if (tran.position.y <= -2)
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight3, false);
                        }
                        else
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight3);
                        }
                        break;

                    case BattleCube.HeightType.Height4:
                        if (tran.position.y <= -2)
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight4, false);
                        }
                        else
                        {
                            this.tran.SetParent(CubesManager.WalkWaveHeight4);
                        }
                        break;
                }

                // delaytime stays 0, so this tweens local y to 0 and repeats once. Duration is
                // animaTime*wave/6: Height2 (4) gives 0.3*4/6 = 0.2 s.
                LTDescr tween = LeanTween.moveLocalY(this.gameObj,delaytime,(animaTime*(int)waveheight/6)).setEase(LeanTweenType.linear).setRepeat(1);
                this.tweens.Add(tween);
            }
        }

        public void RecoverWaveHeight()
        {
            if (m_seizedCh != null)
            {
                // Only sets flags. The next ChangeHeight on this cube then reparents slowly and
                // waits animaTime before easing back to y = 0.
                recoverWalkWave = true;
                needSlowMoveAni = true;
                m_needFresh = true;
            }
        }
    }
}
