/*
 * Gizmo that adds a TrackRenderer to its object and forwards start, stop, clear and track get and
 * set calls to it. Unlike the locate gizmo, none of these calls checks the renderer, so
 * AddGizmosRenderer must run first. SetTrack hands the list over by reference and redraws it at
 * once.
 */
using System.Collections.Generic;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.Gizmos;
using UgcCore.StageCore.Gizmos.Renderer;
using UnityEngine;

namespace UgcCore.StageCore.StageGizmos
{
    public class StageGizmosTrack:StageGizmosBase
    {
        private TrackRenderer _trackRenderer;
        public override string GetGizmosName()
        {
            return "Track";
        }

        public override void AddGizmosRenderer(GameObject gameObject)
        {
            base.AddGizmosRenderer(gameObject);
            _trackRenderer = gameObject.AddComponent<TrackRenderer>();
        }

        public void StartTrack(CoreObject actionObject)
        {
            _trackRenderer.StartTrack(actionObject);
        }

        public void StopTrack()
        {
            _trackRenderer.StopTrack();
        }

        /// <summary>
        /// Clearing also leaves behind the zero seed point that tracking needs before StartTrack.
        /// </summary>
        public void ClearTrack()
        {
            _trackRenderer.Clear();
        }

        public List<Vector3> GetTrackList()
        {
            return _trackRenderer.GetTrackList();
        }

        public void SetTrack(List<Vector3> track)
        {
            _trackRenderer.SetTrackList(track);
        }
    }
}
