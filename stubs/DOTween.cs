// Stand-in for DOTween (DG.Tweening), the tween library, which no registry serves: tweens of a Transform's
// scale and local position, advanced each frame by a component of the library's own, as DOTween does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only two eases exist in this stub, while the library has many more; OutQuad is the default
    /// here as it is there.
    /// </summary>
    public enum Ease { OutQuad, Linear }

    public class Tweener
    {
        internal Component target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 endValue;
        internal float duration;
        internal bool snapping;
        internal bool killed;
        float delay, elapsed;
        bool started;
        Vector3 startValue;
        Ease ease = Ease.OutQuad;
        Action onComplete;

        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener OnComplete(Action action) { onComplete = action; return this; }

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay) return;
            if (!started)
            {
                started = true;
                startValue = getter();
            }
            float t = duration > 0 ? Math.Min(1, (elapsed - delay) / duration) : 1;
            var value = t >= 1 ? endValue : startValue + (endValue - startValue) * (ease == Ease.Linear ? t : t * (2 - t));
            setter(snapping ? new Vector3(MathF.Round(value.x), MathF.Round(value.y), MathF.Round(value.z)) : value);
            if (t < 1) return;
            onComplete?.Invoke();
            killed = true;
        }

        internal void Rewind()
        {
            if (started) setter(startValue);
            killed = true;
        }
    }

    /// <summary>The library's own component: it advances every tween once a frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        static readonly List<Tweener> tweens = new List<Tweener>();
        static GameObject host;

        internal static Tweener Add(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            if (host == null || !host.inScene)
            {
                tweens.Clear();
                host = new GameObject("[DOTween]");
                host.AddComponent<DOTweenComponent>();
            }
            var tween = new Tweener { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration, snapping = snapping };
            tweens.Add(tween);
            return tween;
        }

        internal static void Rewind(Component target)
        {
            foreach (var tween in tweens.Where(t => t.target == target && !t.killed).ToList()) tween.Rewind();
        }

        void Update()
        {
            foreach (var tween in tweens.ToList())
                if (!tween.killed) tween.Advance(Time.deltaTime);
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTweenComponent.Add(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTweenComponent.Add(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTweenComponent.Add(target, () => target.localPosition, v => target.localPosition.x = v.x, new Vector3(endValue, 0, 0), duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTweenComponent.Add(target, () => target.localPosition, v => target.localPosition.y = v.y, new Vector3(0, endValue, 0), duration, snapping);

        /// <summary>Puts the tweens made on this very component back to their start values and stops them.</summary>
        public static void DORewind(this Component target) => DOTweenComponent.Rewind(target);
    }

    /// <summary>DOTween's editor-kit component: an Inspector-set tween of the object's scale to endValue.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public Vector3 endValue = Vector3.one;
        public float duration = 1;
        Vector3 startValue;

        void Awake() => startValue = transform.localScale;

        /// <summary>
        /// Each call here starts a new scale tween from the current scale, whereas the library's
        /// component builds its tween once and replays it.
        /// </summary>
        public void DOPlay() => transform.DOScale(endValue, duration);

        public void DORewind()
        {
            transform.DORewind();
            transform.localScale = startValue;
        }
    }
}
