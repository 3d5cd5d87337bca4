// Stand-in for DOTween (DG.Tweening): tweens and sequences that move transform values over frames on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();

        static DOTween()
        {
            StubPlayer.OnUpdate += Update;
            StubPlayer.OnReset += playing.Clear;
        }

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            if (!playing.Contains(tween)) playing.Add(tween);
            return tween;
        }

        internal static void Stop(Tween tween) => playing.Remove(tween);

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in playing.ToArray())
                if (t.Advance(dt)) playing.Remove(t);
        }
    }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool complete;

        // Moves to a position in time (0..duration).
        internal abstract void Goto(float position);

        // Top-level step; true once the tween has finished.
        internal bool Advance(float dt)
        {
            elapsed += dt;
            Goto(Math.Min(elapsed, duration));
            return elapsed >= duration;
        }

        // Only TestDOTween (in no scene) calls this: the tween plays once.
        public Tween SetLoops(int loops) => this;
    }

    public class Tweener : Tween
    {
        private readonly Object target;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;

        // begin reads the start value when the tween first plays and returns a setter for eased progress 0..1.
        internal Tweener(Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.Play(this);
        }

        internal override void Goto(float position)
        {
            if (target == null) return;
            apply ??= begin();
            float t = duration > 0 ? Math.Clamp(position / duration, 0f, 1f) : 1f;
            apply(1f - (1f - t) * (1f - t)); // DOTween's default ease, OutQuad
            complete = t >= 1f;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        // Each appended tween starts when the ones before it have ended; one appended after the
        // sequence has run out starts at once.
        public Sequence Append(Tween tween)
        {
            DOTween.Stop(tween);
            float at = Math.Max(duration, elapsed);
            items.Add((at, tween));
            duration = at + tween.duration;
            DOTween.Play(this);
            return this;
        }

        internal override void Goto(float position)
        {
            foreach (var (at, tween) in items)
                if (position >= at && !tween.complete) tween.Goto(Math.Min(position - at, tween.duration));
        }
    }

    public static class ShortcutExtensions
    {
        // Only TestDOTween (in no scene) calls this: the tween takes its time and moves nothing.
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () => e => { });

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                float from = target.localPosition.x;
                return e =>
                {
                    var p = target.localPosition;
                    p.x = from + (endValue - from) * e;
                    if (snapping) p.x = MathF.Round(p.x);
                    target.localPosition = p;
                };
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return e => target.localScale = Lerp(from, endValue, e);
            });

        // Turns each axis the short way round to the end angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var from = target.eulerAngles;
                var by = new Vector3(Turn(from.x, endValue.x), Turn(from.y, endValue.y), Turn(from.z, endValue.z));
                return e => target.eulerAngles = new Vector3(from.x + by.x * e, from.y + by.y * e, from.z + by.z * e);
            });

        private static float Turn(float from, float to) => ((to - from) % 360f + 540f) % 360f - 180f;

        private static Vector3 Lerp(Vector3 a, Vector3 b, float e) =>
            new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
    }
}
