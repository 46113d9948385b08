/*
 * Decoration that, once content loads, registers a twinkle effect for its container with the
 * shared effect manager, using the block's twinkle settings. The state and restore overrides add
 * nothing beyond the base class.
 */
using Script.Manager.Object.ObjectData;

namespace Script.Manager.Object.ObjectLogic
{
    public class Twinkle : Decoration, Script.Interfaces.IRestorable
    {
        public Twinkle(TwinkleData objectData)
            : base(objectData)
        {

        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            var config = GetConfigData<PhysicsTwinkleSettings>();
            PhysicsProject.EffectManager.instance.AddTwinkle(config, _container.gameObject);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
        }
        protected override void EnterPlayState()
        {
            base.EnterPlayState();
        }
        public void RestoreToEdit()
        {
        }
        public void RestoreToPlay()
        {
        }
    }
}
