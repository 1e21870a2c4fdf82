// Stand-in for the DOTween tweening library (DG.Tweening): eased tweens advanced by the engine's
// player loop. A killed tween stops where it is and does not complete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    /// <summary>
    /// Only five of DOTween's eases exist here, and OutQuad stays the default, as in DOTween.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutSine, OutBack, InBack }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd }

    public class Tween
    {
        internal float m_duration, m_delay, m_elapsed;
        internal Ease m_ease = Ease.OutQuad;
        internal object m_id;
        internal UnityEngine.Object m_target;
        internal TweenCallback m_onComplete;
        internal Func<Action<float>> m_start;
        internal Action<float> m_apply;
        internal bool m_killed;

        internal bool Step(float dt)
        {
            if (m_target is object && !m_target) return true;
            m_elapsed += dt;
            if (m_elapsed < m_delay) return false;
            m_apply = m_apply ?? m_start();
            float t = m_duration <= 0 ? 1 : Math.Min(1, (m_elapsed - m_delay) / m_duration);
            m_apply(Evaluate(m_ease, t));
            if (t < 1) return false;
            m_onComplete?.Invoke();
            return true;
        }

        static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                default: return t * (2 - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static List<Tween> s_tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(null, duration, () => { float from = getter(); return t => setter(from + (endValue - from) * t); });

        public static int Kill(object targetOrId)
        {
            int killed = 0;
            foreach (var t in s_tweens.ToArray())
                if (Equals(t.m_id, targetOrId) || ReferenceEquals(t.m_target, targetOrId))
                {
                    t.m_killed = true;
                    s_tweens.Remove(t);
                    killed++;
                }
            return killed;
        }

        internal static Tweener Add(UnityEngine.Object target, float duration, Func<Action<float>> start)
        {
            var tween = new Tweener { m_target = target, m_duration = duration, m_start = start };
            s_tweens.Add(tween);
            return tween;
        }

        internal static void Step(float dt)
        {
            foreach (var t in s_tweens.ToArray())
                if (!t.m_killed && t.Step(dt)) s_tweens.Remove(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.m_id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Add(target, duration, () => { float from = target.alpha; return t => target.alpha = from + (endValue - from) * t; });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Add(target, duration, () => { Vector3 from = target.localScale; return t => target.localScale = Vector3.Lerp(from, endValue, t); });

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Add(target, duration, () =>
            {
                Vector3 from = target.localEulerAngles;
                // DOTween's DORotate turns the world rotation, and in Fast mode it takes the
                // shortest way round. This stub lerps the local Euler angles in every mode, so
                // from 350 to 10 degrees it turns back through 340 degrees, and WorldAxisAdd adds
                // to the local angles.
                Vector3 to = mode == RotateMode.WorldAxisAdd ? from + endValue : endValue;
                return t => target.localEulerAngles = Vector3.Lerp(from, to, t);
            });
    }
}
