/*
 * Shows a level tag as text plus an icon tinted by tag type, and forwards its buttons to
 * owner-assigned callbacks, each receiving the current label text. SetTag fills the text and icon
 * and, for buttonType 1 or 2, chooses which button of the add/remove pair is visible; ChangeBtn
 * then swaps that pair. The remove button notifies its callback and then destroys the item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelTagItem : MonoBehaviour
{
    public Button Button;
    public Text Text;
    public Image Icon;

    public Button RemoveBtn;
    public Button SeverAddBtn;
    public Button SeverRemoveBtn;
    
    
    public Action<LevelTagType , string> OnTagClick;
    public Action<string> OnRemoveClick;
    public Action<string> OnSeverAddClick;
    public Action<string> OnSeverRemoveClick;

    private LevelTagType m_TagType;
    private void Start()
    {
        if (Button)
        {
            Button.onClick.AddListener(OnItemClick);
        }
        if (RemoveBtn)
        {   
            RemoveBtn.onClick.AddListener(OnRmoveBtnClick);
        }
        
        if (SeverAddBtn)
        {   
            SeverAddBtn.onClick.AddListener(OnSeverAddBtnClick);
        }
        
        if (SeverRemoveBtn)
        {   
            SeverRemoveBtn.onClick.AddListener(SeverRemoveClick);
        }
    }

    /// <summary>
    /// These handlers invoke their actions without a null check, so the owner must assign
    /// OnSeverRemoveClick, OnSeverAddClick and OnRemoveClick before the matching button is pressed.
    /// </summary>
    private void SeverRemoveClick()
    {
        OnSeverRemoveClick(Text.text);
    }

    private void OnSeverAddBtnClick()
    {
        OnSeverAddClick(Text.text);
    }

    private void OnRmoveBtnClick()
    {   
        OnRemoveClick(Text.text);
        Destroy(gameObject);
    }

    private void OnItemClick()
    {
        OnTagClick?.Invoke(m_TagType,Text.text);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    public void SetTag(LevelTagType type , string text, int buttonType = 0)
    {
        m_TagType = type;
        if (Text)
        {
            Text.text = text;
        }

        if(Icon)
            Icon.color = GetTagColor(m_TagType);
        
        // Any other buttonType, including the default 0, leaves both buttons as they were.
        if (buttonType == 1)
        {
            SeverAddBtn.gameObject.SetActive(true);
            SeverRemoveBtn.gameObject.SetActive(false);
            
        }
        else if(buttonType == 2)
        {
            SeverAddBtn.gameObject.SetActive(false);
            SeverRemoveBtn.gameObject.SetActive(true);
        }
    }

    public void ChangeBtn()
    {
        // Each button is flipped independently, so this only swaps them when exactly one is
        // active, as it is after SetTag with 1 or 2.
        SeverAddBtn.gameObject.SetActive(!SeverAddBtn.gameObject.activeSelf);
        SeverRemoveBtn.gameObject.SetActive(!SeverRemoveBtn.gameObject.activeSelf);
    }

    public float GetMinWidth()
    {
        // Preferred text width plus 34 units of fixed padding; for example, text 100 wide gives
        // 134.
        return Text.preferredWidth + 28f + 6f;
    }

    Color GetTagColor(LevelTagType tagType)
    {
        switch (tagType)
        {
            case LevelTagType.One:
                return new Color(0.8666667f, 0.6f, 0.50980395f);
            case LevelTagType.Two:
                return new Color(0.827451f, 0.75686276f, 0.41568628f);
            case LevelTagType.Three:
                return new Color(0.4627451f, 0.49019608f, 0.5372549f);
            default:
                return new Color(0.54901963f, 0.5803922f, 0.6156863f);
        }
    }

    /// <summary>
    /// Only OnTagClick is cleared; the other callbacks stay assigned.
    /// </summary>
    private void OnDestroy()
    {
        OnTagClick = null;
    }
}
