/*
 * User-stored list of background entries, plus a private lookup keyed by each entry's first image
 * name that is rebuilt after deserialization.
 */
using Script.Manager.Storage.UserStorage;
using System.Collections.Generic;
using Script.Module.Stage.StageBackground;

public class CustomBackgroundData : UserStorageData
{
    public List<BackgroundInfo> Datas;
    private Dictionary<string, BackgroundInfo> datasDictionary = new Dictionary<string, BackgroundInfo>();

    public override void OnAfterDeserialize()
    {
        base.OnAfterDeserialize();
        // Clearing first stops a repeated deserialization from mixing in stale keys. When two
        // entries share a first image name, the earlier one is kept.
        datasDictionary.Clear();
        foreach (var one in Datas)
        {
            if (!datasDictionary.ContainsKey(one.ImageName[0]))
            {
                datasDictionary.Add(one.ImageName[0], one);
            }
        }
    }
}
