using UnityEngine;

/// <summary>
/// Flip-book on a SpriteRenderer, looping.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFrameAnimation : FrameAnimationBase
{
    SpriteFrameAnimation()
    {
        loop = true;
    }

    protected override void ShowFrame(Sprite frame)
    {
        GetComponent<SpriteRenderer>().sprite = frame;
    }
}
