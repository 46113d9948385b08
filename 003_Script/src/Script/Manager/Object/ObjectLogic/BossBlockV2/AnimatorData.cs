/*
 * Plain data for an animated boss: source id, trigger way, HP, hit-effect and world-space flags,
 * looping (on by default), path points and event points.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic.BossBlockV2
{
    public class AnimatorData
    {
        public int srcId;
        public BossTriggerWay triggerMethod;
        public int hp;
        public bool enableHitEffect;
        public bool useWorldSpace;
        public bool loop = true;
        public List<AnimationPathPoint> animationPathPoints;
        public List<AnimationEventPoint> eventPoints;
    }
}
