/*
 * Shared tween helper: each call plays the attached sound and tweens a UI element's anchored
 * position to a target over the given number of seconds.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DOT : MonoBehaviour
{
    [SerializeField] AudioSource audio;

    public void Move(GameObject obj, Vector2 pos, float duration) {
        audio.Play();
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.DOAnchorPos(pos, duration).SetEase(Ease.OutSine);
    }

    public void MoveBounce(GameObject obj, Vector2 pos, float duration) {
        audio.Play();
        RectTransform rect = obj.GetComponent<RectTransform>();
        // OutBack overshoots the target slightly before settling, which gives the bounce.
        rect.DOAnchorPos(pos, duration).SetEase(Ease.OutBack);
    }
}
