/*
 * Shows Background when the toggle is on and Checkmark when it is off. Awake applies the off state
 * before listening, so Checkmark shows at first whatever the toggle's starting isOn is.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleImage : MonoBehaviour
{
    public Toggle toggle;
    public Image Background;
    public Image Checkmark;

    private void Awake()
    {
        OnValueChange(false);
        toggle.onValueChanged.AddListener(OnValueChange);
    }

    private void OnValueChange(bool arg0)
    {
        if (arg0)
        {
            Background.gameObject.SetActive(true);
            Checkmark.gameObject.SetActive(false);
        }
        else
        {
            Background.gameObject.SetActive(false);
            Checkmark.gameObject.SetActive(true);
        }
    }
}
