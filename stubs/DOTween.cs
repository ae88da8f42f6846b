// Stand-in for DOTween (DG.Tweening): tweens that move their values over the engine's frames on
// game time. Tweeners (ToAlpha, Transform.DOLocalMoveX/Y, DOScale) take their start value when
// they begin (after any delay); Sequences place tweens on one timeline (Append, AppendInterval,
// Insert). SetEase, SetDelay, OnComplete. The default ease is OutQuad, as in DOTween.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, InQuad, OutQuad, InCirc }

	public abstract class Tween
	{
		internal object target;
		internal float delay, duration, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal Action onComplete;
		internal bool begun, complete, killed, nested;

		public void Kill(bool complete = false)
		{
			if (killed) return;
			if (complete && !this.complete) Goto(delay + duration);
			killed = true;
		}

		/// <summary>Moves the tween to time t on its own timeline (delay included).</summary>
		internal void Goto(float t)
		{
			if (killed || complete) return;
			if (target is UnityEngine.Object o && o == null) { killed = true; return; }
			if (t < delay - Epsilon) return;
			if (!begun) { begun = true; Begin(); }
			float p = t - delay >= duration - Epsilon ? 1f : (t - delay) / duration;
			Apply(p, t - delay);
			if (p >= 1f)
			{
				complete = true;
				if (onComplete != null)
				{
					try { onComplete(); }
					catch (Exception e) { Host.Exceptions.Add(e); UnityEngine.Debug.LogException(e); }
				}
			}
		}

		// frame times do not add up exactly to a tween's duration
		internal const float Epsilon = 1e-4f;

		internal abstract void Begin();
		internal abstract void Apply(float progress, float time);
	}

	public class Tweener : Tween
	{
		private readonly Func<float> get;
		private readonly Action<float> set;
		private readonly float end;
		private float start;

		internal Tweener(object target, Func<float> get, Action<float> set, float end, float duration)
		{
			this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
			DOTween.Add(this);
		}

		internal override void Begin() { start = get(); }
		internal override void Apply(float p, float time) { set(start + (end - start) * DOTween.Evaluate(ease, p)); }
	}

	public sealed class Sequence : Tween
	{
		private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

		internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

		public Sequence Append(Tween t) { return Insert(duration, t); }
		public Sequence AppendInterval(float interval) { duration += interval; return this; }
		public Sequence Insert(float atPosition, Tween t)
		{
			t.nested = true;
			items.Add(new KeyValuePair<float, Tween>(atPosition, t));
			duration = Math.Max(duration, atPosition + t.delay + t.duration);
			return this;
		}

		internal override void Begin() { }
		internal override void Apply(float p, float time)
		{
			// The sequence's own ease is never applied here, since time goes straight to each
			// nested tween; DOTween eases a Sequence's whole timeline.
			foreach (var item in items.OrderBy(i => i.Key).ToList())
				if (time >= item.Key - Epsilon) item.Value.Goto(time - item.Key);
		}
	}

	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();

		internal static void Add(Tween t) { tweens.Add(t); }

		public static Sequence Sequence() { return new Sequence(); }

		/// <summary>Tweens only the alpha of a colour.</summary>
		public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
		{
			return new Tweener(null, () => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration);
		}

		public static int KillAll(bool complete = false)
		{
			int n = tweens.Count;
			foreach (var t in tweens.ToList()) t.Kill(complete);
			tweens.Clear();
			return n;
		}

		/// <summary>Advances every running tween by dt (called by the engine once a frame).</summary>
		internal static void Tick(float dt)
		{
			foreach (var t in tweens.ToList())
			{
				if (t.nested) continue;
				t.elapsed += dt;
				try { t.Goto(t.elapsed); }
				catch (Exception e) { t.killed = true; Host.Exceptions.Add(e); UnityEngine.Debug.LogException(e); }
			}
			tweens.RemoveAll(t => t.killed || t.complete);
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
				default: return 1f - (1f - t) * (1f - t); // OutQuad
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return new Tweener(target, () => target.localPosition.x, v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration);
		}
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return new Tweener(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration);
		}
		/// <summary>Scales from the current scale to endValue (all three axes on one curve).</summary>
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new ScaleTweener(target, endValue, duration);
		}
	}

	internal sealed class ScaleTweener : Tweener
	{
		internal ScaleTweener(Transform target, Vector3 end, float duration) : base(target, null, null, 1f, duration)
		{
			Vector3 from = Vector3.zero;
			getFrom = () => from = target.localScale;
			setP = p => target.localScale = from + (end - from) * p;
		}
		private readonly Func<Vector3> getFrom;
		private readonly Action<float> setP;
		internal override void Begin() { getFrom(); }
		internal override void Apply(float p, float time) { setP(DOTween.Evaluate(ease, p)); }
	}
}
