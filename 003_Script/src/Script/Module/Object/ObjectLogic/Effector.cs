/*
 * Collidable object built from EffectorData. Its edit and play state overrides only call the base
 * class, so all behavior comes from CollidableObject.
 */
using System;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Object.ObjectRenderer;
using Script.Module.Object.ObjectData;
using Script.Module.Stage;
using UnityEngine;


namespace Script.Module.Object.ObjectLogic
{
    public class Effector : CollidableObject
    {
        public Effector(EffectorData objectData) : base(objectData)
        {
            
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
        }
    }
}
