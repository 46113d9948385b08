/*
 * A toggleable announcement entry that switches between a bold selected style and a regular
 * unselected style, passes each change along with itself to onChange, and shows or reports a "new"
 * badge.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class AnnouncementItem : MonoBehaviour
{
    public Toggle toggle;
    public Font boldFont;
    public Font regularFont;
    public Color onSelectColor;
    public Color unSelectColor;
    public Text text;
    public Action<bool, AnnouncementItem> onChange;
    public GameObject newIcon;

    /// <summary>
    /// Call once after creation; each call adds another listener, so a second call would run
    /// OnChanged twice per toggle.
    /// </summary>
    public void OnInitialized()
    {
        toggle.onValueChanged.AddListener(OnChanged);
    }

    void OnChanged(bool arg0)
    {
        if (arg0)
        {
            text.font = boldFont;
            text.color = onSelectColor;
        }
        else
        {
            text.font = regularFont;
            text.color = unSelectColor;
        }
        onChange?.Invoke(arg0, this);
    }

    public void SetText(string content)
    {
        text.text = content;
        gameObject.SetActive(true);
    }

    public void SetNewIcon(bool isActive)
    {
        newIcon.SetActive(isActive);
    }

    public bool GetNewState()
    {
        // Reads the badge's own active flag, so it reflects SetNewIcon even while a parent is
        // inactive.
        return newIcon.activeSelf;
    }
}
