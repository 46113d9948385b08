/*
 * Animation control that adds a weapon model, a rope model and two weapon particle effects to the
 * base behaviour. ContentUpdated finds these objects in newly loaded content and hides the weapon
 * and rope. The other overrides show or hide them, or play the effects, as animator states,
 * slides, combat and death occur. Each override runs the base method first.
 */
using System;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Effects;
using Script.Module.Object;
using UgcCore.CameraCore;
using UnityEngine;

#region

#endregion

public class AnimationControl3 : AnimationControlBase
{
    private Transform weapon;
    private Transform rope;
    private ParticleSystem _getWeaponEffect;
    private ParticleSystem _loseWeaponEffect;

    public AnimationControl3(int id, GameCamera _gameCamera, Player _player,
        EffectModule _effectModule,
        Action die)
        : base(id,_gameCamera, _player, _effectModule, die)
    {
    }

    protected override void SetAnimatorState(AnimationStateDefine triggerName)
    {
        base.SetAnimatorState(triggerName);
        // Relies on enum order: every state whose value lies from Aim1 to FeverRuningOnFly
        // inclusive shows the weapon, and any other state hides it.
        if (triggerName >= AnimationStateDefine.Aim1 && triggerName <= AnimationStateDefine.FeverRuningOnFly)
        {
            if (weapon)
                weapon.gameObject.SetActive(true);
        }
        else
        {
            if (weapon)
                weapon.gameObject.SetActive(false);
        }
    }

    protected override void OnSetAsFlyState()
    {
        base.OnSetAsFlyState();
        // The body is moved down and back, replacing any localPosition the base set, and scaled to
        // 0.8 of localScale.
        body.localPosition = new Vector3(0, -0.71f, -1);
        body.localScale = localScale * 0.8f;
    }

    protected override void OnEnterCombat(PlayerAttackState playerAttackState)
    {
        base.OnEnterCombat(playerAttackState);
        if (_getWeaponEffect)
        {
            _getWeaponEffect.Play(true);
        }
    }

    protected override void OnExitCombat()
    {
        base.OnExitCombat();
        if (_loseWeaponEffect)
        {
            _loseWeaponEffect.Play(true);
        }
    }

    public override void ContentUpdated(GameObject content, Animator ani)
    {
        base.ContentUpdated(content, ani);
        // Walks the bone path one level at a time; if a level is missing, weapon keeps its value
        // from earlier content instead of being cleared.
        var w = content.transform.Find("Bip001");
        if (w != null)
        {
            w = w.Find("Bip001 Prop2");
            if (w != null)
            {
                w = w.Find("Bone_weapon002");
                if (w != null)
                {
                    w = w.Find("weapon003");
                    weapon = w;
                }
            }
        }

        rope = content.transform.Find("rope");
        // Each effect is assigned only when its child exists, so a missing child leaves the
        // previous effect reference in place.
        if(content.transform.Find("get_weapon")!=null) _getWeaponEffect = content.transform.Find("get_weapon").GetComponentInChildren<ParticleSystem>();
        if(content.transform.Find("lost_weapon")!=null) _loseWeaponEffect = content.transform.Find("lost_weapon").GetComponentInChildren<ParticleSystem>();
        if (weapon) weapon.gameObject.SetActive(false);
        if (rope) rope.gameObject.SetActive(false);
    }

    public override void Start()
    {
        base.Start();
        if (weapon) weapon.gameObject.SetActive(false);
        if (rope) rope.gameObject.SetActive(false);
    }


    protected override void StartSlide()
    {
        base.StartSlide();
        // The rope shows only between StartSlide and EndSlide; death and Stop also hide it.
        if (rope) rope.gameObject.SetActive(true);
    }

    protected override void EndSlide()
    {
        base.EndSlide();
        if (rope) rope.gameObject.SetActive(false);
    }

    public override void CauseOfDeath(Death death)
    {
        base.CauseOfDeath(death);
        if (rope) rope.gameObject.SetActive(false);
    }

    public override void Stop()
    {
        base.Stop();
        if (weapon) weapon.gameObject.SetActive(false);
        if (rope) rope.gameObject.SetActive(false);
    }
}
