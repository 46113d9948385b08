using System;
using System.Collections;
using System.Collections.Generic;
using PhysicsProject;
using UnityEngine;

/// <summary>
/// Scene-wide physics helper: the default collider material, the debug view of the player's
/// attack box and of the distance labels, and end-of-frame callbacks. One hidden instance is
/// created before the first scene loads.
/// </summary>
public class PhysicsController : MonoBehaviour
{
    public static PhysicsController instance;

    /// <summary>
    /// Shared by the player's colliders and by blocks; null leaves Unity's default material.
    /// </summary>
    public PhysicMaterial defaultPhysicMaterial;

    /// <summary>
    /// Debug switch; while on, the player draws its attack box each physics step of an attack.
    /// </summary>
    public bool showAttackArea;

    private GLDraw attackAreaDrawer;
    private LevelTimeLengthRender distanceTags;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Init()
    {
        var go = new GameObject("PhysicsController");
        go.AddComponent<PhysicsController>();
        DontDestroyOnLoad(go);
    }

    void Awake()
    {
        instance = this;
        attackAreaDrawer = gameObject.AddComponent<GLDraw>();
        attackAreaDrawer.SetTransformationMatrix(Matrix4x4.identity);
        attackAreaDrawer.SetColor(Color.red);
        attackAreaDrawer.SetVisible(false);
        distanceTags = gameObject.AddComponent<LevelTimeLengthRender>();
    }

    /// <summary>
    /// Outlines the box as the player's OverlapBox sees it: center and half extents, drawn in the
    /// x-y plane.
    /// </summary>
    public void ShowAttackArea(Vector3 center, Vector3 halfExtents)
    {
        var min = center - halfExtents;
        var max = center + halfExtents;
        var points = new List<Vector3>
        {
            new Vector3(min.x, min.y, center.z), new Vector3(max.x, min.y, center.z),
            new Vector3(max.x, min.y, center.z), new Vector3(max.x, max.y, center.z),
            new Vector3(max.x, max.y, center.z), new Vector3(min.x, max.y, center.z),
            new Vector3(min.x, max.y, center.z), new Vector3(min.x, min.y, center.z),
        };
        attackAreaDrawer.SetPoints(points);
        attackAreaDrawer.SetVisible(true);
    }

    public void HideAttackArea()
    {
        attackAreaDrawer.SetVisible(false);
        attackAreaDrawer.Clear();
    }

    /// <summary>
    /// Labels every 10 world units along the stage, as LevelTimeLengthRender lays them out.
    /// </summary>
    public void GenerateDistanceTags()
    {
        distanceTags.GenerateDistanceTags();
    }

    public void ClearDistanceTags()
    {
        distanceTags.ClearDistanceTags();
    }

    /// <summary>
    /// Runs the action once, at the end of the current frame.
    /// </summary>
    public void WaitForEndOfFrameToExecute(Action action)
    {
        StartCoroutine(ExecuteAtEndOfFrame(action));
    }

    private IEnumerator ExecuteAtEndOfFrame(Action action)
    {
        yield return new WaitForEndOfFrame();
        action();
    }
}
