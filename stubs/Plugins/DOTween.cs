// Stand-in for the DOTween plug-in (DG.Tweening): sequences and the shortcuts the game calls.
// Tweens play by themselves over the engine's frames, on a coroutine of a hidden "[DOTween]" object, as DOTween runs on its own component.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float delay;
        internal float duration;
        internal bool nested;
        internal TweenCallback onComplete;

        // Puts the tween at the given time since it was started.
        internal virtual void Goto(float time)
        {
        }

        internal IEnumerator Play()
        {
            yield return null;

            float elapsed = 0;

            while (!nested)
            {
                elapsed += Time.deltaTime;
                Goto(elapsed);

                if (elapsed >= delay + duration)
                {
                    if (onComplete != null)
                        onComplete();
                    yield break;
                }

                yield return null;
            }
        }
    }

    public class Tweener : Tween
    {
        Func<Action<float>> startUp;
        Action<float> apply;

        // startUp reads the start value when the tween begins and returns what sets the value at a point from 0 to 1.
        internal Tweener(float duration, Func<Action<float>> startUp)
        {
            this.duration = duration;
            this.startUp = startUp;
        }

        internal override void Goto(float time)
        {
            if (time < delay)
                return;

            if (apply == null)
                apply = startUp();

            // Progress runs linearly from 0 to 1 in this stub, while DOTween eases tweens with
            // OutQuad by default, so values partway through a tween differ.
            apply(duration > 0 ? Mathf.Clamp01((time - delay) / duration) : 1);
        }
    }

    // Plays its parts in order; a joined part plays together with the one before.
    public class Sequence : Tween
    {
        List<Tween> parts = new List<Tween>();
        List<float> startTimes = new List<float>();

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(startTimes.Count > 0 ? startTimes[startTimes.Count - 1] : 0, tween);
        }

        Sequence Insert(float time, Tween tween)
        {
            tween.nested = true;
            parts.Add(tween);
            startTimes.Add(time);
            duration = Mathf.Max(duration, time + tween.delay + tween.duration);
            return this;
        }

        internal override void Goto(float time)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                if (time - delay >= startTimes[i])
                    parts[i].Goto(time - delay - startTimes[i]);
            }
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
    }

    public static class DOTween
    {
        static DOTweenComponent runner;

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            if (runner == null)
                runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();

            runner.StartCoroutine(tween.Play());
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Play(new Tweener(duration, () =>
            {
                Vector3 start = target.localScale;
                return t => target.localScale = Vector3.Lerp(start, Vector3.one * endValue, t);
            }));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Play(new Tweener(duration, () =>
            {
                Vector2 start = target.anchoredPosition;
                return t => target.anchoredPosition = Vector2.Lerp(start, endValue, t);
            }));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Play(new Tweener(duration, () =>
            {
                float start = target.anchoredPosition.x;
                return t => target.anchoredPosition = new Vector2(Mathf.Lerp(start, endValue, t), target.anchoredPosition.y);
            }));
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOTween.Play(new Tweener(duration, () =>
            {
                float start = target.color.a;
                return t =>
                {
                    Color color = target.color;
                    color.a = Mathf.Lerp(start, endValue, t);
                    target.color = color;
                };
            }));
        }
    }
}
