/*
 * Gives a physics item an optional legacy Animation clip that plays in play mode, and restores the
 * item's position when play or edit mode begins. Vector3.zero in startPosition means no position
 * has been recorded yet.
 */
using UnityEngine;

public class PhysicsAnimatableItem : PhysicsItemBase
{
    private Vector3 startPosition;

    protected bool useAnimationTrigger;
    protected AnimationClip animationClip;
    protected Animation animation;

    /// <summary>
    /// Adds a new Animation component on each call, so a subclass should call this once per item.
    /// </summary>
    protected void SetAnimationClip(AnimationClip animationClip)
    {
        this.animationClip = animationClip;
        animation = gameObject.AddComponent<Animation>();
        animation.AddClip(animationClip, animationClip.name);
    }

    public void PlayAnimation()
    {
        if (animation != null && !animation.isPlaying)
        {
            // StopAll stops any other clip on the component; the isPlaying check above keeps a
            // running clip from restarting.
            animation.Play(animationClip.name, PlayMode.StopAll);
        }
    }

    public void StopAnimation()
    {
        if (animation != null && animation.isPlaying)
        {
            animation.Stop();
        }
    }

    public virtual void HandleOnEnterPlayState()
    {
        if (animation != null)
        {
            // The first entry into play mode records where the item stands, so the animation can
            // later be undone.
            if (startPosition.Equals(Vector3.zero))
            {
                startPosition = transform.position;
            }
            if (animation.isPlaying)
            {
                animation.Stop();
                transform.position = startPosition;
            }
        }
    }

    public virtual void HandleOnEnterEditState()
    {
        if (animation != null)
        {
            animation.Stop();
            // Restores the recorded position and clears it, so the next play-state entry records
            // the position again.
            if (startPosition != Vector3.zero)
            {
                transform.position = startPosition;
                startPosition = Vector3.zero;
            }
        }
    }
}
