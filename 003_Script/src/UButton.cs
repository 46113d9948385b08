/*
 * Button that invokes onPress on every frame while it stays in the Pressed state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

public class UButton : Button
{
      
    [FormerlySerializedAsAttribute("onPress")]
    [SerializeField]
    public ButtonPressEvent onPress = new ButtonPressEvent();

    [System.Serializable]
    public class ButtonPressEvent : UnityEvent { };
     
    private bool isPress = false;
     
    protected override void OnDisable()
    {
        base.OnDisable();
        isPress = false;
    }
         
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);         
        // Any state other than Pressed, such as Highlighted after release, stops the repeats.
        if (state == SelectionState.Pressed)
            isPress = true;
        else
            isPress = false;
    }

    private void Update()
    {
        // This is frame-rate dependent: at 60 fps, holding for one second runs onPress about 60
        // times.
        if (isPress)
        {
            onPress.Invoke();
        }
    }
}
