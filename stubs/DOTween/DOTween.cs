// Stand-in for DOTween (DG.Tweening), a small working replacement: tweens run with the engine's
// frames, take their start value when they start (after their delay), play at once and are killed
// when complete. Only the forms the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only four eases, while DOTween's Ease has many more.
    /// </summary>
    public enum Ease { Linear, OutQuad, InExpo, OutBack }

    /// <summary>
    /// This stub has no Incremental loop type, which DOTween's LoopType also offers.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete, onUpdate;
        internal bool isSequenced, started, completed, killed;
        float elapsed;

        internal abstract float Duration { get; }
        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + Duration * loops; } }

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(elapsed);
        }

        /// <summary>Places the tween at time t of its own timeline (delay included).</summary>
        internal virtual void Goto(float t)
        {
            if (killed || completed || t < delay) return;
            if (!started) { started = true; Begin(); }
            float local = t - delay;
            bool done = loops >= 0 && local >= Duration * loops;
            float p;
            if (Duration <= 0f) p = 1f;
            else
            {
                if (done) local = Duration * loops;
                int loop = (int)(local / Duration);
                p = local / Duration - loop;
                if (done && loops > 0) { loop = loops - 1; p = 1f; }
                if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            }
            Apply(Evaluate(ease, p));
            if (onUpdate != null) onUpdate();
            if (done)
            {
                completed = true;
                if (onComplete != null) onComplete();
            }
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float p);

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && !completed)
            {
                Goto(loops < 0 ? delay + Duration : FullDuration);
            }
            killed = true;
        }

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InExpo: return p <= 0f ? 0f : (float)Math.Pow(2, 10 * (p - 1));
                case Ease.OutBack:
                    float s = 1.70158f, q = p - 1f;
                    return q * q * ((s + 1f) * q + s) + 1f;
                default: return 1f - (1f - p) * (1f - p);
            }
        }
    }

    /// <summary>A tween of one value between its start and end.</summary>
    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action begin;
        readonly Action<float> apply;

        internal Tweener(float duration, Action begin, Action<float> apply)
        {
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
        }

        internal override float Duration { get { return duration; } }
        internal override void Begin() { begin(); }
        internal override void Apply(float p) { apply(p); }
    }

    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float end, lastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration { get { return end; } }

        public Sequence Append(Tween t)
        {
            Insert(end, t);
            return this;
        }

        public Sequence Join(Tween t)
        {
            Insert(lastStart, t);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            end += interval;
            return this;
        }

        void Insert(float at, Tween t)
        {
            DOTween.active.Remove(t);
            t.isSequenced = true;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastStart = at;
            end = Math.Max(end, at + t.FullDuration);
        }

        internal override void Goto(float t)
        {
            if (killed || completed || t < delay) return;
            started = true;
            float local = t - delay;
            foreach (KeyValuePair<float, Tween> item in items)
            {
                if (local >= item.Key) item.Value.Goto(local - item.Key);
            }
            if (onUpdate != null) onUpdate();
            if (local >= end)
            {
                completed = true;
                if (onComplete != null) onComplete();
            }
        }

        internal override void Apply(float p) { }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            active.Add(t);
            return t;
        }

        /// <summary>Called by the engine stand-in once a frame.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in active.ToArray())
            {
                if (!t.isSequenced && !t.killed) t.Advance(deltaTime);
            }
            active.RemoveAll(t => t.killed || t.completed || t.isSequenced);
        }

        /// <summary>
        /// Here this only empties the update list. The tweens are not marked killed, so references
        /// to them still accept Kill and read as unfinished. DOTween's KillAll, by contrast, kills
        /// every tween.
        /// </summary>
        internal static void KillAll() { active.Clear(); }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Add(new Tweener(duration, () => start = getter(), p => setter(start + (endValue - start) * p)));
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return Add(new Tweener(duration, () => start = getter(), p => setter(start + (endValue - start) * p)));
        }

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            Color start = Color.white;
            return Add(new Tweener(duration, () => start = getter(), p => setter(LerpColor(start, endValue, p))));
        }

        /// <summary>The virtual form: no getter, from and to given.</summary>
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(duration, () => { }, p => setter(startValue + (endValue - startValue) * p)));
        }

        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            Color start = Color.white;
            return Add(new Tweener(duration, () => start = getter(), p =>
            {
                Color c = start;
                c.a = start.a + (endValue - start.a) * p;
                setter(c);
            }));
        }

        static Color LerpColor(Color a, Color b, float p)
        {
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }

    /// <summary>The DO... shortcuts the game calls.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);
        }

        public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => (Vector3)target.position, v => target.MovePosition(v), endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.To(() => target.orthographicSize, s => target.orthographicSize = s, endValue, duration);
        }

        public static Tweener DOTime(this TrailRenderer target, float endValue, float duration)
        {
            return DOTween.To(() => target.time, t => target.time = t, endValue, duration);
        }
    }
}
