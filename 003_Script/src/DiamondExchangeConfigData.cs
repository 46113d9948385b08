/*
 * Config table of diamond exchange items, each pairing an Id with Diamonds and TokenPoints
 * amounts. After deserialization the list is indexed by Id so that GetItemDataById can look an
 * item up.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;

public class DiamondExchangeConfigData : ConfigObject
{
    public List<DiamondExchangeItem> datas = new List<DiamondExchangeItem>();
    public Dictionary<int, DiamondExchangeItem> dictionary = new Dictionary<int, DiamondExchangeItem>();

    public override void OnAfterDeserialize()
    {
        base.OnAfterDeserialize();
        // When an Id repeats, only the first item in datas is indexed.
        foreach (var one in datas)
        {
            if (!dictionary.ContainsKey(one.Id))
            {
                dictionary.Add(one.Id, one);
            }
        }
    }


    public DiamondExchangeItem GetItemDataById(int id)
    {
        // An unknown id returns null, so callers must check the result.
        if (dictionary.ContainsKey(id))
            return dictionary[id];
        return null;
    }
}

[Serializable()]
public class DiamondExchangeItem
{
    public int Id;
    public long Diamonds;
    public long TokenPoints;
}
