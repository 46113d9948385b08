/*
 * Stage container named "Effect" that receives stage effects from EffectModule, adding each
 * entity's effect object as a stage object.
 */
using Script.Interfaces;
using UgcCore.Effects;
using UgcCore.StageCore.Container;

namespace Script.Module.Effects
{
    public class StageEffectContainer : StageContainerBase, IEffectContainer
    {
        protected override string GetContainerName()
        {
            return "Effect";
        }

        public void AddEffect(EffectEntity effectEntity)
        {
            AddObject(effectEntity.GetEffectObject());
        }

        public void RemoveEffect(EffectEntity effectEntity)
        {
        }
    }
}
