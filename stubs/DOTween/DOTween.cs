// Stand-in for DOTween (DG.Tweening): tweens run on the frame loop for their duration, then take the end value and call OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Unset, Linear, OutQuad, OutBounce, Flash }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360 }
	public enum PathType { Linear, CatmullRom }
	public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

	public abstract class Tween
	{
		public object id;
		internal object target;
		internal float delay, duration, position, waited;
		internal int loops = 1, completedLoops;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onStart, onUpdate, onComplete;
		internal bool active = true, started;

		public bool IsActive() { return active; }

		// Complete (finite loops only) jumps to the end value and calls OnComplete first.
		public void Kill(bool complete = false)
		{
			if (!active) return;
			active = false;
			if (!complete || loops < 0) return;
			if (!started) { started = true; Capture(); }
			int last = Math.Max(loops, 1) - 1;
			Apply(loopType == LoopType.Yoyo && last % 2 == 1 ? 0f : 1f, loopType == LoopType.Incremental ? last : 0);
			if (onComplete != null) onComplete();
		}

		internal abstract void Capture();

		// p: eased progress in the loop; n: loops already added on (incremental loops).
		internal abstract void Apply(float p, int n);

		internal float Eased(float p)
		{
			// This stub gives a curve only to OutQuad and Unset and runs every other ease,
			// OutBounce and Flash included, linearly, whereas DOTween applies each named ease
			// curve.
			if (ease == Ease.Unset || ease == Ease.OutQuad) return p * (2f - p);
			return p;
		}

		internal void Step(float dt)
		{
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null) { active = false; return; }
			if (!started)
			{
				waited += dt;
				if (waited < delay) return;
				dt = waited - delay;
				started = true;
				Capture();
				if (onStart != null) onStart();
			}
			position += dt;
			bool loopEnd = position >= duration;
			float p = Eased(loopEnd ? 1f : position / duration);
			if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) p = 1f - p;
			Apply(p, loopType == LoopType.Incremental ? completedLoops : 0);
			if (onUpdate != null) onUpdate();
			if (!loopEnd) return;
			completedLoops++;
			if (loops >= 0 && completedLoops >= Math.Max(loops, 1))
			{
				active = false;
				if (onComplete != null) onComplete();
				return;
			}
			position = duration > 0f ? Mathf.Min(position - duration, duration) : 0f;
		}
	}

	public class Tweener : Tween
	{
		internal Action capture;
		internal Action<float, int> apply;

		internal override void Capture() { if (capture != null) capture(); }
		internal override void Apply(float p, int n) { apply(p, n); }
	}

	public class Sequence : Tween
	{
		readonly List<Tween> items = new List<Tween>();

		public Sequence() { ease = Ease.Linear; }

		// The tween is played by the sequence from now on, after the ones before it.
		public Sequence Append(Tween t)
		{
			DOTween.tweens.Remove(t);
			items.Add(t);
			duration += t.delay + t.duration;
			return this;
		}

		internal override void Capture() { }

		internal override void Apply(float p, int n)
		{
			float time = p * duration, start = 0f;
			foreach (Tween t in items)
			{
				if (time >= start + t.delay)
				{
					if (!t.started) { t.started = true; t.Capture(); }
					t.Apply(t.Eased(t.duration > 0f ? Mathf.Clamp01((time - start - t.delay) / t.duration) : 1f), n);
				}
				start += t.delay + t.duration;
			}
		}
	}

	class DOTweenRunner : MonoBehaviour
	{
		void Update() { DOTween.Step(Time.deltaTime); }
	}

	public static class DOTween
	{
		internal static List<Tween> tweens = new List<Tween>();
		static DOTweenRunner sRunner;

		internal static T Add<T>(T t) where T : Tween
		{
			if (sRunner == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sRunner = go.AddComponent<DOTweenRunner>();
			}
			tweens.Add(t);
			return t;
		}

		internal static void Step(float dt)
		{
			foreach (Tween t in tweens.ToArray()) if (t.active) t.Step(dt);
			tweens.RemoveAll(delegate(Tween t) { return !t.active; });
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float from = 0f;
			return Make(null, duration, delegate { from = getter(); }, delegate(float p, int n) { setter(from + (endValue - from) * (n + p)); });
		}

		// Kills the tweens with this id or target; returns how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || !(object.Equals(t.id, targetOrId) || object.Equals(t.target, targetOrId))) continue;
				t.Kill(complete);
				count++;
			}
			return count;
		}

		internal static Tweener Make(object target, float duration, Action capture, Action<float, int> apply)
		{
			Tweener t = new Tweener();
			t.target = target;
			t.duration = duration;
			t.capture = capture;
			t.apply = apply;
			return Add(t);
		}

		internal static Tweener Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
		{
			Vector3 from = Vector3.zero;
			return Make(target, duration, delegate { from = get(); }, delegate(float p, int n) { set(from + (end - from) * (n + p)); });
		}

		internal static Tweener Rotate(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, RotateMode mode)
		{
			Vector3 from = Vector3.zero, to = end;
			return Make(target, duration, delegate
			{
				from = get();
				// Fast: the shortest way round on each axis; FastBeyond360: the angles as given.
				if (mode == RotateMode.Fast)
					to = from + new Vector3(Turn(from.x, end.x), Turn(from.y, end.y), Turn(from.z, end.z));
			}, delegate(float p, int n) { set(from + (to - from) * (n + p)); });
		}

		static float Turn(float from, float to)
		{
			float d = (to - from) % 360f;
			return d > 180f ? d - 360f : (d < -180f ? d + 360f : d);
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored in this stub; in DOTween, true rounds the tweened value to whole
		/// numbers.
		/// </summary>
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{
			float from = 0f;
			return DOTween.Make(t, duration, delegate { from = t.localPosition.y; }, delegate(float p, int n)
			{
				Vector3 pos = t.localPosition;
				pos.y = from + (endValue - from) * (n + p);
				t.localPosition = pos;
			});
		}

		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
		{
			return DOTween.Vector(t, duration, delegate { return t.localScale; }, delegate(Vector3 v) { t.localScale = v; }, endValue);
		}

		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Rotate(t, duration, delegate { return t.eulerAngles; }, delegate(Vector3 v) { t.eulerAngles = v; }, endValue, mode);
		}

		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Rotate(t, duration, delegate { return t.localEulerAngles; }, delegate(Vector3 v) { t.localEulerAngles = v; }, endValue, mode);
		}

		// Out towards punch and back, vibrato times; ends where it started.
		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Vector3 from = Vector3.one;
			Tweener tw = DOTween.Make(t, duration, delegate { from = t.localScale; },
				delegate(float p, int n) { t.localScale = from + punch * (Mathf.Sin(p * Mathf.PI * Mathf.Max(1, vibrato)) * (1f - p * elasticity * 0.5f)); });
			tw.ease = Ease.Linear;
			return tw;
		}

		// Along the straight lines from the current position through the points, at even speed (curves are not drawn).
		public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
		{
			List<Vector3> pts = new List<Vector3>();
			return DOTween.Make(t, duration, delegate { pts.Clear(); pts.Add(t.localPosition); pts.AddRange(path); }, delegate(float p, int n)
			{
				float total = 0f;
				for (int i = 1; i < pts.Count; i++) total += Vector3.Distance(pts[i - 1], pts[i]);
				float d = p * total;
				for (int i = 1; i < pts.Count; i++)
				{
					float seg = Vector3.Distance(pts[i - 1], pts[i]);
					if (d <= seg || i == pts.Count - 1)
					{
						t.localPosition = seg > 0f ? Vector3.Lerp(pts[i - 1], pts[i], d / seg) : pts[i];
						return;
					}
					d -= seg;
				}
			});
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}
