/*
 * End handle of a pair; it stays at least Space to the right of its linked StartDragBar.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndDragBar : DragBarBase
{
    public StartDragBar DragBar;
    public float Space;
    
    protected override bool CanDrag()
    {
        if (GetPosition() > MaxPosition)
        {
            return false;
        }
        // Moving right is always allowed; moving left is allowed only while the gap to the start
        // handle is larger than Space.
        if (_direction > 0 || GetPosition() - DragBar.GetPosition() > Space)
        {
            return true;
        }

        return false;
    }

    protected override void ProcessDrag()
    {
        base.ProcessDrag();
        // Snaps back when a step overshoots: with the start handle at 100 and Space 30, a move to
        // 120 is reset to 130, still clamped to MaxPosition.
        if (GetPosition() - DragBar.GetPosition() < Space)
        {
            SetPosition(DragBar.GetPosition() + Space);
        }
    }
}
