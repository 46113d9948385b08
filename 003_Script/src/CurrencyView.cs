/*
 * Lists the diamond exchange offers. Start clones the template CurrencyItem once per entry in the
 * diamondExchange_data config, parents each clone beside the template, fills it, and then hides
 * the template.
 */
using Script.Manager.Config;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyView : MonoBehaviour
{
    public CurrencyItem ItemRenderer;

    public void OnSHow()
    {
        gameObject.SetActive(true);
    }

    public void OnHide()
    {
        gameObject.SetActive(false);
    }

    void Start()
    {
        Dictionary<int, DiamondExchangeItem> _itemDic = DataConfigManager.GetInstance().GetConfigData<DiamondExchangeConfigData>("diamondExchange_data").dictionary;
        
        foreach(var item in _itemDic)
        {
            var newItem = Instantiate(ItemRenderer);
            newItem.gameObject.SetActive(true);
            // Passing false keeps the clone's local layout values rather than preserving its world
            // position.
            newItem.transform.SetParent(ItemRenderer.transform.parent, false);
            newItem.SetData(item.Value.Id, item.Value.Diamonds, item.Value.TokenPoints);
        }

        ItemRenderer.gameObject.SetActive(false);
    }
}
