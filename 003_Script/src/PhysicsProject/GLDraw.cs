/*
 * Draws coloured line segments with immediate-mode GL in a transform's space or in a supplied
 * matrix, in the editor as well as in play mode. Callers set the points, the colour and the space;
 * OnRenderObject draws each consecutive pair of points as one segment.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PhysicsProject
{
    [ExecuteInEditMode]
    public class GLDraw : MonoBehaviour
    {
        Transform target;
        List<Vector3> glPoints;
        Material material;
        Matrix4x4 worldMatrix;
        Color color = Color.magenta;
        bool isVisible = true;
        
        void Awake()
        {
            glPoints = new List<Vector3>();
            // Uses the built-in coloured shader so the lines take GL.Color directly; render queue
            // 2500 places them with opaque geometry.
            material = new Material(Shader.Find("Hidden/Internal-Colored"));
            material.renderQueue = 2500;
        }

        public void SetTransformationMatrix(Matrix4x4 m)
        {
            // Used only while no target is set.
            worldMatrix = m;
        }

        public void SetTarget(Transform target)
        {
            this.target = target;
        }

        public void SetColor(Color col)
        {
            color = col;
        }

        public void Clear()
        {
            glPoints.Clear();
        }

        public void SetPoints(List<Vector3> points)
        {
            // Stores the caller's list itself, not a copy, so later changes to that list show up
            // in the drawing, and Clear empties the caller's list.
            glPoints = points;
        }

        public void SetVisible(bool val)
        {
            isVisible = val;
        }

        public void OnRenderObject()
        {
            if (glPoints == null || glPoints.Count == 0 || !gameObject.activeInHierarchy || !isVisible)
            {
                return;
            }

            GL.PushMatrix();

            material.SetPass(0);

            if (target != null)
            {
                // A target takes priority, so its current localToWorld matrix is applied every
                // frame and the lines follow it as it moves.
                GL.MultMatrix(target.localToWorldMatrix);
            }
            else
            {
                GL.MultMatrix(worldMatrix);
            }

            // Points are read as consecutive pairs, each pair one segment. For example, six points
            // give three lines.
            for (int i = 0; i < glPoints.Count; i += 2)
            {
                GL.Begin(GL.LINES);
                GL.Color(color);
                GL.Vertex(glPoints[i]);
                GL.Vertex(glPoints[i + 1]);
                GL.End();
            }

            GL.PopMatrix();
        }

    }
}
