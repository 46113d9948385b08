/*
 * Lazily created singleton that maps an animation id to an AnimationControlBase subclass. It
 * passes the id, camera, player, effect module and die callback unchanged to the chosen
 * constructor.
 */
using UnityEngine;
using Script.Manager.Object.ObjectLogic;
using UgcCore.CameraCore;
using Script.Module.Effects;

public class AnimationFactory {
    private static AnimationFactory instance;

    private AnimationFactory() {

    }

    public static AnimationFactory GetInstance() {
        if (instance == null) {
            instance = new AnimationFactory();
        }

        return instance;
    }

    public AnimationControlBase GetAnimationControl(int id, GameCamera _gameCamera, Player _player, EffectModule _effectModule, System.Action die) {
        switch (id) {
            case 1:
                return new AnimationControl1(id, _gameCamera, _player, _effectModule, die);
            case 2:
                return new AnimationControl2(id, _gameCamera, _player, _effectModule, die);
            case 3:
                return new AnimationControl3(id, _gameCamera, _player, _effectModule, die);
            // Any id other than 1, 2 or 3, including 0 and negatives, falls back to
            // AnimationControl3, so this never returns null.
            default:
                return new AnimationControl3(id, _gameCamera, _player, _effectModule, die);

        }
    }
}
