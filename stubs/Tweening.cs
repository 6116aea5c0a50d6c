// Stand-in for DOTween (DG.Tweening) and LeanTween: one small tween engine under both. A tween starts when
// made, is first applied on the next frame's tween step, eases from the value it finds to its target over
// its duration, then calls its completion callback. StandIn.World steps it once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public enum Ease { Linear, InOutSine, OutCubic, OutExpo, InOutExpo, OutElastic, OutBounce }
    public enum PathType { Linear, CatmullRom }

    public class Tween
    {
        internal static readonly List<Tween> all = new List<Tween>();
        internal object target;
        internal int id;
        internal float duration, elapsed;
        /// <summary>
        /// Tweens made through the DOTween shortcuts start with Linear here, whereas DOTween
        /// defaults to OutQuad.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal int loops = 1, loopsDone;
        internal bool pingPong, started, killed, playing = true;
        internal Action begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        internal Tween() { all.Add(this); }
        public void Play() { playing = true; }
        public void Pause() { playing = false; }

        internal void Step(float deltaTime)
        {
            if (!started) { started = true; begin?.Invoke(); }
            elapsed += deltaTime;
            float p = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            bool backwards = pingPong && loopsDone % 2 == 1;
            apply(Eases.Evaluate(ease, backwards ? 1 - p : p));
            if (p < 1) return;
            if (loops < 0 || ++loopsDone < loops) { elapsed = duration <= 0 ? 0 : elapsed - duration; return; }
            killed = true;
            onComplete?.Invoke();
        }

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener
            {
                target = target, duration = duration,
                begin = () => start = getter(),
                apply = p => setter(lerp(start, endValue, p))
            };
        }
        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
    }

    public class Tweener : Tween { }

    static class Eases
    {
        public static float Evaluate(Ease ease, float p)
        {
            const float c4 = (float)(2 * Math.PI / 3);
            switch (ease)
            {
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * p) - 1) / 2);
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - p, 3);
                case Ease.OutExpo: return p >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * p);
                case Ease.InOutExpo:
                    if (p <= 0 || p >= 1) return p;
                    return p < 0.5f ? (float)Math.Pow(2, 20 * p - 10) / 2 : (2 - (float)Math.Pow(2, -20 * p + 10)) / 2;
                case Ease.OutElastic:
                    if (p <= 0 || p >= 1) return p;
                    return (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * c4) + 1);
                case Ease.OutBounce:
                    const float n1 = 7.5625f, d1 = 2.75f;
                    if (p < 1 / d1) return n1 * p * p;
                    if (p < 2 / d1) { p -= 1.5f / d1; return n1 * p * p + 0.75f; }
                    if (p < 2.5 / d1) { p -= 2.25f / d1; return n1 * p * p + 0.9375f; }
                    p -= 2.625f / d1; return n1 * p * p + 0.984375f;
                default: return p;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// amplitude and period are ignored in this stub, whereas DOTween uses them to shape
        /// elastic and back eases.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener { duration = duration, apply = p => onVirtualUpdate(Tween.Lerp(from, to, p)) };
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v; }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tween.To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, Tween.Lerp);
        }
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tween.To(target, () => target.volume, v => target.volume = v, endValue, duration, Tween.Lerp);
        }
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tween.To(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
        }
        public static Tweener DOText(this TMP_Text target, string endValue, float duration)
        {
            return Tween.To(target, () => 0f, p => target.text = endValue.Substring(0, (int)Math.Round(endValue.Length * Math.Clamp(p, 0, 1))), 1f, duration, Tween.Lerp);
        }
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tween.To<Vector3>(target, () => target.sizeDelta, v => target.sizeDelta = Snap(v, snapping), endValue, duration, Vector3.LerpUnclamped);
        }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tween.To(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, Vector3.LerpUnclamped);
        }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tween.To(target, () => target.localPosition.x,
                x => target.localPosition = Snap(new Vector3(x, target.localPosition.y, target.localPosition.z), snapping), endValue, duration, Tween.Lerp);
        }
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tween.To(target, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration, Tween.Lerp);
        }
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tween.To(target, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration, Tween.Lerp);
        }
        /// <summary>
        /// vibrato and randomness are ignored and a new random x and y offset is picked every
        /// frame, whereas DOTween uses them to set how many shakes there are and how far their
        /// directions vary.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            return new Tweener
            {
                target = target, duration = duration,
                begin = () => start = target.localPosition,
                apply = p =>
                {
                    float amount = p >= 1 ? 0 : strength * (fadeOut ? 1 - p : 1);
                    var offset = new Vector3(UnityEngine.Random.Range(-amount, amount), UnityEngine.Random.Range(-amount, amount), 0);
                    target.localPosition = Snap(start + offset, snapping);
                }
            };
        }
        /// <summary>
        /// pathType is ignored: the path is always straight segments, each getting an equal share
        /// of the duration whatever its length, whereas DOTween curves through the points for
        /// CatmullRom and moves at a speed set by path length.
        /// </summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            var points = new List<Vector3>();
            return new Tweener
            {
                target = target, duration = duration,
                begin = () => { points.Add(target.localPosition); points.AddRange(path); },
                apply = p =>
                {
                    float position = p * (points.Count - 1);
                    int segment = Math.Min((int)position, points.Count - 2);
                    target.localPosition = Vector3.LerpUnclamped(points[segment], points[segment + 1], position - segment);
                }
            };
        }
        public static int DOKill(this Component target)
        {
            var killed = Tween.all.Where(t => t.target == (object)target && !t.killed).ToList();
            killed.ForEach(t => t.killed = true);
            return killed.Count;
        }
    }
}

public enum LeanTweenType { linear, easeInOutSine, easeInOutExpo, easeOutExpo }

public class LTDescr
{
    internal DG.Tweening.Tweener tween;
    public int id { get { return tween.id; } }
    public LTDescr setOnComplete(Action onComplete) { tween.onComplete = () => onComplete(); return this; }
    public LTDescr setEase(LeanTweenType easeType)
    {
        tween.ease = easeType == LeanTweenType.easeInOutSine ? DG.Tweening.Ease.InOutSine
            : easeType == LeanTweenType.easeInOutExpo ? DG.Tweening.Ease.InOutExpo
            : easeType == LeanTweenType.easeOutExpo ? DG.Tweening.Ease.OutExpo : DG.Tweening.Ease.Linear;
        return this;
    }
    public LTDescr setEaseInOutExpo() { return setEase(LeanTweenType.easeInOutExpo); }
    public LTDescr setEaseOutExpo() { return setEase(LeanTweenType.easeOutExpo); }
    public LTDescr setLoopPingPong() { tween.loops = -1; tween.pingPong = true; return this; }
}

public static class LeanTween
{
    static int lastId;

    static LTDescr Describe(GameObject gameObject, DG.Tweening.Tweener tween)
    {
        tween.target = gameObject;
        tween.id = ++lastId;
        return new LTDescr { tween = tween };
    }
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Describe(gameObject, DG.Tweening.Tween.To(t, () => t.position, v => t.position = v, to, time, Vector3.LerpUnclamped));
    }
    /// <summary>
    /// Real LeanTween moves a RectTransform's anchoredPosition3D; this stub moves its
    /// localPosition, which differs whenever anchors or pivot are not centred.
    /// </summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) { return moveLocal(rectTrans.gameObject, to, time); }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Describe(gameObject, DG.Tweening.Tween.To(t, () => t.localPosition, v => t.localPosition = v, to, time, Vector3.LerpUnclamped));
    }
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Describe(gameObject, DG.Tweening.Tween.To(t, () => t.localEulerAngles, v => t.localEulerAngles = v, to, time, Vector3.LerpUnclamped));
    }
    public static void cancel(GameObject gameObject)
    {
        foreach (var t in DG.Tweening.Tween.all.Where(t => t.target == (object)gameObject)) t.killed = true;
    }
    public static void cancel(int uniqueId)
    {
        foreach (var t in DG.Tweening.Tween.all.Where(t => t.id == uniqueId && uniqueId != 0)) t.killed = true;
    }
}
