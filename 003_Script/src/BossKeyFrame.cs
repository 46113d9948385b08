/*
 * Plain data for one boss keyframe: a Name, a Duration, and Transform, Action, Track and Lock
 * settings.
 */
using System;
using Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements;

public class BossKeyFrame
{
    public string Name;
    public float Duration;

    public TransformData Transform;
    public ActionData Action;
    public TrackData Track;
    public LockSpeedData Lock;
}
