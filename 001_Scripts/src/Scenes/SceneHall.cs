/*
 * Shows the current role's skin model in the hall scene and ties its idle animation speed, and
 * that of the "/XJ/yinxiang@idle" animator, to a music speed setting. LoadScene loads the "XJ"
 * scene bundle and then creates a GameObject carrying this component. Awake stores the static
 * instance, finds the scene objects and subscribes MusicChange to the music-change event. Start
 * loads the model and applies the role's stored clock speed. The speedvalue field is shared by
 * MusicChange, the load callback and Update, while RoleRandomAction cycles the role's idle
 * actions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Config;
using Model;

class SceneHall : MonoBehaviour
{
    static SceneHall instance = null;
    Transform rolecontainer = null;
    Animator roleAnimator = null;
    Animator yingxiangAnimator = null;
    private Coroutine coroutineRoleRandomAction;
    /// <summary>
    /// Animation speed multiplier; it stays 1 unless one of the recognised speed names arrives in
    /// MusicChange.
    /// </summary>
    private float speedvalue = 1f;

    Messenger.Listener listener = new Messenger.Listener();

    void Awake()
    {
        instance = this;
        rolecontainer = GameObject.Find("/Player").transform;
        yingxiangAnimator = GameObject.Find("/XJ/yinxiang@idle").GetComponent<Animator>();
        listener.AddListener<string>(EventName.EVENT_MUSIC_CHANGE, MusicChange);
    }

    void OnDestroy()
    {
        instance = null;
        listener.RemoveAllListener();
    }

    void Start()
    {
        ReloadMainScenePlayer();
        // The role's stored clock value is turned into a speed name and applied exactly as if the
        // music had changed.
        MusicChange(MusicItem.GetSpeedName((MusicItem.MUSIC_SPEED)Model.User.Current.CurrentRole.baseinfo.useclock));
    }
    public void MusicChange(string speed)
    {
        // Any name other than the three cases keeps the default of 1; for example "speed_kuaisu"
        // gives 1.19.
        speedvalue = 1f;
        switch(speed){
            case "speed_jisu":
                speedvalue = 1.389f;
            break;
            case "speed_kuaisu":
                speedvalue = 1.19f;
            break;
            case "speed_zhongsu":
                speedvalue = 1f;
            break;
        }

        // This animator's speed changes only while it is in its "idle" state; otherwise the new
        // value is not applied to it.
        if(yingxiangAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            yingxiangAnimator.speed = speedvalue;
            yingxiangAnimator.Play("idle");
        }
        if(roleAnimator != null){
            roleAnimator.speed = speedvalue;
        }
    }

    public void _ReloadMainScenePlayer()
    {
        // Returns silently when there is no user, role or skin config, leaving the current model
        // in place.
        if (User.Current == null)
            return;
        Model.Role role = User.Current.CurrentRole;
        if (role == null)
            return;
        RoleItem roleconfig = RoleItem.GetItem(role.baseinfo.useskin);
        if (roleconfig == null)
            return;
        StartCoroutine(BundleLoader.LoadAssetAsync("ridecharacter", roleconfig.id.ToString(), delegate(Object asset)
        {
            if (asset == null || rolecontainer == null)
                return;
            // Only the first child is destroyed, so the container is expected to hold at most one
            // model before the new clone is added.
            if (rolecontainer.childCount > 0)
                Destroy(rolecontainer.GetChild(0).gameObject);
            GameObject model = asset as GameObject;
            if (model == null)
            {
                JALVAVEL.Logger.LogErrorFormat("_ReloadMainScenePlayer error, {0},{1},{2}", asset.name, roleconfig.id, asset.GetType());
                return;
            }
            GameObject clone = Instantiate(model, rolecontainer) as GameObject;

            roleAnimator = clone.GetComponent<Animator>();
            roleAnimator.speed = speedvalue;
            // Stopping the previous loop keeps a single random-action coroutine driving the newly
            // loaded animator.
            if (coroutineRoleRandomAction != null)
                StopCoroutine(coroutineRoleRandomAction);
            coroutineRoleRandomAction = StartCoroutine(RoleRandomAction());

        }));
    }

    IEnumerator RoleRandomAction()
    {
        while (roleAnimator == null)
            yield return null;
        roleAnimator.SetBool("running", false);
        while (true)
        {
            // Range with int bounds excludes the maximum, so action is 0 or 1; action 1 is held 2
            // seconds and then reset, so that cycle lasts 6 seconds, while action 0 lasts 4.
            int action = UnityEngine.Random.Range(0, 2);
            roleAnimator.SetInteger("idleaction", action);
            if (action == 1)
            {
                yield return new WaitForSeconds(2f);
                roleAnimator.SetInteger("idleaction", 0);
            }
            yield return new WaitForSeconds(4f);
        }
    }

    void Update(){
        if(roleAnimator != null){
            // The music speed applies only in the "idle" state; any other state is forced back to
            // 1, and the checks skip the write when the speed already matches.
            if(roleAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle")){
                if(roleAnimator.speed != speedvalue){
                    roleAnimator.speed = speedvalue;
                }
            }else{
                if(roleAnimator.speed != 1f){
                    roleAnimator.speed = 1f;
                }
            }
        }
    }

    public static void ReloadMainScenePlayer()
    {
        // No-op when no SceneHall exists, that is before Awake has run or after OnDestroy.
        if (instance == null)
            return;
        instance._ReloadMainScenePlayer();
    }

    public static void LoadScene()
    {
        // The coroutine runs on Main.Instance because no SceneHall exists yet; the component is
        // created only in the callback, after the scene bundle has loaded.
        Main.Instance.StartCoroutine(BundleLoader.LoadSceneAsync ("scenes", "XJ", false,
            delegate () 
            {
                GameObject go = new GameObject("SceneHall");
                go.AddComponent<SceneHall>();
            }
        ));
    }
}
