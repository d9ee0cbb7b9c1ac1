/*
 * Drives the startup update check on the loading screen. It reads the built-in version from
 * resources and any cached version record from persistent storage, then asks the update server for
 * the current app and resource versions. Depending on the reply, it prompts for a full app
 * download, downloads the changed resource files, or starts the game. Start waits for
 * WindowManager.Inited before calling checkVersion, because the flow shows message boxes. The
 * static serverVersion carries the server reply from checkUpdates into the download coroutines.
 * Failed downloads lead back to checkVersion, while a failed check still lets the player continue
 * into the game.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.UI;

using LitJson;

public class Updater : MWindow
{
	/// <summary>
	/// Parsed in Awake from the configs/version text asset. Its appVersion is always the one
	/// compared with the server; its resVersion is used only when there is no cached version.
	/// </summary>
	public static BundleVersion bundleVersion = null;

	private UnityEngine.UI.Text progressLabel;
	private UnityEngine.UI.Slider progressBar;
	private GameObject progressBarEffect = null;

	// config
	private string platform = "Android";
	private string currentServer = string.Empty;

	// Text with version
	private Text txtVersion;

	/// <summary>
	/// Loaded from checkversion.json in persistent storage. It stays as it was when the file is
	/// missing or does not parse, and it is reloaded after a resource update, because that file is
	/// downloaded last.
	/// </summary>
	public static ServerVersion cachedVersion = null;
	/// <summary>
	/// Set to null in Awake and whenever the server reply carries an error. Otherwise it holds the
	/// reply, whose files list is pruned in place down to the files still to download.
	/// </summary>
	public static ServerVersion serverVersion = null;

	public static Updater Instance;
	public Updater()
	{
	}
	private static Dialog.ClickCallback ys;
	/// <summary>
	/// Resolves the widgets and the built-in version before Start runs, so checkVersion can rely on
	/// txtVersion, progressLabel, progressBar and bundleVersion being set.
	/// </summary>
	void Awake()
	{
		ApiRequest.SendEvent("EnterUpdater","进入检查更新界面");
		Instance = this;

		serverVersion = null;

		JALVAVEL.Logger.Log("Updater.Awake");

		// The SDK channel is stored here because checkUpdates sends it as the channel query
		// parameter.
		Main.channel = Interface.Dispatch("GetSdkChannel");


		WidgetDic = gameObject.GetComponent<WidgetDictionary>();
		JALVAVEL.Logger.LogFormat("WidgetDic={0}",WidgetDic);
		progressLabel = WidgetDic.GetComponent<UnityEngine.UI.Text>("txt_progress");
		progressBar = WidgetDic.GetComponent<UnityEngine.UI.Slider>("bar_progress");
		txtVersion = WidgetDic.GetComponent<Text>("txt_version");

		JALVAVEL.Logger.Log("Updater.Awake-2");


		bundleVersion = JsonUtility.FromJson<BundleVersion>(Resources.Load<TextAsset>("configs/version").text);

		JALVAVEL.Logger.Log("Updater.Awake-3");


	}
	void OnDestroy()
	{
		Instance = null;
	}
	IEnumerator Start()
	{
		JALVAVEL.Logger.Log("Updater.Start");

		// Loading the cache before the check lets showVersion display the cached resource version
		// and lets checkUpdates compare against it.
		LoadCachedVersion();

		while (!WindowManager.Inited)
		{
			yield return null;
		}
		checkVersion();
	}
	private void LoadCachedVersion()
	{
		string path = Path.Combine(Application.persistentDataPath, "checkversion.json");
		// A missing or malformed file is only logged and leaves cachedVersion unchanged, so a
		// parse failure does not stop the update check.
		if (File.Exists(path))
		{
			string content = File.ReadAllText(path);
			try
			{
				cachedVersion = JsonMapper.ToObject<ServerVersion>(content);
				Debug.unityLogger.LogFormat(LogType.Log, "缓存版本: {0},{1}", cachedVersion.appVersion, cachedVersion.resVersion);
			} catch (Exception e) {
				Debug.unityLogger.LogFormat(LogType.Log, "cacheVersion is incorrect: {0}.", e.Message);
			}
		} else  {
			Debug.unityLogger.LogFormat(LogType.Log, "无缓存文件checkversion.json");
		}
	}

	/// <summary>
	/// Entry point for each round of checking, called again after a failed or completed download.
	/// It resets the version text and progress display, then starts a fresh checkUpdates coroutine.
	/// </summary>
	public void checkVersion()
	{
		JALVAVEL.Logger.LogFormat("txtVersion={0}",txtVersion);
		txtVersion.enabled = false;
		showProgress("检查更新...", 0.0f);
		Debug.unityLogger.LogFormat(LogType.Log, "内置版本: {0},  {1}", bundleVersion.appVersion, bundleVersion.resVersion);
		showVersion();

		Debug.unityLogger.LogFormat(LogType.Log, "缓存目录: {0}", Application.persistentDataPath);

		StartCoroutine(checkUpdates());
	}

	private void showVersion()
	{
		txtVersion.enabled = true;
		// The resource version shown prefers the cached one, which is the same version
		// checkUpdates compares with the server.
		txtVersion.text = string.Format("游戏版本：{0}   资源版本：{1}", bundleVersion.appVersion, cachedVersion == null ? bundleVersion.resVersion : cachedVersion.resVersion);
	}


	IEnumerator checkUpdates()
	{
		string[] servers = new string[] { "http://update-server.example:40000/update" };
		JALVAVEL.Logger.Log("检查更新...");
		string error = string.Empty;
		JALVAVEL.Logger.Log("检查更新2...");
		JALVAVEL.Logger.LogFormat("servers={0}", servers);
		JALVAVEL.Logger.LogFormat("servers.Length",  servers.Length);
		if (servers.Length > 0)
		{
			JALVAVEL.Logger.LogFormat("servers[0]={0}",  servers[0]);
		}
		// Servers are tried in order, but only a connection failure moves on to the next one. A
		// decoded reply ends the coroutine, and a parse or appURL error leaves the loop through
		// break.
		foreach (string server in servers) {
			JALVAVEL.Logger.LogFormat("check server {0}", server);
			string url = string.Format("{0}/checkupdates.php?channel={1}&platform={2}",
				server, WWW.EscapeURL(Main.channel), WWW.EscapeURL(platform));
			JALVAVEL.Logger.LogFormat("url={0}", url);
			WWW www = new WWW(url);
			Debug.unityLogger.LogFormat(LogType.Log, "连接更新服务器: {0}", www.url);

			{
				// The request gets about three seconds of game time; a request that is still
				// unfinished is treated as a connection failure below.
				float timeout = Time.time + 3f;
				while (Time.time < timeout && !www.isDone)
				{
					yield return 0;
				}
			}

			JALVAVEL.Logger.Log("www return");
			// An unfinished request, an error or an empty body all count as a failed connection.
			// The text is kept in error for the final message box in case no later server
			// succeeds.
			if (!www.isDone || !string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text)) {
				error = "网络连接失败。" + www.error;
				www.Dispose();
			} else {
				try {
					JALVAVEL.Logger.LogFormat("www.text={0}", www.text);
					serverVersion = JsonMapper.ToObject<ServerVersion>(www.text);
					www.Dispose();
					JALVAVEL.Logger.Log("decode version ok");


					// A server-side error text is shown to the player as is, and the check ends
					// here.
					if (serverVersion.error != null)
					{
						MessageBox.ShowMessageBox("提示", serverVersion.error);
						serverVersion = null;
						yield break;
					}

					Debug.unityLogger.LogFormat(LogType.Log, "服务器版本: {0}, {1}", serverVersion.appVersion, serverVersion.resVersion);

					// System.Version compares component by component, so 1.10.0 counts as newer
					// than 1.9.0. A string that is not a valid version throws and lands in the
					// catch below.
					if (new Version(bundleVersion.appVersion) < new Version(serverVersion.appVersion))
					{
						if (string.IsNullOrEmpty(serverVersion.appURL))
						{
							error = "更新地址 (appURL) 错误。";
							break;
						}

						MessageBox box = MessageBox.ShowMessageBox("有新版本", string.Format("游戏版本需要更新 ({0})，请点击确定开始更新。", serverVersion.appVersion));
						box.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(DownLoadApp));
						box.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, Application.Quit);
						yield break;
					} else if (new Version(cachedVersion == null ? bundleVersion.resVersion : cachedVersion.resVersion) < new Version(serverVersion.resVersion) && serverVersion.files.Count > 0) {
						// Walking backwards lets RemoveAt drop entries without skipping the
						// element that slides into the removed slot.
						for (int i = serverVersion.files.Count-1; i >= 0; --i)
						{
							ResInfo res = serverVersion.files[i];
							string path = string.Format("{0}/{1}", Application.persistentDataPath, res.path);
							if (File.Exists(path))
							{
								UnityEngine.Debug.LogFormat("check file {0}", path);
								long fsize = new FileInfo(path).Length;
								string fhash = JALVAVEL.Tools.GetMD5HashFromFile(path);
								UnityEngine.Debug.LogFormat("path: {0}, size: {1}/{2}, hash: {3}/{4}", res.path, fsize, res.size, fhash, res.hash);
								// A file already on disk with the same size and MD5 hash is
								// dropped from the download list; a present file that differs
								// stays in it.
								if (fsize == res.size && fhash == res.hash)
								{
									// same file, ignore it
									serverVersion.files.RemoveAt(i);
								}
							}
							else if (res.path.StartsWith("sound.") && res.path != "sound.paomaqu")
							{
								// do not download the sound.
								serverVersion.files.RemoveAt(i);
							}
						}

						// If every file matched, the game starts directly, and checkversion.json
						// is not rewritten.
						if (serverVersion.files.Count > 0)
						{
							ApiRequest.SendEvent("UpdateStart","更新开始");
							// The version record is appended last, so it is written only after
							// every other file has downloaded and passed its check. Its null hash
							// exempts it from verification in DownloadRes.
							serverVersion.files.Add(new ResInfo("checkversion.json", 0, null));

							currentServer = server;
							MessageBox box = MessageBox.ShowMessageBox("资源更新", string.Format("检查到游戏资源更新 ({0})，请点击确定按钮开始更新。", serverVersion.resVersion));
							box.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(()=> { DownloadRes(); }));
							box.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, new Dialog.ClickCallback(()=> { Application.Quit(); }));
						} else {
							PreloadResource();
						}

						yield break;
					} else {
						PreloadResource();
						yield break;
					}
				} catch (Exception e) {
					error = "解析版本号失败：" + e.Message;
					// version is not a json, maybe be hijacked.
					break;
				}
			}
		}
		JALVAVEL.Logger.Log("检查更新失败");
		MessageBox box2 = MessageBox.ShowMessageBox("检查更新失败", error);
		// Both buttons continue into the game with whatever resources are already present.
		box2.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(()=> { PreloadResource(); }));
		box2.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, new Dialog.ClickCallback(()=> { PreloadResource(); }));
	}

	private void PreloadResource()
	{
		JALVAVEL.Logger.Log("PreloadResource");
		Main.Instance.StartGame();
	}

	#region ********************************Updating GameApp***********************************************
	private void DownLoadApp()
	{
		StartCoroutine(_DowloadApp());
    }
    /// <summary>
    /// Polls the download every 0.05 seconds to update the progress label, writes the whole body to
    /// an APK file in persistent storage, and hands that path to the platform installer. Any error
    /// shows a message box whose buttons both return to checkVersion.
    /// </summary>
    IEnumerator _DowloadApp()
	{
		Debug.LogFormat("正在下载APK:{0}", serverVersion.appURL);
		using (WWW www = new WWW(serverVersion.appURL)) {
			do
			{
				yield return new WaitForSeconds(0.05f);
				showProgress("正在下载安装包 ({0}%)...", www.progress);
			} while (!www.isDone);

			try {
				if (!string.IsNullOrEmpty(www.error)) {
					throw new Exception("下载更新包失败。");
				}
				String path = Path.Combine(Application.persistentDataPath,"talrito.apk");
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, www.bytes);
				installApp(path);
			} catch (Exception exp) {
				MessageBox box = MessageBox.ShowMessageBox("错误", exp.Message + "\r\n请点击确定重试。");
				box.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(()=>{ checkVersion();}));
				box.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, new Dialog.ClickCallback(()=>{ checkVersion();}));
			}
		}
	}
	#endregion

	#region ********************************Updating GameResourceByHttpRequest********************************
	private void DownloadRes()
	{
		StartCoroutine(DownloadRes(currentServer));
	}
	/// <summary>
	/// Downloads each remaining file from downloadServer/resBaseURL/resVersion/path into persistent
	/// storage, one at a time in list order. Progress is the count of finished files plus the
	/// current file's fraction, divided by the total. For example, 3 done of 8 with the fourth half
	/// done gives (3 + 0.5) / 8 = 0.4375, shown as 43%.
	/// </summary>
	IEnumerator DownloadRes(string server)
	{
		Debug.LogFormat("开始更新资源...");

		showProgress("更新资源 ({0}%)", 0.0f);

		int count = 0;
		bool needRestart = false;
		foreach (ResInfo res in serverVersion.files) {
			string path = res.path;
			// Downloading Game.dll switches the end of the flow to a restart prompt instead of
			// another version check.
			if (path == "Game.dll") { needRestart = true; }

			using (WWW www = new WWW(string.Format("{0}/{1}/{2}/{3}", serverVersion.downloadServer, serverVersion.resBaseURL, serverVersion.resVersion, path))) {
				Debug.LogFormat("更新资源: {0}", www.url);
				do {
					yield return new WaitForSeconds(0.05f);
					showProgress("更新资源 ({0}%)", (count + www.progress) / serverVersion.files.Count);
				} while (!www.isDone);

				try {
					if (!string.IsNullOrEmpty(www.error)) {
						throw new Exception("下载更新资源失败。");
					}
					string cachedFile = Path.Combine(Application.persistentDataPath, path);

					// Creates any missing subfolders of the file's path before writing.
					Directory.CreateDirectory(Path.GetDirectoryName(cachedFile));
					// The old copy is kept as .bak so that a file failing the hash check can be
					// put back.
					if (File.Exists(cachedFile))
					{
						Debug.LogFormat("正在备份{0}", cachedFile);
						File.Copy(cachedFile, cachedFile + ".bak", true);
					}
					File.WriteAllBytes(cachedFile, www.bytes);
					// The appended version record has a null hash, so its path is exempt from the
					// MD5 comparison.
					if ((path != "checkversion.json") && (JALVAVEL.Tools.GetMD5HashFromFile(cachedFile) != res.hash))
					{
						// Restoring the backup puts the previous file back before the error stops
						// the update.
						if (File.Exists(cachedFile + ".bak"))
						{
							File.Copy(cachedFile + ".bak", cachedFile, true);
						}
						throw new Exception("资源校验失败。" + cachedFile);
					}
					++count;
				} catch (Exception e) {
					MessageBox box = MessageBox.ShowMessageBox("错误", e.Message + "\r\n请点击确定重试。");
					box.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(()=>{ checkVersion();}));
					box.SetButtonMessage(MessageBox.ButtonID.IDCANCEL, new Dialog.ClickCallback(()=>{ checkVersion();}));
					// The loop stops at the first failure. Files already written stay on disk, and
					// the next check skips them when their size and hash match.
					yield break;
				}
			}
		}
		ApiRequest.SendEvent("UpdateEnd","更新完毕");
		Debug.LogFormat("全部资源更新完毕.");

		// Reloading picks up the checkversion.json just written, so the next check compares
		// against the new resource version.
		LoadCachedVersion();

		showProgress("资源更新完毕，正在进入游戏...", 1.0f);
		// Loaded bundles are dropped and window templates are loaded again once the files on disk
		// have changed.
		AssetBundles.AssetBundleManager.UnloadAllBundles();
		WindowManager.Instance.LoadTemplates();

		yield return new WaitForSeconds(1.0f);

		if (needRestart)
		{
			MessageBox box = MessageBox.ShowMessageBox("更新完毕", "游戏更新完毕，请点击确定重新启动游戏。");
			box.SetButtonMessage(MessageBox.ButtonID.IDOK, new Dialog.ClickCallback(()=>{ restart(); }));
			yield break;
		} else {
			// Without a restart, the flow runs the check again against the reloaded cached
			// version.
			checkVersion();
		}
	}

	private void restart()
	{
		Interface.Dispatch("restart");
	}
	#endregion

	/// <summary>
	/// Deleting the cached version record makes the next check compare the server with the built-in
	/// resource version.
	/// </summary>
	public static void removeCachedResources()
	{
		File.Delete(Path.Combine(Application.persistentDataPath, "checkversion.json"));
	}

	/// <summary>
	/// message needs a {0} placeholder for the percent; without one it is shown as is. The bar and
	/// its effect are hidden at 0 and shown above it. For example, 0.437 is shown as 43.
	/// </summary>
	private void showProgress(string message, float percent)
	{
		progressBar.gameObject.SetActive(percent > 0f);
		progressLabel.text = string.Format(message, (int)(percent*100));
		progressBar.value = percent;
		if (progressBarEffect) {
			progressBarEffect.SetActive(percent > 0f);
		}
	}
	/// <summary>
	/// Returns whatever boolean Interface.stringToBool makes of the platform's reply to the Install
	/// request.
	/// </summary>
	public bool installApp(String apkPath)
	{
		return Interface.stringToBool(Interface.Dispatch("Install", apkPath));
	}

	#region Android
	/// <summary>
	/// Reads the current Android activity through the Unity player class, so it only works on an
	/// Android device.
	/// </summary>
	public static AndroidJavaObject Current()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		return jc.GetStatic<AndroidJavaObject>("currentActivity");
	}
	public static string getPackageName()
	{
		return Current().Call<string>("getPackageName");
	}
	#endregion
}
