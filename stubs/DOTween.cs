// Small working replacement for DOTween (no registry here serves it): To tweens a float from its
// current value to an end value over a duration of scaled time, advanced by Engine each frame.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InCubic
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new Tweener(getter(), endValue, duration, setter);
            Engine.tweens.Add(tween);
            return tween;
        }
    }

    public class Tweener
    {
        readonly float start, end, duration;
        readonly DOSetter<float> setter;
        Ease ease = Ease.Linear;
        float elapsed;
        internal readonly int frame = Engine.frame;

        internal Tweener(float start, float end, float duration, DOSetter<float> setter)
        {
            this.start = start;
            this.end = end;
            this.duration = duration;
            this.setter = setter;
        }

        internal bool IsComplete() { return elapsed >= duration; }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>Holds a coroutine back until the tween has completed.</summary>
        public CustomYieldInstruction WaitForCompletion()
        {
            return new Completion(this);
        }

        /// <summary>Sets the eased value; sets exactly the end value and returns true on completion.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (IsComplete())
            {
                setter(end);
                return true;
            }
            float t = elapsed / duration;
            setter(start + (end - start) * (ease == Ease.InCubic ? t * t * t : t));
            return false;
        }

        sealed class Completion : CustomYieldInstruction
        {
            readonly Tweener tween;

            public Completion(Tweener tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting { get { return !tween.IsComplete(); } }
        }
    }
}
