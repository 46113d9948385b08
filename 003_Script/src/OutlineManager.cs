using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a camera and outlines the target objects in its view: after the camera renders, the
/// bounds of every renderer of each target are drawn as a rectangle in the x-y plane.
/// </summary>
public class OutlineManager : MonoBehaviour
{
    private readonly List<GameObject> targets = new List<GameObject>();
    private Camera targetCamera;
    /// <summary>
    /// Size in pixels of the texture the camera renders into.
    /// </summary>
    private int width;
    private int height;
    private Material material;
    private Color color = Color.yellow;

    public void Init(Camera camera, int width, int height)
    {
        targetCamera = camera;
        this.width = width;
        this.height = height;
        material = new Material(Shader.Find("Hidden/Internal-Colored"));
    }

    public void AddTarget(GameObject target)
    {
        if (!targets.Contains(target))
        {
            targets.Add(target);
        }
    }

    public void RemoveTarget(GameObject target)
    {
        targets.Remove(target);
    }

    public void RemoveTargets()
    {
        targets.Clear();
    }

    void OnPostRender()
    {
        if (material == null || targets.Count == 0)
        {
            return;
        }

        GL.PushMatrix();
        material.SetPass(0);
        GL.MultMatrix(Matrix4x4.identity);
        GL.Begin(GL.LINES);
        GL.Color(color);
        foreach (var target in targets)
        {
            // A target destroyed while selected is skipped.
            if (target == null)
            {
                continue;
            }

            foreach (var targetRenderer in target.GetComponentsInChildren<Renderer>())
            {
                Bounds bounds = targetRenderer.bounds;
                Vector3 min = bounds.min;
                Vector3 max = bounds.max;
                Vector3 a = new Vector3(min.x, min.y, min.z);
                Vector3 b = new Vector3(max.x, min.y, min.z);
                Vector3 c = new Vector3(max.x, max.y, min.z);
                Vector3 d = new Vector3(min.x, max.y, min.z);
                GL.Vertex(a); GL.Vertex(b);
                GL.Vertex(b); GL.Vertex(c);
                GL.Vertex(c); GL.Vertex(d);
                GL.Vertex(d); GL.Vertex(a);
            }
        }

        GL.End();
        GL.PopMatrix();
    }
}
