/*
 * Failure popup that appears through Show and hides itself when its close button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyRoleFailView : MonoBehaviour {

    public Button CloseBtn;

	// Use this for initialization
	void Start () {
        CloseBtn.onClick.AddListener(OnClose);
    }
    void OnClose()
    {
        this.gameObject.SetActive(false);
    }
    public void Show()
    {
        this.gameObject.SetActive(true);
    }
}
