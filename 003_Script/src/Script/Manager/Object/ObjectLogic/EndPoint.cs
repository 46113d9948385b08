/*
 * Goal marker: after content updates, the collider requested from the base becomes a trigger
 * tagged "EndPoint". It cannot be grouped, and its restore and state hooks add nothing to the base
 * behaviour.
 */
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Object.ObjectData;
using UgcCore.ObjectCore.Data;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class EndPoint: CollidableObject, IRestorable
    {
        public EndPoint(CollidableObjectData objectData) : base(objectData)
        {

        }



        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            // Set after base.ContentUpdated, since NeedCreateCollider returning true asks the base
            // to provide _collider.
            _collider.isTrigger = true;
            _collider.tag = "EndPoint";
        }


        protected override bool NeedCreateCollider()
        {
            return true;
        }



        protected override void EnterPlayState()
        {
            base.EnterPlayState();
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
        }


        public void RestoreToEdit()
        {

        }

        public void RestoreToPlay()
        {

        }


        public override bool CanGroup()
        {
            return false;
        }
    }
}
