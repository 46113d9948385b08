/*
 * Creates a named container under a parent transform at a fixed depth and parents objects into it,
 * raising events as objects join or leave. Adding an object through this layer also puts it on
 * stage, which starts loading its content.
 */
using System;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UgcCore.ObjectCore.Layer
{
    class ObjectLayer
    {
        private Transform _container;
        private readonly ObjectLayerData _layerData;
        private readonly Transform _parenTransform;
        private int _startDepth;

        public ObjectLayer(Transform parenTransform, ObjectLayerData layerData, int startDepth)
        {
            if (!parenTransform || layerData == null)
            {
                throw new ArgumentException();
            }

            _parenTransform = parenTransform;
            _layerData = layerData;
            _startDepth = startDepth;

            Init();
        }

        private void Init()
        {
            _container = new GameObject(_layerData.Name).transform;
            _container.SetParent(_parenTransform, false);

            var position = _container.transform.localPosition;
            Vector3 pos;
            // The depth is offset by half a unit, so start depth 2 puts the container at local z
            // 2.5, while x and y keep their values from parenting.
            pos.z = _startDepth + 0.5f;
            pos.x = position.x;
            pos.y = position.y;
            _container.transform.localPosition = pos;
        }

        public event Action<CoreObject> ChildAddedEvent;
        public event Action<CoreObject> ChildRemovedEvent;

        public void AddObject(CoreObject coreObject)
        {
            if (!coreObject)
            {
                return;
            }

            coreObject.SetParent(_container);
            ChildAddedEvent?.Invoke(coreObject);
        }

        /// <summary>
        /// Only the object's parent reference is cleared; its transform stays under this container.
        /// </summary>
        public void RemoveObject(CoreObject coreObject)
        {
            coreObject.RemoveParent();
            ChildRemovedEvent?.Invoke(coreObject);
        }

        public void Destroy()
        {
            // Destroying the container also destroys every object transform still parented under
            // it.
            Object.Destroy(_container.gameObject);
        }
    }
}
