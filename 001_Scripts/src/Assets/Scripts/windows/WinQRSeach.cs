/*
 * Shows a live feed from a back-facing camera when one exists and polls it for a QR code, passing
 * a numeric id to listeners once one is read. Start picks the camera, binds it to the RawImage and
 * starts CheckQRCode, which samples the current frame every m_delayTime seconds. OnClickBack stops
 * the camera and destroys the window, and CheckQRCode calls it after a successful broadcast.
 */
using Launcher;
using Model;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZXing;

public class WinQRSeach : MonoBehaviour {

    RawImage m_cameraTexture;
    WebCamTexture m_webCameraTexture;

    BarcodeReader m_barcodeRender = new BarcodeReader();
    /// <summary>
    /// Seconds between decode attempts, passed to CheckQRCode as its wait.
    /// </summary>
    private float m_delayTime = 3f;

    // Use this for initialization
    void Start () {
        m_cameraTexture = transform.Find("camera").GetComponent<RawImage>();

        Button back = transform.Find("UIs/rightBtn/back").GetComponent<Button>();
        back.onClick.AddListener(OnClickBack);

        WebCamDevice[] devices = WebCamTexture.devices;
        if (devices.Length == 0)
        {
            WindowManager.ShowTip("提示", "没有可用的摄像头，请检查是否已打开相机权限", 5f);
            return;
        }

        string deviceName = string.Empty;

        // The first camera that is not front-facing wins; if every device faces front, deviceName
        // stays empty and the first device is used.
        foreach (WebCamDevice device in devices)
        {
            if (!device.isFrontFacing)
            {
                deviceName = device.name;
                break;
            }
        }

        if (deviceName == string.Empty)
        {
            deviceName = devices[0].name;
        }

        m_webCameraTexture = new WebCamTexture(deviceName, 400, 300);
        m_cameraTexture.texture = m_webCameraTexture;

        m_webCameraTexture.Play();
        StartCoroutine(CheckQRCode(m_delayTime));
    }

    IEnumerator CheckQRCode(float delay)
    {
        while (true)
        {
            Color32[] m_colorData = m_webCameraTexture.GetPixels32();
            string s = QRCode.DecodeImage(m_colorData, m_webCameraTexture.width, m_webCameraTexture.height);
            if (s != null)
            {
                try
                {
                    // Drops the first four characters and parses the rest as a long, so "abcd123"
                    // yields 123; a shorter string or a non-numeric remainder throws into the
                    // catch, which shows the raw text while the loop keeps scanning.
                    string idstr = s.Substring(4);
                    long id = long.Parse(idstr);

                    Messenger.Broadcast<long>("EVENT_QRSEACH_RESULT", id);
                    OnClickBack();
                    // Destroy takes effect at the end of the frame, so this break is still reached
                    // and ends the coroutine.
                    break;
                }
                catch
                {
                    WindowManager.ShowTip("提示", "扫码结果：" + s, 3f);
                }
            }

            yield return new WaitForSeconds(delay);
        }
    }

    void OnClickBack()
    {
        if (m_webCameraTexture != null) m_webCameraTexture.Stop();
        Destroy(gameObject);
    }
}
