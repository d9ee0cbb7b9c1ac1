// Stand-in for the LeanTween plug-in: the tweens the game starts, run each frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This stub defines only linear and easeOutCirc of LeanTween's many ease types.
/// </summary>
public enum LeanTweenType { linear, easeOutCirc }

public class LTDescr
{
	internal enum Kind { Alpha, Move, MoveLocalY, RotateAround, Size, Call }

	public Transform trans;
	public bool toggle = true;
	public int uniqueId { get; internal set; }

	internal Kind kind;
	internal GameObject target;
	internal Vector3 from, to;
	internal Quaternion fromRotation;
	internal bool hasFrom;
	internal float delay, time, passed, angle;
	internal bool started;
	internal int loops = 1;
	internal bool onCompleteOnStart;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
	public LTDescr setOnCompleteOnStart(bool onCompleteOnStart) { this.onCompleteOnStart = onCompleteOnStart; return this; }
	public LTDescr setRepeat(int repeat) { loops = repeat; return this; }

	internal void Begin()
	{
		started = true;
		if (!hasFrom) from = Current();
		if (kind == Kind.RotateAround) fromRotation = trans.localRotation;
	}

	Vector3 Current()
	{
		switch (kind)
		{
			case Kind.Alpha: { var g = trans.GetComponent<Graphic>(); return new Vector3(g != null ? g.color.a : 1f, 0, 0); }
			case Kind.Move: return ((RectTransform)trans).anchoredPosition3D;
			case Kind.MoveLocalY: return new Vector3(trans.localPosition.y, 0, 0);
			case Kind.Size: { var s = ((RectTransform)trans).sizeDelta; return new Vector3(s.x, s.y, 0); }
			default: return new Vector3(0, 0, 0);
		}
	}

	internal void Apply(float ratio)
	{
		float e = ease == LeanTweenType.easeOutCirc ? (float)Math.Sqrt(1 - (ratio - 1) * (ratio - 1)) : ratio;
		var v = new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e);
		switch (kind)
		{
			case Kind.Alpha: SetAlpha(trans, v.x); break;
			case Kind.Move: ((RectTransform)trans).anchoredPosition3D = v; break;
			case Kind.MoveLocalY: { var p = trans.localPosition; trans.localPosition = new Vector3(p.x, v.x, p.z); break; }
			case Kind.Size: ((RectTransform)trans).sizeDelta = new Vector2(v.x, v.y); break;
			case Kind.RotateAround:
				{
					float m = to.magnitude, a = m > 0 ? angle * e / m : 0;
					trans.localRotation = fromRotation * Quaternion.Euler(new Vector3(to.x * a, to.y * a, to.z * a));
					break;
				}
		}
	}

	static void SetAlpha(Transform t, float alpha)
	{
		var g = t.GetComponent<Graphic>();
		if (g != null) { var c = g.color; c.a = alpha; g.color = c; }
		for (int i = 0; i < t.childCount; i++) SetAlpha(t.GetChild(i), alpha);
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTweenRunner runner;
	static int lastId;

	static LTDescr Push(Transform trans, LTDescr.Kind kind, Vector3 to, float time)
	{
		if (runner == null)
		{
			var go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTweenRunner>();
		}
		var d = new LTDescr { kind = kind, target = trans.gameObject, trans = trans, to = to, time = time, uniqueId = ++lastId };
		tweens.Add(d);
		return d;
	}

	public static LTDescr alpha(RectTransform rectTrans, float to, float time) { return Push(rectTrans, LTDescr.Kind.Alpha, new Vector3(to, 0, 0), time); }
	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) { return Push(rectTrans, LTDescr.Kind.Move, to, time); }
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Push(gameObject.transform, LTDescr.Kind.MoveLocalY, new Vector3(to, 0, 0), time); }
	public static LTDescr size(RectTransform rectTrans, Vector2 to, float time) { return Push(rectTrans, LTDescr.Kind.Size, new Vector3(to.x, to.y, 0), time); }

	public static LTDescr rotateAround(RectTransform rectTrans, Vector3 axis, float add, float time)
	{
		var d = Push(rectTrans, LTDescr.Kind.RotateAround, axis, time);
		d.angle = add;
		return d;
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		var d = Push(gameObject.transform, LTDescr.Kind.Call, new Vector3(0, 0, 0), delayTime);
		d.onComplete = callback;
		return d;
	}

	public static void cancel(GameObject gameObject)
	{
		foreach (var d in tweens) if (d.toggle && (object)d.target == gameObject) d.toggle = false;
	}

	public static void cancel(int uniqueId)
	{
		foreach (var d in tweens) if (d.uniqueId == uniqueId) d.toggle = false;
	}

	internal static void Update(float dt)
	{
		int count = tweens.Count;
		for (int i = 0; i < count; i++)
		{
			var d = tweens[i];
			if (!d.toggle) continue;
			if (d.target == null) { d.toggle = false; continue; }
			try { Step(d, dt); }
			catch (Exception e) { d.toggle = false; Debug.LogException(e); }
		}
		tweens.RemoveAll(d => !d.toggle);
	}

	static void Step(LTDescr d, float dt)
	{
		if (d.delay > 0)
		{
			d.delay -= dt;
			if (d.delay > 0) return;
			dt = -d.delay;
			d.delay = 0;
		}
		if (!d.started)
		{
			d.Begin();
			if (d.onCompleteOnStart) d.onComplete?.Invoke();
			if (!d.toggle || d.target == null) return;
		}
		d.passed += dt;
		float ratio = d.time <= 0 ? 1 : Math.Min(1f, d.passed / d.time);
		d.Apply(ratio);
		if (ratio < 1) return;
		if (!d.onCompleteOnStart) d.onComplete?.Invoke();
		if (d.loops < 0 || --d.loops > 0)
		{
			d.passed = d.time > 0 ? d.passed - d.time : 0;
			if (d.onCompleteOnStart && d.toggle && d.target != null) d.onComplete?.Invoke();
		}
		else d.toggle = false;
	}

	internal static void Clear() { tweens.Clear(); }
}

sealed class LeanTweenRunner : MonoBehaviour
{
	void Update() { LeanTween.Update(Time.deltaTime); }
	void OnDestroy() { LeanTween.Clear(); }
}
