/*
 * Help panel: OnShow hooks CloseBtn to OnClose and shows it, and OnClose hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpView : MonoBehaviour
{
    public Button CloseBtn;
    public void OnShow()
    {
        CloseBtn.onClick.AddListener(OnClose);
        gameObject.SetActive(true);
    }
    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}
