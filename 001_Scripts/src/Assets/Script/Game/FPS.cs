/*
 * Measures frames per second over windows of at least one second of real time and shows the rate
 * in a child Text. When GraphicSettings.autoChange is on, it also steps GraphicSettings quality
 * down on low rates and up on high rates. Awake finds the label, Start sets the first sample
 * point, and Update samples and adjusts.
 */
using UnityEngine;
using UnityEngine.UI;

internal class FPS : MonoBehaviour
{
    private int lastframe;

    /// <summary>
    /// Start overwrites this before Update first runs, so this starting value never drives a
    /// sample.
    /// </summary>
    private float lasttime = 1000;

    private UnityEngine.UI.Text txt;

    private void Awake()
    {
        // Needs a Text somewhere under this object; if none is found, the next line throws.
        txt = transform.GetComponentInChildren<Text>();
        txt.text = string.Empty;
    }
    // Use this for initialization
    private void Start()
    {
        lastframe = Time.frameCount;
        lasttime = Time.realtimeSinceStartup;

        // Applies quality level index 2 once at startup, before any automatic adjustment.
        QualitySettings.SetQualityLevel(2);
    }

    private void Update()
    {
        txt.gameObject.SetActive(GraphicSettings.showfps);

        float count = Time.realtimeSinceStartup;
        // A sample closes once more than one second has passed. For example, 90 frames in 1.5 s
        // gives 60.0 FPS, shown as "FPS:60.0".
        if (count > lasttime + 1)
        {
            float fps = (Time.frameCount - lastframe) / (count - lasttime);
            txt.text = string.Format("FPS:{0:N1}", fps);
            lastframe = Time.frameCount;
            lasttime = count;

            if (GraphicSettings.autoChange)
            {
                // Below 20 FPS, turning off realtime reflection probes comes first and returns, so
                // the next sample decides whether quality must also drop.
                if (fps < 20 && QualitySettings.realtimeReflectionProbes == true)
                {
                    GraphicSettings.EnableRealtimeReflection(false);
                    return;
                }

                if (fps < 24)
                {
                    // Below 24 FPS the level drops one step; Low has no case and stays Low, though
                    // SetQuality is still called.
                    switch (GraphicSettings.quality_level)
                    {
                        case GraphicSettings.Level.Ultra:
                            {
                                GraphicSettings.quality_level = GraphicSettings.Level.High;
                            }
                            break;
                        case GraphicSettings.Level.High:
                            {
                                GraphicSettings.quality_level = GraphicSettings.Level.Medium;
                            }
                            break;
                        case GraphicSettings.Level.Medium:
                            {
                                GraphicSettings.quality_level = GraphicSettings.Level.Low;
                            }
                            break;
                    }
                    GraphicSettings.SetQuality(GraphicSettings.quality_level);
                    return;
                }
                else if (fps > 48)
                {
                    // Above 48 FPS the level rises one step and Ultra stays Ultra; rates from 24
                    // to 48 leave quality unchanged.
                    switch (GraphicSettings.quality_level)
                    {
                        case GraphicSettings.Level.Low:
                            {
                                GraphicSettings.quality_level = GraphicSettings.Level.Medium;
                            }
                            break;
                        case GraphicSettings.Level.Medium:
                            {
                                GraphicSettings.quality_level = GraphicSettings.Level.High;
                            }
                            break;
                        case GraphicSettings.Level.High:
                            {
                                GraphicSettings.quality_level = GraphicSettings.Level.Ultra;
                            }
                            break;
                    }
                    GraphicSettings.SetQuality(GraphicSettings.quality_level);
                }
            }
        }
    }
}
