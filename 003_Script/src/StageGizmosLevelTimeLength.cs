/*
 * A stage gizmo named "LevelLength" that adds a LevelTimeLengthRender to the given object, shows
 * it at once, and then shows or hides its labels as the gizmo's visibility changes.
 */
using Script.Manager.Level;
using UgcCore.StageCore.Gizmos;
using UnityEngine;

public class StageGizmosLevelTimeLength : StageGizmosBase
{
    private LevelTimeLengthRender _render;

    public override string GetGizmosName()
    {
        return "LevelLength";
    }

    public override void AddGizmosRenderer(GameObject gameObject)
    {
        base.AddGizmosRenderer(gameObject);
        _render = gameObject.AddComponent<LevelTimeLengthRender>();
        Show();
    }

    protected override void OnSetVisible(bool visible)
    {
        base.OnSetVisible(visible);

        if (visible)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// _render is set only in AddGizmosRenderer, which must run before Show or Hide.
    /// </summary>
    public void Show()
    {
        _render.Show();
    }

    public void Hide()
    {
        _render.Hide();
    }
}
