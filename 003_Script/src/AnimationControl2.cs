/*
 * Animation control that keeps all base behaviour except that, after the base sets up the fly
 * state, the body is shrunk to 0.8 times the stored localScale.
 */
using System;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Effects;
using UgcCore.CameraCore;
using UnityEngine;

#region
#endregion

public class AnimationControl2 : AnimationControlBase
{
    public AnimationControl2(int id, GameCamera _gameCamera, Player _player, EffectModule _effectModule,
        Action die) : base(id,  _gameCamera, _player, _effectModule, die)
    {
    }
    protected override void OnSetAsFlyState()
    {
        base.OnSetAsFlyState();
        body.localScale = localScale * 0.8f;
    }
}
