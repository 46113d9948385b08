/*
 * Success popup after a coin purchase; both buttons hide it, and while it is active, Update turns
 * EffectTrans about its local Z axis every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyCoinSuccessView : MonoBehaviour
{

    public Button CloseBtn;
    public Button ConfirmBtn;

	public Transform EffectTrans;

	// Use this for initialization
	void Start () {
		CloseBtn.onClick.AddListener(OnClose);
		ConfirmBtn.onClick.AddListener(OnConfirm);
	}


	// Update is called once per frame
	void Update () {
		RotateEffect(new Vector3(0, 0, -2));
	}
	

	/// <summary>
	/// Multiplying the current rotation by the step on the right applies it in local space. A step
	/// of (0, 0, -2) turns the effect -2 degrees per frame, so the spin speed follows the frame
	/// rate.
	/// </summary>
	public void RotateEffect(Vector3 rotate)
	{
		Quaternion curRotateAngle = EffectTrans.rotation;
		Quaternion nedRotateAngle = Quaternion.Euler(rotate);

		nedRotateAngle = curRotateAngle * nedRotateAngle;
		EffectTrans.rotation = Quaternion.Euler(nedRotateAngle.eulerAngles);
    }
	void OnConfirm()
    {
        this.gameObject.SetActive(false);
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
