/*
 * Binds one character's data to a reusable name-label object. SetName writes the username. In
 * group battles it also tints the name by team colour. In group and single battles it fills the
 * experience bar with level and progress, then places the bar one frame later to the left of the
 * name. CleanName drops the character, hides the label and clears isUsing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Battle;
using static Character;

//类名
public class RoleNameDate {

    //角色对应的数据
    public ExternalCharacter ch;
    //角色显示ui位置
    public GameObject nameObj;
    /// <summary>
    /// True from SetName until CleanName.
    /// </summary>
    public bool isUsing;
    public float m_lastExpValue;

    /// <summary>
    /// 实例化改对象
    /// </summary>
    /// <param name="ch">对应的数据</param>
    /// <param name="go">对应的展示go</param>
    public RoleNameDate(ExternalCharacter ch, GameObject go) {
        nameObj = go;
        SetName(ch);
    }
    //  为数据赋值
    public void SetName(ExternalCharacter ch) {
        this.ch = ch;                   //设置ch值
        // Only three cube colours get a tint; any other colour leaves the text colour as it was.
        if(GameBattle.battleType == BattleType.Group) {
            Text nameTran = nameObj.transform.Find("name").GetComponent<Text>(); 
            if(ch.cubeColor == BattleCube.ColorType.Color3) {
                nameTran.color = new Color32(253, 245, 113, 255);
            } else if(ch.cubeColor == BattleCube.ColorType.Color6) {
                nameTran.color = new Color32(88, 229, 253, 255);
            } else if(ch.cubeColor == BattleCube.ColorType.Color8) {
                nameTran.color = new Color32(255, 167, 255, 255);
            }
        }
        nameObj.transform.Find("name").GetComponent<Text>().text = ch.username;

        nameObj.SetActive(true);    //激活展示

        // Experience display only runs in group and single battles; in other modes the expbg child
        // is left untouched.
        if(GameBattle.battleType == BattleType.Group || GameBattle.battleType == BattleType.Single) {
            SetExpSlider();
            GameBattle.Instance.StartCoroutine( setExpPos() );
        }

        isUsing = true;             //设置状态
    }

    public IEnumerator setExpPos()
    {
        // Waits until the end of the frame before reading the name's width. nameObj may have been
        // destroyed by then, which the next check handles.
        yield return new WaitForEndOfFrame();
        if( !nameObj )
            yield break;
        Transform exTran = nameObj.transform.Find("expbg");

        // Puts the bar 20 units past the left half-width of the name. A name 100 wide gives x =
        // -20 - 50 = -70.
        float x = -20 - nameObj.transform.Find("name").GetComponent<RectTransform>().sizeDelta.x / 2f;

        exTran.GetComponent<RectTransform>().anchoredPosition = new Vector2( x, 0 );

        exTran.gameObject.SetActive(true);
    }

    public void SetExpSlider()
    {
        Transform expTran = nameObj.transform.Find("expbg");
        expTran.Find("explevel").GetComponent<Text>().text = ch.XpLevel.ToString();
        m_lastExpValue = ch.XpValue;
        if(ch.XpLevel < Config.XpGemLevel.maxLevel) {
            // Fill is progress within the current level. With thresholds 100 for this level and
            // 250 for the next and XpValue 160, fill is (160 - 100) / 150 = 0.4. At max level the
            // bar shows empty.
            float maxsub = Config.XpGemLevel.Configs[ch.XpLevel + 1].exp - Config.XpGemLevel.Configs[ch.XpLevel].exp;
            expTran.Find("exp").GetComponent<Image>().fillAmount = (ch.XpValue - Config.XpGemLevel.Configs[ch.XpLevel].exp) / maxsub;
        } else {
            expTran.Find("exp").GetComponent<Image>().fillAmount = 0;
        }
    }

    public void CleanName() {
        ch = null;
        nameObj.SetActive(false);
        isUsing = false;
    }

}
