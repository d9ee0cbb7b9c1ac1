/*
 * Data classes for the notice JSON read by the login screen, and a window listing each notice as a
 * toggle that shows the selected one's content. Closing destroys the window, and its OnDestroy
 * broadcast lets the login screen continue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Notice
{
	public string title;
	public string content;
	public long id;
}

public class AllNotices
{
	public long id;
	public List<Notice> notices;
}

public class WinNotice : Window
{
	private void Awake()
	{
		transform.Find("background/top/close").GetComponent<Button>().onClick.AddListener(this.OnClose);
	}
	private void OnClose()
	{
		GameObject.Destroy(this.gameObject);
	}

	public void SetData(AllNotices notices)
	{
		var content_text = transform.Find("background/right/mask/content_bg/content").GetComponent<Text>();
		content_text.text = string.Empty;

		var btn = transform.Find("background/left/bg/btns/temp");
		btn.gameObject.SetActive(false);
		bool firstBtn = true;
		foreach (var item in notices.notices)
		{
			// Each toggle is a clone of the hidden template; turning the first one on fires its
			// listener, so its content shows at once.
			var child = GameObject.Instantiate(btn, btn.parent);
			var toggle = child.GetComponent<Toggle>();

			var child_title = child.transform.Find("title").GetComponent<Text>();
			child_title.text = item.title;
			child.gameObject.SetActive(true);
			toggle.onValueChanged.AddListener((v) =>
			{
				{
					if (!v)
						return;
					content_text.text = item.content;
				}
			});
			if (firstBtn)
			{
				toggle.isOn = true;
				firstBtn = false;
			}
		}
	}

	void OnDestroy()
	{
		Messenger.Broadcast("EVENT_WINNOTICE_CLOSE");
	}
}
