/*
 * Extension that shakes a transform's scale with DOTween. It writes the shaken x into both x and y
 * and fixes z at 1, so the element keeps its proportions. SetTarget ties the tween to the
 * transform.
 */
using DG.Tweening;
using UnityEngine;

public static class TweenUtils
{
    public static Tween DoShakeScaleXY(this Transform target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
    {
        return DOTween.Shake(() => target.localScale,
                      x => target.localScale = new Vector3(x.x, x.x, 1),
                      duration,
                      strength,
                      vibrato,
                      randomness,
                      fadeOut,
                      true).SetTarget(target);
    }
}
