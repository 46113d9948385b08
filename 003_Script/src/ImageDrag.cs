/*
 * Lets a UI image be dragged inside its parent and, on release, snaps it back against a frame
 * image if the two no longer overlap. Drag deltas are worked out in the parent's local space and
 * reported through Move, both while dragging and for the final snap. HanderFrame fills the shared
 * corner arrays that Contains and OnEndDrag read, so the overlap check runs before the snap logic
 * uses them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class ImageDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    ,IUpdateSelectedHandler
{
    /// <summary>
    /// Pointer positions in the parent's local space; lastPost only advances when a move is
    /// applied.
    /// </summary>
    private Vector2 lastPost, currentPos;
    private RectTransform rectTransform;
    /// <summary>
    /// Reused corner buffers filled by GetWorldCorners in the order bottom-left, top-left,
    /// top-right, bottom-right.
    /// </summary>
    private Vector3[] selfPosition4=new Vector3[4], framePosition4=new Vector3[4], drageLocalPosition4=new Vector3[4];
    public Image frameImage;
    public Action<Vector3> Move;
    private CustomModulePanel modulePanel;
    public Action OnSelectEvent;
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        modulePanel = GetComponentInParent<CustomModulePanel>();
    }

    public void DestroyCamera()
    {
        
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        // With more than one touch the start point is not recorded.
        if (Input.touchCount <= 1)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform,eventData.position,eventData.pressEventCamera,out currentPos);
            lastPost = currentPos;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out currentPos);
        if (Input.touchCount <= 1)
        {
            // Example: a pointer moving from (10,0) to (14,3) in parent space shifts the image by
            // (4,3) and passes (4,3) to Move.
            rectTransform.anchoredPosition += currentPos - lastPost;
            Move?.Invoke(currentPos - lastPost);
            lastPost = currentPos;
        }
    }

    bool Contains()
    {
        HanderFrame();
        // Both rects run from corner 0 to corner 2; Overlaps with allowInverse true returns true
        // on any partial overlap, not only full containment.
        Rect selfRect = new Rect(selfPosition4[0].x, selfPosition4[0].y, selfPosition4[2].x - selfPosition4[0].x, selfPosition4[2].y - selfPosition4[0].y),
            frameRect = new Rect(framePosition4[0].x, framePosition4[0].y, framePosition4[2].x - framePosition4[0].x, framePosition4[2].y - framePosition4[0].y);
        return selfRect.Overlaps(frameRect,true);
    }

    void HanderFrame()
    {
        rectTransform.GetWorldCorners(selfPosition4);
        frameImage.rectTransform.GetWorldCorners(framePosition4);
        // Pulls the frame corners inward by half the gap between BastWidth and the actual frame
        // size on each axis. For example, BastWidth 100 and ActualFrameWidth 80 give inset.x 10,
        // so the left corners move right by 10 and the right corners move left by 10.
        var inset = new Vector3(CustomModulePanel.BastWidth - modulePanel.ActualFrameWidth,
            CustomModulePanel.BastWidth - modulePanel.ActualFrameHeight, 0) / 2; 
        framePosition4[0] += inset;
        framePosition4[1] -= new Vector3(-inset.x, inset.y, 0);
        framePosition4[2] -= inset;
        framePosition4[3] += new Vector3(-inset.x, inset.y, 0);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (Contains())
        {
            return;
        }
        int frameIndex = 0, selfIndex = 0;
        // Checks all 16 frame/image corner pairs for the closest one; the strict comparison keeps
        // the earliest pair on ties.
        var minDistance = Vector3.Distance(framePosition4[frameIndex], selfPosition4[selfIndex]);
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var currentDis = Vector3.Distance(framePosition4[i], selfPosition4[j]);
                if (minDistance > currentDis)
                {
                    minDistance = currentDis;
                    frameIndex = i;
                    selfIndex = j;
                }
            }
        }
        var offset = framePosition4[frameIndex] - selfPosition4[selfIndex];
        switch (frameIndex)
        {
            case 0:
                // When the image corner lies below and to the left of the frame's bottom-left
                // corner, the full diagonal offset is kept; otherwise only one axis moves.
                // Example: frame corner (0,0) and image corner (-5,3) give offset (5,0).
                if (!(framePosition4[frameIndex].x > selfPosition4[selfIndex].x && framePosition4[frameIndex].y > selfPosition4[selfIndex].y))
                {
                    if (framePosition4[frameIndex].x > selfPosition4[selfIndex].x)
                    {
                        offset.y = 0;
                    }
                    else
                    {
                        offset.x = 0;
                    }
                }
                break;
            case 1:
                // Cases 1 to 3 mirror case 0 for the top-left, top-right and bottom-right frame
                // corners, with the comparison signs flipped for each corner.
                if (!(framePosition4[frameIndex].x > selfPosition4[selfIndex].x && framePosition4[frameIndex].y < selfPosition4[selfIndex].y))
                {
                    if (framePosition4[frameIndex].x > selfPosition4[selfIndex].x)
                    {
                        offset.y = 0;
                    }
                    else
                    {
                        offset.x = 0;
                    }
                }
                break;
            case 2:
                if (!(framePosition4[frameIndex].x < selfPosition4[selfIndex].x && framePosition4[frameIndex].y < selfPosition4[selfIndex].y))
                {
                    if (framePosition4[frameIndex].x < selfPosition4[selfIndex].x)
                    {
                        offset.y = 0;
                    }
                    else
                    {
                        offset.x = 0;
                    }
                }
                break;
            case 3:
                if (!(framePosition4[frameIndex].x < selfPosition4[selfIndex].x && framePosition4[frameIndex].y > selfPosition4[selfIndex].y))
                {
                    if (framePosition4[frameIndex].x < selfPosition4[selfIndex].x)
                    {
                        offset.y = 0;
                    }
                    else
                    {
                        offset.x = 0;
                    }
                }
                break;
        }
        offset.z = 0;
        // lastPost is reused to capture the anchored position before the world-space move, so Move
        // receives the snap delta in parent-local units.
        lastPost = rectTransform.anchoredPosition;
        rectTransform.position += offset;
        Move?.Invoke(rectTransform.anchoredPosition - lastPost);
    }

    public void OnUpdateSelected(BaseEventData eventData)
    {
        // IUpdateSelectedHandler runs every frame while the object is selected, so OnSelectEvent
        // fires repeatedly, not once.
        if (eventData.selectedObject == gameObject)
        {
            OnSelectEvent?.Invoke();
        }
    }
}
