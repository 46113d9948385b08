/*
 * Styles a toggle's label as on or off by font size and color, and shows an underline image sized
 * to the text's computed length only while the toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleFont : MonoBehaviour
{
    public Toggle toggle;
    public Text text;

    public int onSize = 36;
    public int offSize = 32;

    public Color onColor;
    public Color offColor;

    public Image image;


    void Awake()
    {
        // Applies the off style before the listener is attached, whatever the toggle's initial
        // state is.
        OnValueChange(false);

        toggle.onValueChanged.AddListener(OnValueChange);
        
        text.RegisterDirtyLayoutCallback(OnChanged);
        OnChanged();
    }

    void OnChanged()
    {
        image.rectTransform.sizeDelta = new Vector2(Util.UtilString.CalculateTextLength(text), 3f);
    }


    void OnValueChange(bool arg0)
    {
        if (arg0)
        {
            
            text.fontSize = onSize;
            text.color = onColor;
            image.gameObject.SetActive(true);
            // Resized here as well because the font size has just changed.
            image.rectTransform.sizeDelta = new Vector2(Util.UtilString.CalculateTextLength(text), 3f);
        }
        else
        {
            
            text.fontSize = offSize;
            text.color = offColor;
            image.gameObject.SetActive(false);
        }
    }
}
