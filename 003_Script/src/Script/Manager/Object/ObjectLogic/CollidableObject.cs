/*
 * Base for edit objects whose BoxCollider takes its size and center from CollidableObjectData.
 * InitContainer casts the object data and reuses a BoxCollider already on the container. If there
 * is none and NeedCreateCollider allows, it adds one, then applies the stored size and center.
 * Subclasses that return false from NeedCreateCollider pass their own collider to InitCollider.
 */
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public abstract class CollidableObject : EditObject
    {
        protected BoxCollider _collider;
        protected CollidableObjectData _collidableObjectData;

        protected CollidableObject(CollidableObjectData objectData) : base(objectData)
        {
        }

        protected override void InitContainer()
        {
            base.InitContainer();
            // The cast yields null unless the object data is CollidableObjectData, and
            // InitCollider and UpdateCollider read from it.
            _collidableObjectData = _objectData as CollidableObjectData;
            _collider = _container.GetComponent<BoxCollider>();
            if (NeedCreateCollider() && _collider == null)
            {
                _collider = _container.gameObject.AddComponent<BoxCollider>();
            }

            if (_collider != null)
            {
                InitCollider(_collider);
            }
        }

        protected void InitCollider(BoxCollider collider)
        {
            collider.size = _collidableObjectData.ColliderSize;
            collider.center = _collidableObjectData.ColliderCenter;
        }

        protected void UpdateCollider()
        {
            // Returns without change when no collider was found or created.
            if (!_collider) return;

            _collider.size = _collidableObjectData.ColliderSize;
            _collider.center = _collidableObjectData.ColliderCenter;
        }

        protected virtual bool NeedCreateCollider()
        {
            return true;
        }

        protected override void SetEnabled()
        {
            base.SetEnabled();
            // Mirrors the object's Enabled flag onto the collider chosen in InitContainer.
            _collider.enabled = Enabled;
        }
    }
}
