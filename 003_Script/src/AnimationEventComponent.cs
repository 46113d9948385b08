/*
 * Serializable settings for one timeline animation event: a trigger time, an action type that
 * defaults to Animation, and action data such as a state name, loop flag, gun name, shot count and
 * gun data. A component holds this point alongside a triggered flag and a linked timeline block.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationEventPoint
{
    public float time;
    public AnimationPanelActionType actionType = AnimationPanelActionType.Animation;
    public AnimationActionData actionData = new AnimationActionData();
}
[Serializable]
public class AnimationActionData
{
    public string stateName;
    public bool isLoop;
    public string gunName;
        
    /// <summary>
    /// 发射子弹数
    /// </summary>
    public int playCount = 1;
    
    /// <summary>
    /// 枪械数据
    /// </summary>
    public string gunData;
}
public class AnimationEventComponent : MonoBehaviour
{
    public bool isTrigged=false;
    public GameObject connectedTimelineBlock;
    
    public AnimationEventPoint animationEventPoint = new AnimationEventPoint();
}
