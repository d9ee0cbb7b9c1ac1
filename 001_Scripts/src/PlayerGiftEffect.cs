/*
 * Shows each pending guard gift record as a popup for 2.5 seconds, one at a time, then destroys
 * its own object. Records are consumed from the front of the shared guardrecordlist until it is
 * empty.
 */
using Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerGiftEffect : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(PlayGiftEffect());
    }

    IEnumerator PlayGiftEffect()
    {
        User.Current.CurrentRole.recordvalue = 0;
        while (User.Current.CurrentRole.guardrecordlist.Count != 0)
        {
            yield return WindowManager.CreateWindow("guard", "effect"+ User.Current.CurrentRole.guardrecordlist[0].gifttype, typeof(MWindow), null, WindowManager.WindowLayer.IndependentUI, null);
            // For gift type 3 the window created above is found at IndependentUI/effect3.
            var go = GameObject.Find("IndependentUI/effect" + User.Current.CurrentRole.guardrecordlist[0].gifttype);
            go.transform.Find("Text").GetComponent<Text>().text = "收到了来自" + User.Current.CurrentRole.guardrecordlist[0].guardinfo.name +"的" + Config.GiftItem.GetItem(User.Current.CurrentRole.guardrecordlist[0].gifttype).name +"X "+ User.Current.CurrentRole.guardrecordlist[0].giftnum;
            User.Current.CurrentRole.guardrecordlist.Remove(User.Current.CurrentRole.guardrecordlist[0]);
            // Renaming frees that name, so the next record's lookup does not match this popup.
            go.name = "ondestory";
            yield return new WaitForSeconds(2.5f);
            Destroy(go);
        }
        Destroy(this.gameObject);
    }
}
