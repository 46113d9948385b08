/*
 * A clickable list entry: a click reports its stored index, then its current title text, to any
 * assigned callbacks, and other code can set the title or show and hide it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInfo : MonoBehaviour
{
    public Button ItemButton;
    public Image BgImage;
    public Text TitleText;
    private int m_Index;

    /// <summary>
    /// Write-only, so the owner sets the index and it is only read back through IndexCallback.
    /// </summary>
    public int Index { set { m_Index = value; } }

    public System.Action<string> TextCallback;
    public System.Action<int> IndexCallback;

    // Start is called before the first frame update
    void Start()
    {
        ItemButton.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        IndexCallback?.Invoke(m_Index);
        TextCallback?.Invoke(TitleText.text);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetText(string text)
    {
        if (TitleText != null)
            TitleText.text = text;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
