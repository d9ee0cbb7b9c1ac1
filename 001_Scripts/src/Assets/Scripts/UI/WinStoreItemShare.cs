/*
 * Shows a share popup for a store item: it hides the store panel passed in, fills the title, grade
 * badge and tip text, and spawns the item's ride-character model with a short animation. The
 * continue button destroys the popup and shows the store panel again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 分享
/// </summary>
public class WinStoreItemShare : Window {
	GameObject[] Grade;
	private SaveStoreItemShare saveStoreItemShare;
	void Start () {
	}
	
	public WinStoreItemShare() {
	}

	public void ShowUI(SaveStoreItemShare saveStoreItemShare) {
		this.saveStoreItemShare = saveStoreItemShare;
		if(saveStoreItemShare.storetran){
			saveStoreItemShare.storetran.gameObject.SetActive(false);
		}
		transform.Find("main/tittle/name").GetComponent<Text>().text = "" + saveStoreItemShare.name;
		// The three grade objects are looked up on the first call and cached, so later ShowUI
		// calls reuse the same array.
		if (Grade == null) {
			Grade = new GameObject[] { transform.Find("main/grade/grade_putong").gameObject, transform.Find("main/grade/grade_jingliang").gameObject, transform.Find("main/grade/grade_shishi").gameObject };
		}
		WinStore.SetGradeStyleRight(saveStoreItemShare.type, Grade);
		
		Transform tran_ridecharacter = transform.Find("main/zhantai/role");
		delModelAll(tran_ridecharacter);
		CreateModel("ridecharacter", "" + saveStoreItemShare.objid,
			tran_ridecharacter, new Vector3(-26, -43, -80), new Vector3(0, 180, 0), Vector3.one * 100,
			false, "UI", CreateModelCompleted, CREATE_MODEL_TYPE.CREATE_MODEL_ONE);

		transform.Find("main/tips/name").GetComponent<Text>().text = "" + saveStoreItemShare.tipstr;
		
		Button btn = transform.Find("main/continue_btn").GetComponent<Button>();
		// Clearing the listeners first keeps repeated ShowUI calls from registering OnClickClose
		// more than once.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(OnClickClose);
	}
	
	/// <summary>
	/// Sets idleaction to 4, and the coroutine sets it back to 0 after half a second.
	/// </summary>
	public void CreateModelCompleted(GameObject obj){
		obj.GetComponent<Animator>().SetInteger("idleaction", 4);
		StartCoroutine(ChangeAnimatorState(obj));
	}

	IEnumerator ChangeAnimatorState(GameObject obj){
		yield return new WaitForSeconds(0.5f);
		obj.GetComponent<Animator>().SetInteger("idleaction", 0);
	}
	
	void OnClickClose() {
		// The null check covers a close before ShowUI ran, and the store panel is shown again
		// because ShowUI hid it.
		if(saveStoreItemShare!=null && saveStoreItemShare.storetran){
			saveStoreItemShare.storetran.gameObject.SetActive(true);
		}
		Object.Destroy(gameObject);
	}
}
