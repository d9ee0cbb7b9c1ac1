/*
 * Lays out two on-screen controls from saved PlayerPrefs positions, and lets the player save or
 * reset them. Save writes both current positions and closes the window. Restore moves both
 * controls back to the defaults without saving them.
 */
using UnityEngine;
using UnityEngine.UI;
public class SetUp : Window
{
    WidgetDictionary wigdic;
    RectTransform conArrowTran;
    RectTransform skillTran;
    /// <summary>
    /// Fetched in Awake so Start can look up both transforms.
    /// </summary>
    void Awake()
    {
        wigdic = this.gameObject.GetComponent<WidgetDictionary>();
    }
    void Start()
    {
        conArrowTran = wigdic.GetComponent<RectTransform>("leftdown");
        skillTran = wigdic.GetComponent<RectTransform>("skillbtn");
        // The second arguments are the defaults used when no position is saved. The skill button
        // keeps z at 0.
        conArrowTran.localPosition = new Vector3(PlayerPrefs.GetFloat("customX", -394), PlayerPrefs.GetFloat("customY", -151), PlayerPrefs.GetFloat("customZ", 0));
        skillTran.localPosition = new Vector3(PlayerPrefs.GetFloat("custom_skillX", 394), PlayerPrefs.GetFloat("custom_skillY", -151), 0);
        wigdic.GetComponent<Button>("close").onClick.AddListener(CloseOnClick);
        wigdic.GetComponent<Button>("save").onClick.AddListener(SaveOnClick);
        wigdic.GetComponent<Button>("restore").onClick.AddListener(RestoreOnClick);
    }
    void CloseOnClick()
    {
        Destroy(this.gameObject);
    }
    void SaveOnClick()
    {
        PlayerPrefs.SetFloat("customX", conArrowTran.localPosition.x);
        PlayerPrefs.SetFloat("customY", conArrowTran.localPosition.y);
        PlayerPrefs.SetFloat("customZ", conArrowTran.localPosition.z);
        PlayerPrefs.SetFloat("custom_skillX", skillTran.localPosition.x);
        PlayerPrefs.SetFloat("custom_skillY", skillTran.localPosition.y);
        Destroy(this.gameObject);
    }
    void RestoreOnClick()
    {
        // Same defaults as the PlayerPrefs fallbacks in Start.
        conArrowTran.localPosition = new Vector3(-394, -151, 0);
        skillTran.localPosition = new Vector3(394, -151, 0);
    }
}
