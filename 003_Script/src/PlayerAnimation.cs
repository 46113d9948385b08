/*
 * Drives an Animator through states chosen by priority, taking each state's length and priority
 * from the animation config for the id given to ContentUpdated. Play switches state only when the
 * new priority is at least the current one, and otherwise remembers the request as next. A
 * per-frame timer registered by Start counts the state's length down. When it runs out, priority
 * resets and either the one-shot AnimationEnd callback fires or next plays. ContentUpdated must
 * run first to supply the Animator and the table, and it leaves the timer stopped until Start is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;
using UgcCore.CameraCore;
using Script.Module.Object;
using Script.Manager.Object.ObjectLogic;
using System;
using UgcCore.TimerCore;
using Script.Manager.Config.ConfigData;
using Script.Config.ConfigData;
using Script.Module.Effects;

public class PlayerAnimation {
    protected Animator animator;
    protected AnimationStateDefine last;
    protected AnimationStateDefine current;
    protected AnimationStateDefine next;
    /// <summary>
    /// Seconds left in the current state; float.MaxValue means no timed end is pending.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Priority of the playing state. It drops to 0 after SetEmpty or expiry, which lets any state
    /// play.
    /// </summary>
    private ushort currentPriority;
    private float currentLenght;
    public System.Action AnimationEnd;
    /// <summary>
    /// Set when a state's configured length is 0, so OnUpdate stops counting down until a timed
    /// state plays.
    /// </summary>
    private bool isIgnoreDuration;

    [Header("指定时长")]
    public float debugLength;
    [Header("是否开启DEBUG模式,C为播放,R更改时长,L查看时长,F查看所有时长")]
    public bool isDebug;

    [Header("指定播放的动画")]
    public AnimationStateDefine playAction = AnimationStateDefine.Running;

    int Id;

    Dictionary<AnimationStateDefine, AnimationInformation> infos = new Dictionary<AnimationStateDefine, AnimationInformation>();

    /// <summary>
    /// Guards Start and Stop so that Update is registered with Timer at most once.
    /// </summary>
    bool isStart = false;
    public void Start() {
        if (isStart) {
            return;
        }
        isStart = true;
        Timer.AddUpdateEvent(Update);
        // Resets priority and timer and drops any pending AnimationEnd callback.
        SetEmpty(true);
    }

    public void Stop() {
        if (!isStart) {
            return;
        }
        isStart = false;
        Timer.RemoveUpdateEvent(Update);
        SetEmpty(true);
    }

    public void PrepareAnimation(AnimationStateDefine stateDefine) {
        OnChange(stateDefine);
    }

    void Update(float time) {
        OnUpdate();
    }

    public void ContentUpdated(int id, Animator ani) {
        Id = id;
        this.animator = ani;
        OnInit();
        // Calling Stop here unregisters the timer, so Start must be called again after switching
        // content.
        Stop();
    }

    protected virtual void OnInit() {
        infos = Script.Manager.Config.DataConfigManager.GetInstance().GetAnimationConfigData().GetAnmaitonDictionary(Id);
    }

    public virtual void SetEmpty(bool IsClearAction = false) {
        currentPriority = 0;
        currentTime = float.MaxValue;
        if (IsClearAction) {
            AnimationEnd = null;
        }
    }

    public void ClearAnimationEvent() {
        AnimationEnd = null;
    }

    public void ClearPriority() {
        currentPriority = 0;
    }

    private void OnChange(AnimationStateDefine stateDefine) {
        if (animator == null) {
            return;
        }
        // If layer 0 already reports this state, nothing restarts and current and last stay
        // unchanged.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(stateDefine.ToString())) {
            return;
        }
        current = stateDefine;
        // A change to a different state restarts it at time 0 and applies it at once with
        // Update(0). DownRolling instead cross-fades with transition duration 0.2 from normalized
        // time 0.1. Replaying the same state restarts it without the immediate update.
        if (last != current) {
            if (current == AnimationStateDefine.DownRolling) {
                ForceCrossFade(current.ToString(), 0.2f, 0, 0.1f);
            } else {
                animator.Play(stateDefine.ToString(), 0, 0);
                animator.Update(0);
            }

        } else {
            animator.Play(stateDefine.ToString(), 0, 0);
        }
        last = current;
    }

    private void ForceCrossFade(string name, float transitionDuration, int layer = 0, float normalizedTime = float.NegativeInfinity) {
        if (animator == null) {
            return;
        }
        animator.Update(0);
        // A fullPathHash of 0 means no transition is running, so the cross-fade starts directly.
        // Otherwise the transition's target is played outright and applied first, so the new
        // cross-fade starts from that state rather than mid-transition.
        if (animator.GetNextAnimatorStateInfo(layer).fullPathHash == 0) {
            animator.CrossFade(name, transitionDuration, layer, normalizedTime);
        } else {
            animator.Play(animator.GetNextAnimatorStateInfo(layer).fullPathHash, layer);
            animator.Update(0);
            animator.CrossFade(name, transitionDuration, layer, normalizedTime);

        }
    }
    public virtual void Play(AnimationStateDefine action) {
        // States missing from the table are ignored, including a remembered next.
        if (!infos.ContainsKey(action)) {
            return;
        }
        // Equal priority replaces the current state. For example, with current priority 2, a state
        // of priority 1 is stored as next, while priority 2 or 3 plays now.
        if (infos[action].Priority >= currentPriority) {
            OnChange(action);
            currentLenght = infos[action].Length;
            // A length of 0 means the state has no timed end and lasts until another Play replaces
            // it.
            if (currentLenght == 0) {
                isIgnoreDuration = true;
                currentTime = float.MaxValue;
            } else {
                isIgnoreDuration = false;
                currentTime = currentLenght;
            }
            currentPriority = infos[action].Priority;
        } else {
            next = action;
        }
    }

    protected void OnUpdate() {
        if (isIgnoreDuration) {
            return;
        }
        // Counts down by frame time; a 0.5 s state at 60 fps expires after about 30 updates.
        currentTime -= Time.deltaTime;
        if (currentTime <= 0) {
            ClearPriority();
            currentTime = float.MaxValue;
            // A pending AnimationEnd takes precedence: it runs once, is cleared, and next is not
            // played on this expiry.
            if (AnimationEnd != null) {
                AnimationEnd();
                AnimationEnd = null;
                return;
            }
            // Priority was just cleared to 0, so next always passes the priority test if it is in
            // the table.
            Play(next);
        }
    }

    public virtual void SetNext(AnimationStateDefine action) {
        next = action;
    }

    public virtual AnimationStateDefine GetCurrentState() {
        return current;
    }

    public float GetCurrentLenght() {
        return currentLenght;
    }
}
