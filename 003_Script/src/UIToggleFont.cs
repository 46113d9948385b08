/*
 * Colors a toggle's label by its state: it applies the off color in Awake before it starts
 * listening, then recolors the label on each change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIToggleFont : MonoBehaviour
{
    public Toggle Toggle;
    public Text Text;
    public Color onColor;
    public Color offColor;

    void Awake()
    {
        OnValueChange(false);
        Toggle.onValueChanged.AddListener(OnValueChange);
    }

    void OnValueChange(bool arg0)
    {
        if (arg0)
        {
            Text.color = onColor;
        }
        else
        {
            Text.color = offColor;
        }
    }
}
