/*
 * Sizes the image to the text's computed length and a 3-unit height, and resizes it again whenever
 * the text's layout is dirtied.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageToFontLength : MonoBehaviour
{
    public Text text;

    public Image image;

    void Start()
    {
        text.RegisterDirtyLayoutCallback(OnChanged);
        OnChanged();
    }

    public void OnChanged()
    {
        image.rectTransform.sizeDelta = new Vector2(Util.UtilString.CalculateTextLength(text), 3f);
    }
}
