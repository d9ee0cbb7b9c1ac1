// Stand-in for the ShareSDK Unity plug-in (namespace ShareSDK.Bridge): records what was shared instead of opening a share sheet.
using System.Collections.Generic;

namespace ShareSDK.Bridge
{
	public static class ShareSDKBridge
	{
		public class SharedContent
		{
			public string title, text, url;
		}

		public static readonly List<SharedContent> Shared = new List<SharedContent>();

		public static SharedContent LastShared => Shared.Count > 0 ? Shared[Shared.Count - 1] : null;

		public static void Share(string title, string text, string url)
		{
			Shared.Add(new SharedContent { title = title, text = text, url = url });
			UnityEngine.Debug.Log("ShareSDK share: " + title + " | " + text + " | " + url);
		}
	}
}
