/*
 * Shows one day's row in the login reward list. The panel fills in the title, name, icon and
 * config data. SetPickType chooses which button shows, and clicking the right button sends a claim
 * request only while the row is claimable.
 */
using Script.Manager.Config;
using Script.Manager.Net;
using Script.UILogic.Component;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 登录行为子物体
/// </summary>
public class LoginItem : MonoBehaviour
{
    /// <summary>
    /// Claim state of a row. Only PT_Pick shows the claim button.
    /// </summary>
    public enum PickType
    {
        PT_NotPick,     //未领取
        PT_Pick,        //可领取
        PT_HavePick     //已领取
    }

    public Text Title;
    public Image Icon;
    public Text Name;
    public Button Button1;      //左边按钮 预留 暂时被隐藏
    public Button Button2;      //右边按钮

    private PickType m_PickType;

    /// <summary>
    /// Config row for this day, stored by SetData.
    /// </summary>
    public LoginRewardData data;

    private void Awake()
    {
        Button1.onClick.AddListener(OnButton1);
        Button2.onClick.AddListener(OnButton2);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetData(LoginRewardData ldd)
    {
        data = ldd;
    }

    public void SetTitle(string text)
    {
        // The Unity object check skips the text when no label is assigned.
        if (Title)
        {
            Title.text = text;
        }
    }

    public void SetIcon(string iconPath)
    {
        // The icon path is resolved under the Item folder, and the sprite is sized to the Image's
        // rect.
        string imageRootPath = GameConfigData.GetImageRootPath(Path.Combine("Item", iconPath));
        if (Icon)
        {
            Icon.sprite = Script.Module.Resource.ResourceModule.CreateUISprite(imageRootPath, Icon.rectTransform.rect);
        }
    }

    public void SetName(string text)
    {
        if (Name)
        {
            Name.text = text;
        }
    }

    public void SetPickType(PickType pickType)
    {
        m_PickType = pickType;
        // PT_NotPick hides both buttons, PT_Pick shows only the right claim button, and
        // PT_HavePick shows only the left button.
        switch (pickType)
        {
            case PickType.PT_NotPick:
                if (Button1)
                {
                    Button1.gameObject.SetActive(false);
                }
                if (Button2)
                {
                    Button2.gameObject.SetActive(false);
                }
                break;
            case PickType.PT_Pick:
                if (Button1)
                {
                    Button1.gameObject.SetActive(false);
                }
                if (Button2)
                {
                    Button2.gameObject.SetActive(true);
                }
                break;
            case PickType.PT_HavePick:
                if (Button1)
                {
                    Button1.gameObject.SetActive(true);
                }
                if (Button2)
                {
                    Button2.gameObject.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// 预留 分享按钮
    /// </summary>
    private void OnButton1()
    {
    }

    /// <summary>
    /// //领取
    /// </summary>
    private void OnButton2()
    {
        // Checking the state again means a click sends a claim request only while the row is
        // claimable.
        if (m_PickType == PickType.PT_Pick)
        {
            NetManager.GetInstance().SendCmdRequest(new LoginActivityReceiveMessage());
        }
    }

    private void SendGetMessage(AlertCloseType obj)
    {
        // Sends the claim only when the alert was closed with OK.
        if (obj == AlertCloseType.OK)
        {
            NetManager.GetInstance().SendCmdRequest(new LoginActivityReceiveMessage());
        }
    }
}
