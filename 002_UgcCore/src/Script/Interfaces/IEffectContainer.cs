/*
 * Adds and removes effect entities; GameCameraEffectContainer attaches them under the camera.
 */
using UgcCore.Effects;
#pragma warning disable CS1591

namespace Script.Interfaces
{
    public interface IEffectContainer
    {
        void AddEffect(EffectEntity effectEntity);
        void RemoveEffect(EffectEntity effectEntity);
    }
}
