/*
 * One toggle row in a list of custom model items: SetData shows the item's icon and size, and the
 * action callback receives the item each time the toggle turns on, either from user input or
 * through SetActive(true).
 */
using Script.Manager.Config.ConfigData;
using Script.Module.Resource;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomModuleItem : MonoBehaviour
{
    public Toggle toggle;
    public Image image;
    private ICustomModelItem data;
    public Text text;
    public Action<ICustomModelItem> action;
    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(bool arg0)
    {
        // Turning off reports nothing, so only the newly selected item reaches the action.
        if (!arg0)
            return;
        action?.Invoke(data);
    }

    public void SetData(ICustomModelItem _data)
    {
        data = _data;
        image.sprite = ResourceModule.CreateUISprite(data.IconPath, new Rect(0, 0, 128, 128));
        text.text = data.Size;
    }

    public void SetActive(bool isOn)
    {
        toggle.isOn = isOn;
        if (isOn)
        {
            action?.Invoke(data);
        }
    }
}
