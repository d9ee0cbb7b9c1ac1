// Stand-in for the Unity engine: built-in components (Camera, Canvas, Animator, AudioSource, Renderer) and RectTransformUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Picks the first active, enabled camera named "Main Camera", or else the first active one
        /// found; Unity instead looks for an enabled camera tagged MainCamera and gives null when
        /// there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var r in Engine.roots.ToArray())
                    foreach (var c in r.GetComponentsInChildren<Camera>())
                    {
                        if (!c.isActiveAndEnabled) continue;
                        if (c.name == "Main Camera") return c;
                        first ??= c;
                    }
                return first;
            }
        }
        float Scale(float z) => orthographic ? Screen.height / (2f * orthographicSize) : Screen.height / (2f * Math.Max(z, 1e-4f) * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f));
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var rel = Quaternion.Inverse(transform.localRotation) * (position - transform.position);
            float k = Scale(rel.z);
            return new Vector3(Screen.width / 2f + rel.x * k, Screen.height / 2f + rel.y * k, rel.z);
        }
        Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = Scale(position.z);
            var rel = new Vector3((position.x - Screen.width / 2f) / k, (position.y - Screen.height / 2f) / k, position.z);
            return transform.position + transform.localRotation * rel;
        }
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f));
            return orthographic ? new Ray(near, transform.localRotation * Vector3.forward) : new Ray(transform.position, near - transform.position);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state != null && (state == name || state.EndsWith("." + name));
    }

    public sealed class Animator : Behaviour
    {
        string state;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public void Play(string stateName) => state = stateName;
        /// <summary>
        /// The layer index is ignored, and the state is whatever Play last set; in Unity the state
        /// comes from the given layer and its transitions.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        float started, pausedAt;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        float Elapsed => (paused ? pausedAt : Time.time) - started;
        float Length => clip != null && clip.length > 0 ? clip.length : 1f;
        public bool isPlaying => playing && !paused && clip != null && (loop || Elapsed < Length);
        public float time { get => clip == null || !playing ? 0f : loop ? Elapsed % Length : Math.Min(Elapsed, Length); set => started = (paused ? pausedAt : Time.time) - value; }
        public void Play() { playing = true; paused = false; started = Time.time; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; started += Time.time - pausedAt; } }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public Material material { get => m_Material ??= new Material(name); set => m_Material = value; }
    }
    public class MeshRenderer : Renderer { }

    public static class RectTransformUtility
    {
        // UI space: the screen centre is the origin, one unit per pixel
        static Vector3 ScreenToUI(Vector2 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0);
        /// <summary>
        /// The camera is ignored and the result is always true; Unity gives false when the screen
        /// ray misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = ScreenToUI(screenPoint) - (rect != null ? rect.position : Vector3.zero);
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ScreenToUI(screenPoint);
            if (rect != null) worldPoint.z = rect.position.z;
            return true;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rt = child as RectTransform;
            var r = rt != null ? rt.rect : default;
            var offset = child.position - (root != null ? root.position : Vector3.zero);
            return new Bounds(offset + (Vector3)r.center, new Vector3(r.width, r.height, 0));
        }
    }
}
