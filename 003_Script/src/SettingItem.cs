/*
 * On hover, finds a SettingInfoInterface among the parents once and keeps it, then asks it to show
 * the info for key; on leaving, asks it to close the info.
 */
using Script.UILogic.Component;
using Script.UILogic.Setting;
using UnityEngine;
using UnityEngine.EventSystems;

public class SettingItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public SettingInfoInterface _panle;

    public string info;

    public string key;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_panle == null)
        {
            _panle = transform.GetComponentInParent<SettingInfoInterface>();
        }
        _panle?.SetInfoKey(key);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _panle?.CloseInfo();
    }
}
