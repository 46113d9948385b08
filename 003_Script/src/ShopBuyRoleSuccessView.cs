/*
 * Success popup for a bought item. Show loads the item's thumbnail sized to Pic's rect, then
 * resets Pic to the sprite's native size. Update spins EffectTrans while the popup is active, and
 * both buttons hide it.
 */
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyRoleSuccessView : MonoBehaviour
{

    public Button CloseBtn;
    public Button ConfirmBtn;
    public Image Pic;

	public Transform EffectTrans;

	// Use this for initialization
	void Start () {
        CloseBtn.onClick.AddListener(OnClose);
        ConfirmBtn.onClick.AddListener(OnConfirm);
    }
    void OnConfirm()
    {
        this.gameObject.SetActive(false);
    }
    void OnClose()
    {
        this.gameObject.SetActive(false);
    }
    public void Show(Script.Interfaces.IShopItemData data)
    {
        this.gameObject.SetActive(true);
        Pic.sprite = ResourceModule.CreateUISprite(data.ThumbPath, Pic.rectTransform.rect);
        // Called after the sprite is assigned, this replaces the rect size used to create the
        // sprite with the sprite's own size.
        Pic.SetNativeSize();
    }
    // Update is called once per frame
    void Update()
    {
        RotateEffect(new Vector3(0, 0, -2));
    }
	

    /// <summary>
    /// Same local-space step as the coin success view: -2 degrees about Z each frame.
    /// </summary>
    public void RotateEffect(Vector3 rotate)
    {
        Quaternion curRotateAngle = EffectTrans.rotation;
        Quaternion nedRotateAngle = Quaternion.Euler(rotate);

        nedRotateAngle = curRotateAngle * nedRotateAngle;
        EffectTrans.rotation = Quaternion.Euler(nedRotateAngle.eulerAngles);
    }
}
