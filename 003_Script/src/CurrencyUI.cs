/*
 * Shows the player's diamond and coin counts with their icons and keeps them current. On the first
 * enable it subscribes to both currencies' change events, sets the icons and wires the add
 * buttons; every enable refreshes the counts, and destroy unsubscribes only if that subscription
 * happened. Both add buttons only show an alert by key.
 */
using System;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Script.Manager;
using Script.UILogic.Component;

public class CurrencyUI : MonoBehaviour
{
    public Image diamondsImage;
    public Image coinImage;
    public Button diamondAdd;
    public Button coinAdd;
    public Text diamonText;
    public Text coinText;
    private bool init;

    private void OnInitialized()
    {
        // Subscribes only once; the handlers are removed only on destroy, so a second subscription
        // would update the text twice.
        if (init)
        {
            return;
        }
        init = true;
        GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Coin).CurrencyChangedEvent += OnCurrencyChangeCoin;
        GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Diamond).CurrencyChangedEvent += OnCurrencyChangeDiamond;
        diamonText.text = string.Format("{0}", GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Diamond).GetCount());
        coinText.text = string.Format("{0}", GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Coin).GetCount());
        diamondAdd.onClick.AddListener(OnDiamondAdd);
        coinAdd.onClick.AddListener(OnCoinAdd);
        diamondsImage.sprite =
            ResourceModule.GetCurrencyIcon(CurrencyType.Diamond);
        coinImage.sprite = ResourceModule.GetCurrencyIcon(CurrencyType.Coin);

    }

    /// <summary>
    /// Re-reads both counts from CurrencyModule, so the labels are correct on enable even if no
    /// change event has fired.
    /// </summary>
    private void Show()
    {
        diamonText.text = string.Format("{0}", GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Diamond).GetCount());
        coinText.text = string.Format("{0}", GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Coin).GetCount());
    }

    void OnCoinAdd()
    {
        Alert.ShowWithKey("common_function_temporarily_open");
    }

    void OnDiamondAdd()
    {
        Alert.ShowWithKey("common_function_temporarily_open");
    }

    /// <summary>
    /// Change handlers format the count from the currency object passed in, without querying the
    /// module again.
    /// </summary>
    void OnCurrencyChangeDiamond(CurrencyBase obj)
    {
        diamonText.text = string.Format("{0}", obj.GetCount());
    }

    void OnCurrencyChangeCoin(CurrencyBase obj)
    {
        coinText.text = string.Format("{0}", obj.GetCount());
    }

    /// <summary>
    /// The first enable subscribes and wires the buttons; later enables skip that and only refresh
    /// the labels through Show.
    /// </summary>
    void OnEnable()
    {
        OnInitialized();
        Show();
    }

    void OnDestroy()
    {
        // An object that was never enabled never subscribed, so it skips the module calls on
        // destroy.
        if (!init)
        {
            return;
        }
        GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Coin).CurrencyChangedEvent -= OnCurrencyChangeCoin;
        GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrency(CurrencyType.Diamond).CurrencyChangedEvent -= OnCurrencyChangeDiamond;
    }
}
