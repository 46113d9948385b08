/*
 * Shows a saved custom background as a small tiled thumbnail and, when chosen, applies it to the
 * level. SetData loads the stored image, sizes grid cells from it and clones ItemObj to fill the
 * grid; OnClick passes Bginfo to LevelManager.ChangeBackground with 1009.
 */
using Script.Manager.Level;
using Script.Manager.Storage;
using Script.Module.Stage.StageBackground;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;

public class CustomBackgroundItem : MonoBehaviour
{
    public BackgroundInfo Bginfo;
    public GameObject ItemObj;

    /// <summary>
    /// Cells are texture size / 3.93 × Scale: at scale 1, a 1280 × 720 texture gives about 325.7 ×
    /// 183.2, so col = (int)(1088/325.7 + 1) = 4, row = 4 and 16 clones.
    /// </summary>
    public void SetData(BackgroundInfo bgi)
    {
        this.Bginfo = bgi;
        Sprite ImageSprite = ImageUtil.CreateSprite(LocalStorageManager.GetInstance().GetUserImage("background/" + Bginfo.ImageName[0]), 300, 300);
        int wt = ImageSprite.texture.width;
        int ht = ImageSprite.texture.height;
        var width = wt / 3.93 * Bginfo.Scale;
        var height = ht /3.93 * Bginfo.Scale;
        int col = (int)(1088 / width + 1);
        int row = (int)(612 / height + 1);
        int count = col * row;

        ItemObj.GetComponent<Image>().sprite = ImageSprite;
        ItemObj.transform.parent.GetComponent<GridLayoutGroup>().cellSize = new Vector2((float)width, (float)height);
        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(ItemObj, ItemObj.transform.parent);
            go.SetActive(true);
        }
        ItemObj.gameObject.SetActive(false);
    }
    public void OnClick()
    {
        LevelManager.GetInstance().ChangeBackground(1009, Bginfo);
    }
}
