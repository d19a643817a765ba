// Stand-in for DOTween (DG.Tweening), which no registry serves: DOAnchorPos with the OutSine and OutBack
// eases, run frame by frame on the engine stand-in's clock. Tweens are never killed, so two on one object
// both run.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening {
    public enum Ease {
        OutSine,
        OutBack
    }

    public class Tweener {
        Ease ease;

        public Tweener SetEase(Ease ease) {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// The share of the way covered at time t from 0 to 1; OutBack overshoots, then settles.
        /// </summary>
        internal float Evaluate(float t) {
            if (ease == Ease.OutBack) {
                float s = t - 1;
                return 1 + 2.70158f * s * s * s + 1.70158f * s * s;
            }
            return (float)Math.Sin(t * Math.PI / 2);
        }
    }

    public static class ShortcutExtensions46 {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) {
            var tween = new Tweener();
            Engine.StartCoroutine(null, Move(tween, target, endValue, duration));
            return tween;
        }

        /// <summary>
        /// Starts from where the target is at the next frame and ends exactly on endValue.
        /// </summary>
        static IEnumerator Move(Tweener tween, RectTransform target, Vector2 endValue, float duration) {
            yield return null;
            Vector2 start = target.anchoredPosition;
            for (float elapsed = Time.deltaTime; elapsed < duration; elapsed += Time.deltaTime) {
                float k = tween.Evaluate(elapsed / duration);
                target.anchoredPosition = new Vector2(start.x + (endValue.x - start.x) * k, start.y + (endValue.y - start.y) * k);
                yield return null;
            }
            target.anchoredPosition = endValue;
        }
    }
}
