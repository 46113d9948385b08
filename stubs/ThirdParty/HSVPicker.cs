// Stand-in for the HSVPicker library's ColorPicker (third-party Unity plug-in, global namespace); the project's own
// ColorAlphaPicker (003_Script/src/PhysicsProject/HSVPicker) builds on it. Called members only: CurrentColor,
// onValueChanged and SetInputValue. The picker holds its colour for real: setting it (CurrentColor, or SetInputValue as
// a value typed into the picker) raises onValueChanged with the new colour, and only when the colour changes. Drawing
// the picker's swatches is left out.
using System;
using UnityEngine;
using UnityEngine.Events;

public class ColorPicker : MonoBehaviour
{
    [Serializable] public class ColorChangedEvent : UnityEvent<Color> { }

    [SerializeField] Color _color = Color.red;
    public ColorChangedEvent onValueChanged = new ColorChangedEvent();

    public Color CurrentColor
    {
        get { return _color; }
        set
        {
            if (_color == value) return;
            _color = value;
            onValueChanged.Invoke(_color);
        }
    }

    public void SetInputValue(Color color) { CurrentColor = color; }
}
