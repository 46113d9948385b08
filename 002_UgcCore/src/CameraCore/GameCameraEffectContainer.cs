/*
 * Keeps an EffectContainer object under the camera transform, so effects parented to it move with
 * the camera, including shake.
 */
using UnityEngine;
using Interface = Script.Interfaces;
#pragma warning disable CS1591

namespace UgcCore.CameraCore
{
    // 相机特效容器实现，挂在相机的容器下面
    public class GameCameraEffectContainer : Interface.IEffectContainer
    {
        private Transform _container;
        
        public GameCameraEffectContainer(Transform parent)
        {
            // 创建一个绑定到镜头的容器
            _container = new GameObject("EffectContainer").transform;
            _container.SetParent(parent, false);
        }

        public void AddEffect(Effects.EffectEntity effectEntity)
        {
            // Null entities and entities without an object are ignored. worldPositionStays false
            // keeps the effect's local offset relative to the camera.
            if (effectEntity != null && effectEntity.GetEffectObject() != null)
            effectEntity.GetEffectObject().SetParent(_container, false);
        }

        public void RemoveEffect(Effects.EffectEntity effectEntity)
        {

        }
    }
}
