/*
 * Turns horizontal mouse drags over this object's rectangle into Y-axis rotations of the role in
 * the mirror module. OnGUI waits until more than offsetTime of frame time has built up across drag
 * events. It then rotates by half the horizontal pixel distance since the last sample, and that
 * sample becomes the new start point.
 */
using Script.Manager.Game;
using Script.Module.DrassingMirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModelDrag : MonoBehaviour
{
    private Vector2 _st = Vector2.zero;
    private Vector2 _end = Vector2.zero;
    public float offsetTime = 0.01f;

    private SlideVector _currentVector = SlideVector.NullVector;
    
    private float _timer = 0f;
	void OnGUI ()
    {
	    RectTransform r = gameObject.GetComponent<RectTransform>();
	    // The position test runs before any event type is checked, so mouse down, drag and mouse
	    // up events outside the rectangle are all dropped.
	    bool is_in = RectTransformUtility.RectangleContainsScreenPoint(r, Input.mousePosition);
	    if (!is_in)
	    {
		    return;
	    }
	    if (Event.current.type == EventType.MouseDown)
	    {
		    _st = Event.current.mousePosition;
	    }

	    if (Event.current.type == EventType.MouseDrag)
	    {
		    // Only drag events add to the timer, and it resets only after a rotation, so a burst
		    // of short drag events is merged into one step.
		    _timer += Time.deltaTime;
		    if (_timer > offsetTime)
		    {
			    _end = Event.current.mousePosition;
			    
			    // Example: a start x of 100 and an end x of 80 give dragX 20 and a Y component of
			    // 10 in the rotation vector.
			    Vector2 dragDelta = _st - _end;
			    float dragX = dragDelta.x;
			 
			    GameManager.GetInstance().GetModule<DrassingMirror>()
				    .RotateRole(new Vector3(0, dragX * 0.5f, 0));
			    _timer = 0f;
			    // Moving the start to the sampled end makes each rotation incremental rather than
			    // measured from the mouse-down point.
			    _st = _end;
		    }
		    
	    }
        
	    if (Event.current.type == EventType.MouseUp)
	    {
		    _currentVector = SlideVector.NullVector;
	    }

	}

	enum SlideVector
	{ 
		NullVector = 0, 
		Up=1,  
		Down=2,  
		Left=3, 
		Right=4
	} 
}
