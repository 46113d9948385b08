/*
 * Keeps one set of shared materials per source id in a static cache, so every block of that id
 * renders with the same two materials and a change to them recolours all those blocks at once.
 * Each block adds a PhysicsItemSuperContinuousBlock carrying its id, through which other code can
 * find the blocks of an id. Lift and place events are forwarded to that component.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class SuperContinuousBlock : CollidableObject
    {
        //这些cache选择放全局，是因为他们和cs文件绑定在一起，不会因为每次进关卡都消失
        //假如放单个block，整个关卡block会增加非常多所以有effect的方块，只能放大系统。
        // key是方块ID，value是主材质(0)、副材质(1)，以及它们的原始副本(2)、(3)
        static readonly Dictionary<int, Material[]> _materialCache = new Dictionary<int, Material[]>();

        private PhysicsItemSuperContinuousBlock _physicsItemSuperContinuousBlock;

        public static Dictionary<int, Material[]> GetMaterialCache()
        {
            return _materialCache;
        }

        /// <summary>
        /// Copies the untouched snapshots at index 2 and 3 back over the working materials at 0 and
        /// 1; an id not in the cache does nothing.
        /// </summary>
        public static void ResetMaterialProperties(int id)
        {
            if (_materialCache.ContainsKey(id))
            {
                _materialCache[id][0].CopyPropertiesFromMaterial(_materialCache[id][2]);
                _materialCache[id][1].CopyPropertiesFromMaterial(_materialCache[id][3]);
            }
        }

        public static void ClearCache()
        {
            _materialCache.Clear();
        }

        public SuperContinuousBlock(SuperContinuousBlockData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // The added component carries the source id, and Optimize then binds the renderers to
            // the cached materials.
            _physicsItemSuperContinuousBlock = _container.gameObject.AddComponent<PhysicsItemSuperContinuousBlock>();
            _physicsItemSuperContinuousBlock.id = GetSrcId();
            Optimize();
            //怪异现象：当超级方块放在左上角第一个时，这个脚本执行在布局器的最后(点击new才会出现的情况)，而其他时候布局正常，无法复现，报错空指针时修复该位置
            _collider = _container.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// The first block of an id fills the cache: the renderer named middle supplies the main
        /// material and the first other renderer the secondary one, so the prefab needs both kinds.
        /// Later blocks of that id reuse the entry.
        /// </summary>
        private void Optimize()
        {
            var srcId = GetSrcId();
            var renderers = _content.GetComponentsInChildren<MeshRenderer>();
            if (!_materialCache.ContainsKey(srcId))
            {
                var middle = Array
                    .Find(renderers, (obj) => obj.name == "middle")
                    .material;
                var layer = Array
                        .Find(renderers, (obj) => obj.name != "middle")
                    .material;

                // Working copies and originals are separate instances, so edits to the working
                // ones can be undone from the originals.
                var copyOfMiddle = new Material(middle);
                var copyOfLayer = new Material(layer);

                var originalMiddle = new Material(middle);
                var originalLayer = new Material(layer);

                _materialCache.Add(srcId, new[] { copyOfMiddle, copyOfLayer, originalMiddle, originalLayer });
            }

            foreach (var obj in renderers)
            {
                // Assigning sharedMaterial makes every block of this id point at the same two
                // working materials.
                obj.sharedMaterial = obj.name == "middle"
                    ? _materialCache[srcId][0]
                    : _materialCache[srcId][1];
            }
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            // The physics item is told whether the block is being lifted (true) or placed (false),
            // and only while it is enabled.
            if (_physicsItemSuperContinuousBlock.enabled)
            {
                _physicsItemSuperContinuousBlock.Process(false);
            }
        }

        protected override void OnLifted()
        {
            base.OnLifted();
            if (_physicsItemSuperContinuousBlock.enabled)
            {
                _physicsItemSuperContinuousBlock.Process(true);
            }
        }

        protected override void OnMultipleLift()
        {
            base.OnMultipleLift();
            if (_physicsItemSuperContinuousBlock.enabled)
            {
                _physicsItemSuperContinuousBlock.Process(true);
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            _physicsItemSuperContinuousBlock.enabled = false;
        }
    }
}
