/*
 * Animation control that adds nothing to its base; the constructor only forwards the id, camera,
 * player, effect module and death callback.
 */
using System;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Effects;
using UgcCore.CameraCore;
using UnityEngine;

#region

#endregion

public class AnimationControl1 : AnimationControlBase
{
    public AnimationControl1(int id, GameCamera _gameCamera, Player _player, EffectModule _effectModule,
        Action die) : base(id, _gameCamera, _player, _effectModule, die)
    {
    }
}
