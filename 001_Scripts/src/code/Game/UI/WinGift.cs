/*
 * Shows a gift count as "X " plus giftnum on its Text child, renames the object to "gift", and
 * destroys it 2.5 seconds later.
 */
using Net;
using PBMessage;
using JALVAVEL;
using Config;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class CreatGiftNum : MonoBehaviour
{
    public long giftnum;

    // Use this for initialization
    void Start()
    {
        gameObject.name = "gift";
        transform.Find("Text").GetComponent<Text>().text = "X " + giftnum;
        Destroy(gameObject, 2.5f);
    }
}
