/*
 * Start handle of a pair; it stays at least _space, set through SetSpace, to the left of its
 * linked EndDragBar and never goes below x = 15.
 */
using UnityEngine;

public class StartDragBar : DragBarBase
{
    public EndDragBar DragBar;
    private float _space;
    public void SetSpace(float space)
    {
        _space = space;
    }
    protected override bool CanDrag()
    {
        if (GetPosition() < MinPosition)
        {
            return false;
        }
        // Moving left is always allowed; moving right is allowed only while the gap to the end
        // handle is larger than _space.
        if (_direction < 0 || DragBar.GetPosition() - GetPosition() > _space)
        {
            return true;
        }

        return false;
    }

    protected override void ProcessDrag()
    {
        base.ProcessDrag();
        // This floor matches the 15 subtracted in ShowTime, where it displays as 0, and it is
        // checked before the gap rule.
        if (GetPosition() < 15)
        {
            SetPosition(15);
            return;
        }

        if (DragBar.GetPosition() - GetPosition() < _space)
        {
            // With the end handle at 200 and _space 30, a start handle moved to 180 is set back to
            // 170.
            SetPosition(DragBar.GetPosition() - _space);
        }
    }
}
