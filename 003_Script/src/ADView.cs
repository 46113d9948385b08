/*
 * Toggles a whole view and its tips popup: OnSHow and OnHide switch the view's GameObject, while
 * the tips button opens TipsObj and the background button closes it.
 */
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;

public class ADView : MonoBehaviour
{
    public GameObject TipsObj;
    public Button TipsBtn;
    public Button TipsBgBtn;

    public void OnSHow()
    {
        gameObject.SetActive(true);
    }

    public void OnHide()
    {
        gameObject.SetActive(false);
    }

    private void Start()
    {
        TipsBtn.onClick.AddListener(OnTipsClick);
        TipsBgBtn.onClick.AddListener(OnTipsBgClick);
    }

    void OnTipsBgClick()
    {
        TipsObj.SetActive(false);
    }

    void OnTipsClick()
    {
        TipsObj.SetActive(true);
    }
}
