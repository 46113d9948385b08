/*
 * Turret block driven by a PhysicsItemGunShooter, which is added to the container when content
 * loads and configured from the gun shooter settings. Each transition removes the existing guns
 * and spawns them again. This covers entering the edit state, entering the play state and both
 * restore calls, so each mode starts with a fresh set of guns.
 */
using Script.Manager.Config.ConfigData;
using Script.Manager.Object.ObjectData;

namespace Script.Manager.Object.ObjectLogic
{
    public class Turret : CollidableObject, Script.Interfaces.IRestorable
    {
        private PhysicsItemGunShooter _gunShooter;

        public Turret(CollidableObjectData objectData)
            : base(objectData)
        {

        }


        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _gunShooter = _container.gameObject.AddComponent<PhysicsItemGunShooter>();
            _gunShooter.SetConfig(GetConfigData<PhysicsGunShooterSettings>());
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            // Guns are removed before respawning so a new set does not stack on the old one.
            _gunShooter.RemoveGuns();
            _gunShooter.Respawn();
        }
        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _gunShooter.RemoveGuns();
            _gunShooter.Respawn();
        }
        public void RestoreToEdit()
        {
            _gunShooter.RemoveGuns();
            _gunShooter.Respawn();
        }
        public void RestoreToPlay()
        {
            _gunShooter.RemoveGuns();
            _gunShooter.Respawn();
        }
    }
}
