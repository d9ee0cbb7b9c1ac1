/*
 * Keeps the game's graphics options in static fields, applies them to Unity's QualitySettings and
 * the battle switches, and mirrors them in a settings window while one is open. Each static setter
 * stores its value, applies it, and then refreshes the window through Instance if it is set, so
 * the setters work with or without a window. Awake looks up the window's toggles, shows the
 * current settings with UpdateUI, and then wires the toggle groups, whose handlers turn a button
 * name into a value and call the matching setter. Init creates the FPS window and reapplies the
 * stored quality, vSync, light, reflection and FPS values.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Time = UnityEngine.Time;

public class GraphicSettings : MWindow
{
    /// <summary>
    /// The order is the quality index: SetQuality casts the level to int for
    /// QualitySettings.SetQualityLevel, so VeryLow is 0 and Ultra is 6. Reordering entries changes
    /// which project quality level is picked. Test (3) has no button, and UpdateUI shows it as
    /// high.
    /// </summary>
    public enum Level
    {
        VeryLow,
        Low,
        Medium,
        Test,
        High,
        VeryHigh,
        Ultra
    }

    /// <summary>
    /// Static so the choice outlives the window; Init reapplies it, and the default is Medium
    /// (index 2).
    /// </summary>
    public static Level quality_level = Level.Medium;
    public static bool autoChange = false;

    public static bool showfps = false;

    /// <summary>
    /// Each holds the last value its setter received. Init reapplies realtime_light and vsync but
    /// not AA, shadows_lvel or texture_quality.
    /// </summary>
    private static bool realtime_light = true;
    private static bool realtime_reflection = true;
    private static int AA = 0;
    /// <summary>
    /// Same meaning as vSyncCount: 0 is off, 1 waits for every vertical blank, 2 for every second
    /// one.
    /// </summary>
    private static int vsync = 1;
    public enum ShadowLevel
    {
        Low,
        Medium,
        High
    }
    private static ShadowLevel shadows_lvel = ShadowLevel.Medium;
    private static int texture_quality = 0;

    UnityEngine.UI.ToggleGroup togglegroup_quality;
    UnityEngine.UI.ToggleGroup togglegroup_AA;
    UnityEngine.UI.ToggleGroup togglegroup_shadows;
    UnityEngine.UI.ToggleGroup togglegroup_texture;
    UnityEngine.UI.ToggleGroup togglegroup_vsync;

    UnityEngine.UI.Toggle toggle_fps;
    UnityEngine.UI.Toggle toggle_realtime_light;
    UnityEngine.UI.Toggle toggle_realtime_reflection;
    UnityEngine.UI.Toggle toggle_auto_change;

    /// <summary>
    /// Set by Awake and cleared by OnDestroy. The static setters refresh the window through it only
    /// while it is non-null.
    /// </summary>
    static GraphicSettings Instance = null;

    /// <summary>
    /// WidgetDic must be fetched before the lookups below. The order of the remaining steps decides
    /// which listeners fire during the first UpdateUI.
    /// </summary>
    void Awake()
    {
        Instance = this;
        WidgetDic = this.gameObject.GetComponent<WidgetDictionary>();

        togglegroup_quality = WidgetDic.GetComponent<UnityEngine.UI.ToggleGroup>("toggle_quality");
        togglegroup_AA = WidgetDic.GetComponent<UnityEngine.UI.ToggleGroup>("toggle_AA");
        togglegroup_vsync = WidgetDic.GetComponent<UnityEngine.UI.ToggleGroup>("toggle_vsync");
        togglegroup_texture = WidgetDic.GetComponent<UnityEngine.UI.ToggleGroup>("toggle_texture");
        togglegroup_shadows = WidgetDic.GetComponent<UnityEngine.UI.ToggleGroup>("toggle_shadows");

        toggle_realtime_light = WidgetDic.GetComponent<UnityEngine.UI.Toggle>("toggle_realtime_light");
        // These four listeners are added before UpdateUI. When UpdateUI changes one of these
        // toggles, the matching Enable method runs and stores the value just shown.
        toggle_realtime_light.onValueChanged.AddListener(EnableRealtimeLight);
        toggle_realtime_reflection = WidgetDic.GetComponent<UnityEngine.UI.Toggle>("toggle_realtime_reflection");
        toggle_realtime_reflection.onValueChanged.AddListener(EnableRealtimeReflection);
        toggle_fps = WidgetDic.GetComponent<UnityEngine.UI.Toggle>("toggle_fps");
        toggle_fps.onValueChanged.AddListener(EnableFPS);
        toggle_auto_change = WidgetDic.GetComponent<UnityEngine.UI.Toggle>("toggle_auto_change");
        toggle_auto_change.onValueChanged.AddListener(EnableAutoChange);

        WidgetDic.GetComponent<Button>("close").onClick.AddListener(DestroyGameObject);

        // Runs before the group listeners below are added, so selecting the toggles that match the
        // current settings calls no setter here.
        UpdateUI();

        // listener
        foreach (UnityEngine.UI.Toggle toggle in togglegroup_quality.GetComponentsInChildren<UnityEngine.UI.Toggle>())
        {
            // Each lambda captures its own loop toggle, so the handler can read that toggle's
            // name.
            toggle.onValueChanged.AddListener(
                (bool v) =>
                {
                    OnToggleQualityChange(toggle, v);
                }
            );
        }
        foreach (UnityEngine.UI.Toggle toggle in togglegroup_AA.GetComponentsInChildren<UnityEngine.UI.Toggle>())
        {
            toggle.onValueChanged.AddListener(
                (bool v) =>
                {
                    OnToggleAAChange(toggle, v);
                }
            );
        }
        foreach (UnityEngine.UI.Toggle toggle in togglegroup_vsync.GetComponentsInChildren<UnityEngine.UI.Toggle>())
        {
            toggle.onValueChanged.AddListener(
                (bool v) =>
                {
                    OnToggleVSyncChange(toggle, v);
                }
            );
        }
        foreach (UnityEngine.UI.Toggle toggle in togglegroup_texture.GetComponentsInChildren<UnityEngine.UI.Toggle>())
        {
            toggle.onValueChanged.AddListener(
                (bool v) =>
                {
                    OnToggleTextureChange(toggle, v);
                }
            );
        }
        foreach (UnityEngine.UI.Toggle toggle in togglegroup_shadows.GetComponentsInChildren<UnityEngine.UI.Toggle>())
        {
            toggle.onValueChanged.AddListener(
                (bool v) =>
                {
                    OnToggleShadowsChange(toggle, v);
                }
            );
        }
    }

    /// <summary>
    /// Clears the static reference so later setter calls stop refreshing a destroyed window.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
    }


    /// <summary>
    /// EnableFPS here only stores the flag; the FPS window is created unconditionally on the
    /// IndependentUI layer.
    /// </summary>
    public static void Init()
    {
        WindowManager.CreateWindow("commonui", "FPS", typeof(FPS), null, WindowManager.WindowLayer.IndependentUI, null);
        SetQuality(quality_level);
        SetVSync(vsync);
        EnableRealtimeLight(realtime_light);
        EnableRealtimeReflection(realtime_reflection);
        EnableFPS(showfps);
    }

    void UpdateUI()
    {
        // Quality
        switch (UnityEngine.QualitySettings.GetQualityLevel())
        {
            // Reads the live quality index. 5 or 6 shows ultra, 2 shows medium, 0 or 1 shows low,
            // and 4 or any other index, Test's 3 included, shows high.
            case (int)Level.VeryHigh:
            case (int)Level.Ultra:
                togglegroup_quality.transform.Find("button_ultra").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case (int)Level.Medium:
                togglegroup_quality.transform.Find("button_medium").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case (int)Level.Low:
            case (int)Level.VeryLow:
                togglegroup_quality.transform.Find("button_low").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case (int)Level.High:
            default:
                togglegroup_quality.transform.Find("button_high").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
        }

        // Anti Aliasing
        switch(UnityEngine.QualitySettings.antiAliasing)
        {
            // antiAliasing holds an MSAA sample count. Any value other than 2, 4 or 8 shows as
            // disabled.
            case 2:
                togglegroup_AA.transform.Find("button_2x").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 4:
                togglegroup_AA.transform.Find("button_4x").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 8:
                togglegroup_AA.transform.Find("button_8x").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 0:
            default:
                togglegroup_AA.transform.Find("button_disable").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
        }

        // VSync
        switch(UnityEngine.QualitySettings.vSyncCount)
        {
            case 2:
                togglegroup_vsync.transform.Find("button_2").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 1:
                togglegroup_vsync.transform.Find("button_1").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 0:
            default:
                togglegroup_vsync.transform.Find("button_disable").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
        }

        // Texture
        switch(UnityEngine.QualitySettings.masterTextureLimit)
        {
            // masterTextureLimit is the number of top mipmap levels dropped: 0 is full size, 1
            // half, 2 quarter. Larger limits also show as quarter.
            case 0:
                togglegroup_texture.transform.Find("button_full").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 1:
                togglegroup_texture.transform.Find("button_half").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case 2:
            default:
                togglegroup_texture.transform.Find("button_quarter").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
        }

        // Shadows
        switch (UnityEngine.QualitySettings.shadowResolution)
        {
            // VeryHigh is never set by SetShadows, but a quality level may carry it, and it is
            // shown as high.
            case UnityEngine.ShadowResolution.VeryHigh:
            case UnityEngine.ShadowResolution.High:
                togglegroup_shadows.transform.Find("button_high").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case UnityEngine.ShadowResolution.Medium:
                togglegroup_shadows.transform.Find("button_medium").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
            case UnityEngine.ShadowResolution.Low:
                togglegroup_shadows.transform.Find("button_low").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                break;
        }

        toggle_fps.isOn = showfps;
        toggle_realtime_light.isOn = realtime_light;
        // Reads QualitySettings rather than realtime_reflection, so a reflection value brought in
        // by a quality level switch is shown too.
        toggle_realtime_reflection.isOn = UnityEngine.QualitySettings.realtimeReflectionProbes;
        toggle_auto_change.isOn = autoChange;
    }

    void OnToggleQualityChange(UnityEngine.UI.Toggle toggle, bool v)
    {
        // When a toggle in the group turns on, the one it replaces turns off and fires this
        // handler with v false. Returning skips that call, so only the newly selected toggle
        // applies a setting.
        if (!v)
            return;
        Level level = Level.Medium;
        // Matches on the GameObject name. An unknown name falls to High, so a renamed button
        // selects High.
        switch (toggle.name)
        {
            case "button_ultra":
                level = Level.Ultra;
                break;
            case "button_medium":
                level = Level.Medium;
                break;
            case "button_low":
                level = Level.Low;
                break;
            case "button_high":
            default:
                level = Level.High;
                break;
        }

        SetQuality(level);
    }

    void OnToggleAAChange(UnityEngine.UI.Toggle toggle, bool v)
    {
        // Example: button_4x stores 4, and SetAA writes an antiAliasing of 4.
        if (!v)
            return;
        switch (toggle.name)
        {
            case "button_2x":
                AA = 2;
                break;
            case "button_4x":
                AA = 4;
                break;
            case "button_8x":
                AA = 8;
                break;
            case "button_disable":
            default:
                AA = 0;
                break;
        }
        SetAA(AA);
    }
    void OnToggleVSyncChange(UnityEngine.UI.Toggle toggle, bool v)
    {
        // An unknown button name falls back to 1.
        if (!v)
            return;
        switch (toggle.name)
        {
            case "button_disable":
                vsync = 0;
                break;
            case "button_2":
                vsync = 2;
                break;
            case "button_1":
            default:
                vsync = 1;
                break;
        }
        SetVSync(vsync);
    }

    void OnToggleShadowsChange(UnityEngine.UI.Toggle toggle, bool v)
    {
        // An unknown button name falls back to Medium.
        if (!v)
            return;
        switch (toggle.name)
        {
            case "button_high":
                shadows_lvel = ShadowLevel.High;
                break;
            case "button_low":
                shadows_lvel = ShadowLevel.Low;
                break;
            case "button_medium":
            default:
                shadows_lvel = ShadowLevel.Medium;
                break;
        }
        SetShadows(shadows_lvel);
    }

    void OnToggleTextureChange(UnityEngine.UI.Toggle toggle, bool v)
    {
        // Example: button_half stores 1, so SetTexture drops one mip level.
        if (!v)
            return;
        switch(toggle.name)
        {
            case "button_half":
                texture_quality = 1;
                break;
            case "button_quarter":
                texture_quality = 2;
                break;
            case "button_full":
            default:
                texture_quality = 0;
                break;
        }
        SetTexture(texture_quality);
    }

    /// <summary>
    /// Switching the level loads that level's own antialiasing, vSync, shadow and texture values
    /// from the project's quality settings. These replace earlier values from the other setters,
    /// and UpdateUI then shows them.
    /// </summary>
    public static void SetQuality(Level level)
    {
        quality_level = level;
        UnityEngine.QualitySettings.SetQualityLevel((int)quality_level);
        if (Instance != null)
            Instance.UpdateUI();
    }

    /// <summary>
    /// Each level sets the shadowmask mode, resolution and distance together. Low gives Shadowmask,
    /// Low resolution and 20 units. Any level other than High or Low gets the Medium set at 30.
    /// </summary>
    public static void SetShadows(ShadowLevel level)
    {
        shadows_lvel = level;
        switch(shadows_lvel)
        {
            case ShadowLevel.High:
                UnityEngine.QualitySettings.shadowmaskMode = UnityEngine.ShadowmaskMode.DistanceShadowmask;
                UnityEngine.QualitySettings.shadowResolution = UnityEngine.ShadowResolution.High;
                UnityEngine.QualitySettings.shadowDistance = 50.0f;
                break;
            case ShadowLevel.Low:
                UnityEngine.QualitySettings.shadowmaskMode = UnityEngine.ShadowmaskMode.Shadowmask;
                UnityEngine.QualitySettings.shadowResolution = UnityEngine.ShadowResolution.Low;
                UnityEngine.QualitySettings.shadowDistance = 20.0f;
                break;
            default:
                UnityEngine.QualitySettings.shadowmaskMode = UnityEngine.ShadowmaskMode.Shadowmask;
                UnityEngine.QualitySettings.shadowResolution = UnityEngine.ShadowResolution.Medium;
                UnityEngine.QualitySettings.shadowDistance = 30.0f;
                break;
        }
        if (Instance != null)
            Instance.UpdateUI();
    }

    /// <summary>
    /// The value goes straight to masterTextureLimit with no range check.
    /// </summary>
    public static void SetTexture(int quality)
    {
        texture_quality = quality;
        UnityEngine.QualitySettings.masterTextureLimit = quality;
        if (Instance != null)
            Instance.UpdateUI();
    }

    public static void SetVSync(int vsync)
    {
        GraphicSettings.vsync = vsync;
        UnityEngine.QualitySettings.vSyncCount = vsync;
        if(Instance!=null)
            Instance.UpdateUI();
    }

    public static void SetAA(int aa)
    {
        AA = aa;
        UnityEngine.QualitySettings.antiAliasing = AA;
        if (Instance != null)
            Instance.UpdateUI();
    }

    /// <summary>
    /// Changes no QualitySettings. Instead it replaces GameBattle.Switches with a new ten-entry
    /// dictionary, so keys added there elsewhere are dropped. True enables every flag except
    /// SameModel, and false inverts all ten. The window refresh runs before the switches change.
    /// </summary>
    public static void EnableRealtimeLight(bool newvalue)
    {
        realtime_light = newvalue;
        if (Instance != null)
            Instance.UpdateUI();

        if(newvalue)
        {
            Battle.GameBattle.Switches = new Dictionary<string, bool>
            {
                {"Shadow", true },
                {"UI", true },
                {"WalkWave", true },
                {"HUD", true },
                {"CubeAnim", true },
                {"CubeJump", true },
                {"SameModel", false },
                {"Trail", true },
                {"Scene", true },
                {"Light", true }
            };
        }
        else
        {
            Battle.GameBattle.Switches = new Dictionary<string, bool>
            {
                {"Shadow", false },
                {"UI", false },
                {"WalkWave", false },
                {"HUD", false },
                {"CubeAnim", false },
                {"CubeJump", false },
                {"SameModel", true },
                {"Trail", false },
                {"Scene", false },
                {"Light", false }
            };
        }
    }
    /// <summary>
    /// Writes the flag to realtimeReflectionProbes, which UpdateUI reads back for its toggle.
    /// </summary>
    public static void EnableRealtimeReflection(bool newvalue)
    {
        realtime_reflection = newvalue;
        UnityEngine.QualitySettings.realtimeReflectionProbes = realtime_reflection;
        if (Instance != null)
            Instance.UpdateUI();
    }

    /// <summary>
    /// Only stores the flag and refreshes the window.
    /// </summary>
    public static void EnableFPS(bool newvalue)
    {
        showfps = newvalue;
        if (Instance != null)
            Instance.UpdateUI();
    }

    /// <summary>
    /// Only stores the flag and refreshes the window. Nothing in this class changes settings based
    /// on it.
    /// </summary>
    public static void EnableAutoChange(bool newvalue)
    {
        autoChange = newvalue;
        if (Instance != null)
            Instance.UpdateUI();
    }

   
}
