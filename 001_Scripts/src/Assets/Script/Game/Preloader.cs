/*
 * Opens each cached .dat resource file except game.dat from the persistent data folder, one at a
 * time, in the order Updater.cachedVersion lists them. startLoading runs the coroutine. On the
 * first file that fails, the cached resources are removed and a message box offers a retry, whose
 * buttons send checkVersion to this object. When every file opens, the progress label, bar and
 * effect are destroyed.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// 从persistentDataPath载入资源文件
public class Preloader : MonoBehaviour
{
    [SerializeField] private Text progressLabel;
    [SerializeField] private Image progressBar;

    [SerializeField] private GameObject progressBarEffect;

    void Start()
    {

    }

    public void startLoading()
    {
        this.StartCoroutine(loadingRes());
    }

    public IEnumerator loadingRes()
    {
        JALVAVEL.Logger.LogFormat("开始加载资源文件...");
        string lastfile = string.Empty;
        foreach (ResInfo res in Updater.cachedVersion.files)
        {
            string path = res.path;
            if (!path.EndsWith(".dat"))
                continue;
            if (path == "game.dat")
                continue;

            // The path becomes a file URI so WWW can read it, and lastfile keeps that URL for the
            // error message.
            using (WWW www = new WWW(new Uri(Path.Combine(Application.persistentDataPath, path)).AbsoluteUri))
            {
                lastfile = www.url;
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    MessageBox.ShowMessageBox("错误", www.error, MessageBox.ButtonType.MB_OK, false);
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null)
                        bundle.Unload(true);
                    parseConfigCompleted(false, lastfile);
                    yield break;
                }
            }
        }

        parseConfigCompleted(true, lastfile);
    }

    private void parseConfigCompleted(bool succeeded, string file)
    {
        if (succeeded)
        {
            JALVAVEL.Logger.Log("加载资源完毕");
            forwardToLogin(true);
        }
        else
        {
            Updater.removeCachedResources();
            MessageBox mb = MessageBox.ShowMessageBox("错误", "加载配置文件出错，请点击确定重试。" + file, MessageBox.ButtonType.MB_OK, false);
            // OK and Cancel both lead to the same retry.
            mb.SetButtonMessage(MessageBox.ButtonID.IDOK, this.gameObject, "checkVersion");
            mb.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, this.gameObject, "checkVersion");
        }
    }

    private void forwardToLogin(bool ok)
    {
        Destroy(this.progressLabel.gameObject);
        Destroy(this.progressBar.gameObject);
        Destroy(this.progressBarEffect);
    }

    private void showProgress(string message, float percent)
    {
        progressBar.gameObject.SetActive(percent > 0);
        progressBarEffect.SetActive(percent > 0);
        // message is a format string that takes a whole percentage; for example, 0.456 shows 45.
        // The bar and effect are hidden at 0.
        progressLabel.text = string.Format(message, (int)(percent * 100));
        progressBar.fillAmount = percent;
    }

    
}
