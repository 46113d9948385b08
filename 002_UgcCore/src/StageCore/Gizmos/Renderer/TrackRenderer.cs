/*
 * Records the path of one CoreObject while tracking is on and draws it as green GL line segments
 * after each camera renders. FixedUpdate appends the object's position, shifted down by half a
 * unit and pinned to z -5, only when it differs from the last point. Clear seeds the list with
 * Vector3.zero, and tracking needs at least one point to compare against.
 */
using System.Collections.Generic;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace UgcCore.StageCore.Gizmos.Renderer
{
    public class TrackRenderer:MonoBehaviour
    {
        private List<Vector3> _trackList = new List<Vector3>();
        private Material _material;
        private bool _isPlaying = false;
        private CoreObject _trackObject;
        private CameraCore.GameCamera _camera;
        private void Awake()
        {
            _material = new Material(GameApplication.CurrentApplication.GameApplicationConfig.StageConfigData.LineShader);
            _camera = GameApplication.CurrentApplication.AppCamera;
        }

        public void StartTrack(ObjectCore.Logic.CoreObject coreObject)
        {
            _trackObject = coreObject;
            _isPlaying = true;
        }

        public void StopTrack()
        {
            _isPlaying = false;
        }

        public void Clear()
        {
            _trackList.Clear();
            _trackList.Add(Vector3.zero);
        }
        
        
        private void FixedUpdate()
        {
            if (!_isPlaying)
                return;
            var pos = _trackObject.GetPosition();
            pos.y-=0.5f;
            pos.z = -5;
            if (_trackList[_trackList.Count - 1].Equals(pos))
                return;
            _trackList.Add(pos);
        }

        private void OnRenderObject()
        {
            Draw();
        }

        public List<Vector3> GetTrackList()
        {
            return _trackList;
        }

        public void SetTrackList(List<Vector3> track,bool drawImmediately = true)
        {
            if(track == null)
                return;
            // The list is kept by reference, so later tracking appends to the caller's list.
            _trackList = track;
            if (drawImmediately)
                Draw();
        }
        
        public void Draw()
        {
            _material.SetPass(0);
            GL.PushMatrix();
            GL.Begin(GL.LINES);
            GL.Color(Color.green);
            // Segments join point i to point i+1 starting from i = 1, so the first point, such as
            // the zero seed from Clear, is never linked, and a list of fewer than three points
            // draws nothing.
            for (var i = 1; i < _trackList.Count - 1; i++)
            {
                GL.Vertex(_trackList[i]);
                GL.Vertex(_trackList[i + 1]);
            }
            GL.End();
            GL.PopMatrix();
        }
    }
}
