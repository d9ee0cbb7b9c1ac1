/*
 * Runs the login screen: it reports entry, preloads shared icon sprites and fetches a notice list
 * before login starts. Start waits up to three seconds for the notice JSON; when it parsed and is
 * new for today or has a different id, a notice window opens, and its closing broadcast reaches
 * DoLogin through the listener added in Awake; otherwise DoLogin runs at once. DoLogin either
 * leaves login to the dispatched call or builds the account form, whose saved names live in
 * PlayerPrefs. A login-success message applies server settings, saves the account and enters a
 * battle or the hall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinLogin:Window
{
	/// <summary>
	/// Holds the message subscriptions made in Awake so OnDestroy can drop them together.
	/// </summary>
	private Messenger.Listener listener=new Messenger.Listener();
	private InputField name;
	private InputField pass;
	private Transform saveNameTran;
	private Transform saveNameGroupTran;
	private Transform saveNameClone;
	private Transform saveNameClone1;
	private Button InputNameButton;
	private Button InputPassButton;
	private List<WinLogin.SaveRecord> RecordList=new List<WinLogin.SaveRecord>();
	/// <summary>
	/// Set once the saved-name list is first built; later openings only show the panel.
	/// </summary>
	private bool IsInitShowRecord;
	private static WindowManager.winopencallback bfg;
	private void Awake()
	{
		if(firstlogin)
		{
			firstlogin=false;
			ApiRequest.SendEvent("EnterLogin","进入Login界面",null,1f);
		}
		else
		{
			ApiRequest.SendEvent("ReLogin","重新进入Login界面",null,0.01f);
		}
		Main.Instance.IsInGame=false;
		// The response arrives as a message after OnClick has Main connect to the server.
		this.listener.AddListener<PBMessage.PB_Login_Response>("EVENT_LOGIN_SUCCESS",this.OnLoginSuccess);
		this.listener.AddListener("EVENT_WINNOTICE_CLOSE",this.DoLogin);

		// The account form stays hidden until DoLogin decides to show it.
		this.transform.Find("frame").gameObject.SetActive(false);
		this.LoadGradeIcon();
	}
	/// <summary>
	/// Static, so only the first login screen in the process reports the first-entry event; later
	/// ones report a re-entry.
	/// </summary>
	private static bool firstlogin = true;
	private void OnDestroy()
	{
		this.listener.RemoveAllListener();
	}
	IEnumerator Start()
	{
		AllNotices notice = null;
		string url = "http://notice.example:36000/uploads/1_0_notice.json";
		using (WWW www = new WWW(url))
		{
			//等待 超时3秒
			var timeout = Time.time + 3;
			// Checked once per frame, so the wait ends at the first frame past three seconds or as
			// soon as the download finishes.
			while (Time.time < timeout && !www.isDone)
				yield return null;
			// Timeout, transport error and empty body all count as failure; notice stays null and
			// login simply continues below.
			if (!www.isDone || !String.IsNullOrEmpty(www.error) || String.IsNullOrEmpty(www.text))
			{
				Debug.LogFormat("网络连接失败:{0}。", www.error);
				WindowManager.ShowTip("公告提示", "公告获取失败", 3);
			}
			else try
			{
				// A body that fails to map also leaves notice null.
				notice = LitJson.JsonMapper.ToObject<AllNotices>(www.text);
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("公告获取失败:{0}", e);
				WindowManager.ShowTip("公告提示", "公告获取失败", 3);
			}
			finally
			{
				www.Dispose();
			}
		}
		if(null != notice)
		{
			bool IsDiff = false;
			// lastload keeps a Unix timestamp of the previous fetch, so the notice shows again on
			// the first run of each calendar day.
			if (!PlayerPrefs.HasKey("lastload"))
			{
				IsDiff = true;
			}
			else
			{
				int lastLoad = PlayerPrefs.GetInt("lastload");
				var lastdt = ChatMessage.ConvertStringToDateTime(lastLoad.ToString());
				if (DateTime.Now.Date != lastdt.Date)
				{
					IsDiff = true;
				}
			}
			// Written after the comparison, so the next run compares against today.
			PlayerPrefs.SetInt("lastload", (int)ChatMessage.DateTimeToUnixTimestamp(DateTime.Now));
			// Shown when the day changed, no id was stored, or the notice id differs from the
			// stored one.
			if (IsDiff || !PlayerPrefs.HasKey("bbsid") || PlayerPrefs.GetInt("bbsid") != notice.id)
			{ 
				WindowManager.CreateWindow("ui", "gameBBS", typeof(WinNotice), null, WindowManager.WindowLayer.NormalUI, (o) =>
				{ 
					var winNotice = o as WinNotice;
					winNotice.SetData(notice);
				});
				// Storing the id means the same notice is skipped on later runs of the same day.
				PlayerPrefs.SetInt("bbsid", (int)notice.id);
			}
			else
			{
				DoLogin();
			}
		}
		else
		{
			DoLogin();
		}
	}

	void DoLogin()
	{
		Debug.Log("Login:start RegisterSdkLoginCallBack");
		Main.Instance.RegisterSdkLoginCallBack();
		// When the dispatched Login call does not return true, the manual account form is shown
		// and wired.
		if(!Interface.stringToBool(Interface.Dispatch("Login")))
		{
			this.transform.Find("frame").gameObject.SetActive(true);
			this.ReadRecord();
			this.transform.Find("frame/login").GetComponent<Button>().onClick.AddListener(this.OnClick);
			this.name=this.transform.Find("frame/account/InputName").GetComponent<InputField>();
			this.pass=this.transform.Find("frame/account/InputPass").GetComponent<InputField>();
			this.saveNameTran=this.transform.Find("frame/savename");
			this.saveNameGroupTran=this.saveNameTran.Find("Scroll View/Viewport/Content");
			this.saveNameClone=this.saveNameGroupTran.Find("temp");
			this.saveNameClone1=this.saveNameGroupTran.Find("temp1");
			this.InputNameButton=this.transform.Find("frame/account/InputNameButton").GetComponent<Button>();
			this.InputNameButton.onClick.AddListener(this.OnClickInputName);
			this.InputPassButton=this.transform.Find("frame/account/InputPassButton").GetComponent<Button>();
			// Both input buttons toggle the same saved-name panel.
			this.InputPassButton.onClick.AddListener(this.OnClickInputName);
		}
		
	}
	private void OnClickInputName()
	{
		if(this.saveNameTran.gameObject.activeSelf==false)
		{
			this.saveNameTran.gameObject.SetActive(true);
			this.ShowRecord();
		}
		else
		{
			this.saveNameTran.gameObject.SetActive(false);
		}	
	}
	private void OnClickInputNameAndPass()
	{
		// Hides the overlay buttons above the inputs and the panel so the user can type directly.
		this.InputNameButton.gameObject.SetActive(false);
		this.InputPassButton.gameObject.SetActive(false);
		this.saveNameTran.gameObject.SetActive(false);
	}
	private void OnClickChooseRecord(Transform tran)
	{
		// Rows are named after their account name, so the row name finds the record.
		WinLogin.SaveRecord result = this.SearchRecord(tran.name);
		if(result!=null)
		{
			this.saveNameTran.gameObject.SetActive(false);
			this.name.text=result.name;
			this.pass.text=result.pass;
		}
	}
	/// <summary>
	/// Parses SaveNameData, name-pass pairs each ended by '+'. Example: "abcde-12345+fghij-67890+"
	/// gives two records plus a trailing empty piece, which splits into one part and is dropped; a
	/// piece with more than one '-' is dropped too.
	/// </summary>
	public void ReadRecord()
	{
		this.RecordList.Clear();
		string str=PlayerPrefs.GetString("SaveNameData",string.Empty);
		if(!str.Equals(string.Empty))
		{
			string[] array=str.Split(new char[]{
				'+'
			});
			if(array!=null && array.Length>0)
			{
				for(int i=0;i<array.Length;i++)
				{
					string[] arrsyResult=array[i].Split(new char[]{
						'-'
					});
					if(arrsyResult!=null && arrsyResult.Length>1 && arrsyResult.Length<=2)
					{
						string name=arrsyResult[0];
						string pass=arrsyResult[1];
						if(name!=null && pass!=null && !name.Equals(string.Empty) && !pass.Equals(string.Empty))
						{
							WinLogin.SaveRecord data=new WinLogin.SaveRecord();
							data.name=name;
							data.pass=pass;
							this.RecordList.Add(data);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Rebuilds the whole string from RecordList in order, so the newest added record comes first.
	/// </summary>
	public void WriteRecord()
	{
		string nameData=string.Empty;
		for(int i=0;i<this.RecordList.Count;i++)
		{
			WinLogin.SaveRecord record=this.RecordList[i];
			if(record!=null)
			{
				nameData=nameData+record.name+"-"+record.pass+"+";
			}
		}
		PlayerPrefs.SetString("SaveNameData",nameData);
	}
	public void ShowRecord()
	{
		if(this.IsInitShowRecord==true)
		{
			return;
		}
		this.IsInitShowRecord=true;
		// Keeps the first two children, the row and button templates, and destroys anything past
		// them.
		while(this.saveNameGroupTran.childCount>2)
		{
			UnityEngine.Object.DestroyImmediate(this.saveNameGroupTran.GetChild(2).gameObject);
		}
		for(int i=0;i<this.RecordList.Count;i++)
		{
			// tran is declared inside the loop, so each row's listeners capture their own row.
			Transform tran=this.Clone(this.saveNameClone);
			Button btn0=tran.GetComponent<Button>();
			btn0.onClick.RemoveAllListeners();
			btn0.onClick.AddListener(
				() => 
				{
					this.OnClickChooseRecord(tran);
				}
			);
			Button btn1=tran.Find("del").GetComponent<Button>();
			btn1.onClick.RemoveAllListeners();
			btn1.onClick.AddListener(
				() => 
				{
					this.DelRecord(tran);
				}
			);
			tran.Find("Text").GetComponent<Text>().text=this.RecordList[i].name+string.Empty;
			tran.name=this.RecordList[i].name+string.Empty;
		}
		// The final row's button hides the overlays so a new account can be typed.
		Transform tran1=this.Clone(this.saveNameClone1);
		Button btn3=tran1.GetComponent<Button>();
		btn3.onClick.AddListener(this.OnClickInputNameAndPass);
	}
	private void DelRecord(Transform tran)
	{
		// Removes the record and its row, then rewrites storage at once.
		WinLogin.SaveRecord result=this.SearchRecord(tran.name);
		if(result!=null)
		{
			this.RecordList.Remove(result);
			UnityEngine.Object.DestroyImmediate(tran.gameObject);
			this.WriteRecord();
		}
	}
	private WinLogin.SaveRecord SearchRecord(string name)
	{
		for(int i=0;i<this.RecordList.Count;i++)
		{
			// Linear scan; the first record with an equal name is returned.
			if(name.Equals(string.Empty+this.RecordList[i].name))
			{
				return this.RecordList[i];
			}
		}
		return null;
	}
	private void AddRecord(string name,string pass)
	{
		// Blank input is ignored and an existing name is kept as stored, so a new password for a
		// saved name is not recorded; new names go to the front.
		if(name!=null && pass!=null && !name.Trim().Equals(string.Empty) && !pass.Trim().Equals(string.Empty))
		{
			WinLogin.SaveRecord record=this.SearchRecord(name);
			if(record!=null)
			{
				return;
			}
			else
			{
				WinLogin.SaveRecord insertRecord=new WinLogin.SaveRecord();
				insertRecord.name=name;
				insertRecord.pass=pass;
				this.RecordList.Insert(0,insertRecord);
			}
		}
	}
	public void OnLoginSuccess(PBMessage.PB_Login_Response pbmsg)
	{
		// name is only set when DoLogin built the form, so logins through the dispatched path save
		// no record.
		if(this.name!=null){this.AddRecord(this.name.text.Trim(),this.pass.text.Trim());this.WriteRecord();}
		this.SettingChange(pbmsg);
		Main.Instance.IsInGame=true;
		// A response carrying a battle server goes straight into that battle and removes this
		// window instead of loading the hall.
		if(pbmsg.battleserver!=null)
		{
			Battle.GameBattle.CreatGame((Battle.BattleType)pbmsg.battleserver.battletype,pbmsg.battleserver);
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		GoToHall();
	}
	class SaveRecord
	{
		public string name;
		public string pass;
	}
	private void GoToHall()
	{
		JALVAVEL.Logger.Log("GoToHall");
		WindowManager.CreateLoadingWin();
		SceneHall.LoadScene();
		// The hall window is created under this transform; its creation callback sets the loading
		// value to 1.
		WindowManager.CreateWindow("ui", "hall", typeof(WinHall), this.transform, WindowManager.WindowLayer.NormalUI, (o) =>
		{
			UILoading.value = 1;
		});
	}
	private void OnClick()
	{
		int name1 = this.name.text.IndexOf("+");
		int name2 = this.name.text.IndexOf("-");
		int name3 = this.name.text.IndexOf(" ");
		int passw1 = this.pass.text.IndexOf("+");
		int passw2 = this.pass.text.IndexOf("-");
		int passw3 = this.pass.text.IndexOf(" ");
		// '+' and '-' are the SaveNameData separators, so rejecting them keeps stored records
		// parseable; spaces are rejected as well.
		if(name1>-1 || name2>-1 || name3>-1 || passw1>-1 || passw2>-1 || passw3>-1)
		{
			WindowManager.ShowTip("提示","账号密码不合法，不可有 + , - ,空格 符号",3.0f);
			return;
		}
		// The five-character minimum applies to the raw text, which by now holds no spaces.
		if(this.name.text.Length<5 || this.pass.text.Length<5)
		{
			WindowManager.ShowTip("提示","账号密码长度不能低于5个字符",3.0f);
			return;
		}
		Main.Instance.accountInfo=new PBMessage.PB_Login_Request();
		Main.Instance.accountInfo.account=this.name.text.ToString().Trim();
		Main.Instance.accountInfo.passwd=this.pass.text.ToString().Trim();
		// The success path continues in OnLoginSuccess once the connection answers.
		Main.Instance.accountInfo.battleversion = 1;
		Main.Instance.ConnectServer();
	}
	private void LoadGradeIcon()
	{
		// Each sprite array is static and filled only while null, so later login screens skip the
		// loads.
		if(Model.IconList.iconlist==null)
		{
			Model.IconList.iconlist=new Sprite[8];
			for(int statue=1;statue<9;statue++)
			{
				// index copies the loop variable so each callback writes its own slot; sprite "1"
				// fills slot 0 and sprite "8" slot 7.
				int index=statue;
				StartCoroutine(BundleLoader.LoadAssetAsync("playerlevelicon",index.ToString(),(obj)=>{
					Model.IconList.iconlist[index-1]=obj as Sprite;
				},typeof(Sprite)));
			}
		}
		if(Model.IconList.iconsmall==null)
		{
			Model.IconList.iconsmall=new Sprite[8];
			for(int statue=1;statue<9;statue++)
			{
				int index=statue;
				// The small versions use the same numbers with "_1" appended.
				StartCoroutine(BundleLoader.LoadAssetAsync("playerlevelicon",index.ToString()+"_1",(obj)=>{
					Model.IconList.iconsmall[index-1]=obj as Sprite;
				},typeof(Sprite)));
			}
		}
		if(Model.IconList.iconhead==null)
		{
			Model.IconList.iconhead=new Sprite[7];
			// Head ids start at 14000001 and map to slots by id % 14000000 - 1, so 14000001 goes
			// to slot 0 and 14000003 to slot 2.
			for(int i=14000001;i<14000001+Config.RoleItem.getRoleItemCount();++i)
			{
				int index=i;
				StartCoroutine(BundleLoader.LoadAssetAsync("headicon",index.ToString(),(obj)=>{
					Model.IconList.iconhead[index%14000000-1]=obj as Sprite;
				},typeof(Sprite)));
			}
		}
	}
	private void SettingChange(PBMessage.PB_Login_Response pbmsg)
	{
		//背景音乐开关
		if(pbmsg.baseinfo.settinginfo!=null)
		{
			// 0 pauses all audio and 1 resumes it; other values leave the current state.
			if(pbmsg.baseinfo.settinginfo.musicswitch==0)
			{
				PlayerPrefs.SetInt("BattleAudioSwitch", 0);
				AudioListener.pause = true;
			}
			else if(pbmsg.baseinfo.settinginfo.musicswitch==1)
			{
				PlayerPrefs.SetInt("BattleAudioSwitch", 1);
				AudioListener.pause = false;
			}
			//按钮布局设置
			if (pbmsg.baseinfo.settinginfo.btntype == 1)
			{
				// Type 1 puts the controls at x -394 and the skills at 394, type 2 mirrors them,
				// and type 3 copies the server's positions.
				PlayerPrefs.SetFloat("ConPosX",-394);
				PlayerPrefs.SetFloat("ConPosY",-151);
				PlayerPrefs.SetFloat("SkillPosX",394);
				PlayerPrefs.SetFloat("SkillPosY",-151);
			}
			else if (pbmsg.baseinfo.settinginfo.btntype == 2)
			{
				PlayerPrefs.SetFloat("ConPosX",394);
				PlayerPrefs.SetFloat("ConPosY",-151);
				PlayerPrefs.SetFloat("SkillPosX",-394);
				PlayerPrefs.SetFloat("SkillPosY",-151);
			}
			else if (pbmsg.baseinfo.settinginfo.btntype == 3)
			{
				PlayerPrefs.SetFloat("ConPosX",pbmsg.baseinfo.settinginfo.btnx);
				PlayerPrefs.SetFloat("ConPosY",pbmsg.baseinfo.settinginfo.btny);
				PlayerPrefs.SetFloat("SkillPosX",pbmsg.baseinfo.settinginfo.skillx);
				PlayerPrefs.SetFloat("SkillPosY",pbmsg.baseinfo.settinginfo.skilly);
			}
			//自定义布局
			if (pbmsg.baseinfo.settinginfo.btnx == 0 && pbmsg.baseinfo.settinginfo.btny == 0 && pbmsg.baseinfo.settinginfo.skillx == 0 && pbmsg.baseinfo.settinginfo.skilly == 0)
			{
				// All four values zero means no custom layout is stored, so the custom slots get
				// the default left and right positions.
				PlayerPrefs.SetFloat("customX",-394);
				PlayerPrefs.SetFloat("customY",-151);
				PlayerPrefs.SetFloat("custom_skillX",394);
				PlayerPrefs.SetFloat("custom_skillY",-151);
			}
			else
			{
				PlayerPrefs.SetFloat("customX",pbmsg.baseinfo.settinginfo.btnx);
				PlayerPrefs.SetFloat("customY",pbmsg.baseinfo.settinginfo.btny);
				PlayerPrefs.SetFloat("custom_skillX",pbmsg.baseinfo.settinginfo.skillx);
				PlayerPrefs.SetFloat("custom_skillY",pbmsg.baseinfo.settinginfo.skilly);
			}
			// Types below 1 are raised to 1, so TogInt is at least 0; type 3 gives TogInt 2.
			if(pbmsg.baseinfo.settinginfo.btntype<1)
			{
				pbmsg.baseinfo.settinginfo.btntype=1;
			}
			PlayerPrefs.SetInt("TogInt",(int)pbmsg.baseinfo.settinginfo.btntype-1);
		}
		else
		{
			// Without server settings, sound is on and the default layout is selected.
			PlayerPrefs.SetInt("BattleAudioSwitch", 1);
			PlayerPrefs.SetFloat("ConPosX",-394);
			PlayerPrefs.SetFloat("ConPosY",-151);
			PlayerPrefs.SetFloat("SkillPosX",394);
			PlayerPrefs.SetFloat("SkillPosY",-151);
			PlayerPrefs.SetInt("TogInt",0);
		}
	}
}
