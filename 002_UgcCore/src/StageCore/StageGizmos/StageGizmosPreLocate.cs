/*
 * Gizmo that adds a PreLocateRenderer to its object and forwards location drawing, removal and
 * clearing to it. Each call checks the renderer first, so calls made before AddGizmosRenderer, or
 * after the component is destroyed, do nothing.
 */
using System.Collections.Generic;
using UgcCore.StageCore.Gizmos;
using UgcCore.StageCore.Gizmos.Renderer;
using UnityEngine;

namespace UgcCore.StageCore.StageGizmos
{
    public class StageGizmosPreLocate:StageGizmosBase
    {
        private PreLocateRenderer _renderer;
        public override string GetGizmosName()
        {
            return "LocateArea";
        }

        public override void AddGizmosRenderer(GameObject gameObject)
        {
            base.AddGizmosRenderer(gameObject);
            // Each call adds a new component, and the field keeps only the latest one.
            _renderer = gameObject.AddComponent<PreLocateRenderer>();
        }


        public void DrawLocation(List<LocationRenderData> list)
        {
            if (_renderer)
            {
                _renderer.DrawLocation(list);
            }
        }

        public void RemoveLocation(List<Vector2> list)
        {
            if (_renderer)
            {
                _renderer.RemoveLocation(list);
            }
        }

        public void Clear()
        {
            if (_renderer)
            {
                _renderer.Clear();
            }
        }
    }
}
