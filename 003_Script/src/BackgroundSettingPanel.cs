/*
 * Shows a panel for choosing the stage background from two sources: entries in the background
 * config, and pictures the player imported and saved. Config entries become toggles on the first
 * show. The toggle that is on maps through toggleIdDic to an Id, and confirming looks that Id up
 * in dataDic and passes its ResourceId to LevelManager.ChangeBackground. Custom entries are read
 * from the stored custom_background_data list at Start, ImportView's OnItemSave adds one more
 * toggle per save, and confirming a custom toggle calls its CustomBackgroundItem.OnClick.
 */
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Storage;
using Script.Module.Resource;
using Script.Module.Stage.StageBackground;
using Script.UILogic.Common;
using Script.UILogic.Component;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundSettingPanel : CommonPanel
{
    public GameObject Item;
    public Button closeBtn;
    public Button deleteBtn;
    public Button confrimBtn;

    /// <summary>
    /// Config entries for the classic list; dataDic indexes them by Id, and toggleIdDic maps each
    /// classic toggle to its entry's Id.
    /// </summary>
    List<BackgroundUIData> backgroundUIDatas;

    Dictionary<int, BackgroundUIData> dataDic;
    List<Toggle> toggles;


    /// <summary>
    /// Custom background toggles, created in InitCustomBackgroundData and AddCustomToggle;
    /// OnCustomToggle scans them for the selection.
    /// </summary>
    List<Toggle> _customToggles;


    Dictionary<Toggle, int> toggleIdDic;

    int maxCount = 9;
    /// <summary>
    /// Id of the chosen classic entry, set by OnToggle; OnConfrim applies it only if dataDic has
    /// that Id.
    /// </summary>
    int selectIndex = 0;

    public Toggle ClassicsToggle;
    public Toggle UserDefinedToggle;

    public Transform ClassicsView;
    public Transform UserDefinedView;


    public Button UserDefinedBtn;

    protected override void OnInited()
    {
        base.OnInited();
        ClassicsToggle.onValueChanged.AddListener(OnClassicsToggleClick);
        UserDefinedToggle.onValueChanged.AddListener(OnUserDefinedToggleClick);

        deleteBtn.onClick.AddListener(OnDeleteClick);
        confrimBtn.onClick.AddListener(OnConfrim);
        closeBtn.onClick.AddListener(OnReturnClick);
        UserDefinedBtn.onClick.AddListener(OnUserDefined);
        backgroundUIDatas = DataConfigManager.GetInstance().GetBackgroundUIData().backgroundDatas;
        dataDic = new Dictionary<int, BackgroundUIData>();
        toggles = new List<Toggle>();
        toggleIdDic = new Dictionary<Toggle, int>();

        // maxCount becomes the larger of 9 and the config count, so 12 entries give 12.
        maxCount = maxCount > backgroundUIDatas.Count ? maxCount : backgroundUIDatas.Count;
        foreach (var item in backgroundUIDatas)
        {
            // If an Id repeats, the first entry keeps it.
            if (!dataDic.ContainsKey(item.Id))
            {
                dataDic.Add(item.Id, item);
            }
        }



        // Must exist before Start runs InitCustomBackgroundData, which adds to it.
        _customToggles = new List<Toggle>();

        // Each save in the import view adds a toggle here without reloading the stored list.
        ImportView.OnItemSave += AddCustomToggle;


        CustomConfirmBtn.onClick.AddListener(OnCustomConfirmClick);

        UserDefinedToggle.gameObject.SetActive(false);
    }
    public BackgroundImportView ImportView;

    public GameObject CustomItem;

    public Button CustomConfirmBtn;
    /// <summary>
    /// Applies the chosen custom background through its CustomBackgroundItem, then hides the panel;
    /// with nothing selected it only shows an alert.
    /// </summary>
    private void OnCustomConfirmClick()
    {
        if (selectedToggle == null)
        {
            Alert.ShowWithKey("请先选择一张图片", AlertShowType.Return);
            return;
        }
        selectedToggle.GetComponent<CustomBackgroundItem>().OnClick();
        Hide();
    }

    private void Start()
    {
        InitCustomBackgroundData();
    }

    private void OnUserDefined()
    {
        ImportView.Show();
    }

    private void OnClassicsToggleClick(bool isShow)
    {
        ClassicsView.gameObject.SetActive(isShow);
    }


    private void OnUserDefinedToggleClick(bool isShow)
    {
        UserDefinedView.gameObject.SetActive(isShow);
    }

    void OnReturnClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
        this.Hide();
    }

    /// <summary>
    /// Last custom toggle found on by OnCustomToggle; it is not cleared when toggles turn off, and
    /// both confirm and delete read it.
    /// </summary>
    Toggle selectedToggle;
    /// <summary>
    /// After the player confirms, removes the first stored entry whose first image name matches the
    /// selected item's, saves the list and destroys the toggle. The break after Remove is needed
    /// because changing the list inside foreach would throw on the next step. Only the list entry
    /// and the toggle are removed here.
    /// </summary>
    void OnDeleteClick()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        if (selectedToggle == null)
        {
            Alert.ShowWithKey("请先选择一张图片", AlertShowType.Return);
            return;
        }
        Alert.ShowWithKey("删除当前选中的场景，您确认吗？", AlertShowType.OK_Cancel, null, (AlertCloseType obj) =>
        {
            if (obj == AlertCloseType.OK)
            {
                CustomBackgroundData customBackgroundData = LocalStorageManager.GetInstance().GetUserData<CustomBackgroundData>("custom_background_data");
                foreach (var item in customBackgroundData.Datas)
                {
                    if (selectedToggle.GetComponent<CustomBackgroundItem>().Bginfo.ImageName[0] == item.ImageName[0])
                    {
                        customBackgroundData.Datas.Remove(item);
                        break;
                    }
                }
                LocalStorageManager.GetInstance().SaveUserData("custom_background_data", customBackgroundData);
                _customToggles.Remove(selectedToggle);
                Destroy(selectedToggle.gameObject);
            }
        });

    }
    /// <summary>
    /// Changes the level background to the selected entry's ResourceId and hides the panel; an Id
    /// missing from dataDic leaves the panel open.
    /// </summary>
    void OnConfrim()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        if (selectIndex == -1)
        {
            return;
        }
        if (dataDic.ContainsKey(selectIndex))
        {
            LevelManager.GetInstance().ChangeBackground(dataDic[selectIndex].ResourceId, null);
            this.Hide();
        }
    }
    /// <summary>
    /// Builds classic toggles only while toggles is empty, so later shows reuse them. Each clone of
    /// Item gets its sprite from the entry's Path under background/, shown in its Mask/Background
    /// image, and is registered in toggleIdDic.
    /// </summary>
    void CreateItem()
    {
        Item.gameObject.SetActive(false);
        if (toggles.Count == 0)
        {
            for (int i = 0; i < backgroundUIDatas.Count; i++)
            {
                GameObject item = GameObject.Instantiate(Item, Item.transform.parent);
                Image image = item.transform.Find("Mask").Find("Background").GetComponent<Image>();

                Toggle toggle = item.GetComponent<Toggle>();
                toggles.Add(toggle);
                toggle.onValueChanged.AddListener(OnToggle);
                toggle.isOn = false;
                if (i < backgroundUIDatas.Count)
                {
                    toggleIdDic.Add(toggle, backgroundUIDatas[i].Id);
                    var path = GameConfigData.GetImageRootPath("background/" + backgroundUIDatas[i].Path);
                    image.sprite = ResourceModule.CreateLevelSprite(path, image.rectTransform.rect);
                }
                else {
                    toggle.isOn = false;
                    toggle.interactable = false;
                }
                item.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs on any classic toggle change, including a toggle turning off, and records the Id of the
    /// first toggle that is on; if none is on, selectIndex keeps its value.
    /// </summary>
    void OnToggle(bool arg0)
    {
        foreach (var item in toggles)
        {
            if (item.isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
                if (!toggleIdDic.ContainsKey(item))
                {
                    break;
                }
                selectIndex = toggleIdDic[item];
                break;
            }
        }
    }

    /// <summary>
    /// Turns on the classic toggle whose entry's ResourceId matches the current level's
    /// BackgroundSrcId; that fires OnToggle, so selectIndex starts at the current background.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        CreateItem();
        var levelBackGround = LevelManager.GetInstance().GetCurrentLevelStageData().BackgroundSrcId;
        foreach (var item in backgroundUIDatas)
        {
            if (levelBackGround == item.ResourceId)
            {
                foreach (var toggleId in toggleIdDic)
                {
                    if (toggleId.Value == item.Id)
                    {
                        toggleId.Key.isOn = true;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Without a stored custom_background_data file, it only hides the template. Otherwise it
    /// clones CustomItem for each stored entry, wires the clone to OnCustomToggle and fills it
    /// through SetData, then hides the template.
    /// </summary>
    private void InitCustomBackgroundData()
    {
        CustomBackgroundData customBackgroundData = new CustomBackgroundData();
        customBackgroundData.Datas = new List<BackgroundInfo>();
        if (!File.Exists(Path.Combine(LocalStorageManager.GetInstance().GetUserDirectory(), "custom_background_data")))
        {
            CustomItem.gameObject.SetActive(false);
            return;
        }
        foreach (var item in LocalStorageManager.GetInstance().GetUserData<CustomBackgroundData>("custom_background_data").Datas)
        {
            GameObject customItemObject = GameObject.Instantiate(CustomItem, CustomItem.transform.parent);
            customItemObject.SetActive(true);
            Toggle toggle = customItemObject.GetComponent<Toggle>();
            _customToggles.Add(toggle);
            toggle.onValueChanged.AddListener(OnCustomToggle);
            toggle.isOn = false;
            CustomBackgroundItem cbi = customItemObject.GetComponent<CustomBackgroundItem>();
            cbi.SetData(item);
        }
        CustomItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same per-entry setup as InitCustomBackgroundData, for one entry that was just saved.
    /// </summary>
    private void AddCustomToggle(BackgroundInfo bgi)
    {
        GameObject item = GameObject.Instantiate(CustomItem, CustomItem.transform.parent);
        item.SetActive(true);
        Toggle toggle = item.GetComponent<Toggle>();
        _customToggles.Add(toggle);
        toggle.onValueChanged.AddListener(OnCustomToggle);
        toggle.isOn = false;
        CustomBackgroundItem cbi = item.GetComponent<CustomBackgroundItem>();
        cbi.SetData(bgi);
    }
    /// <summary>
    /// Keeps the last toggle in list order that is on.
    /// </summary>
    private void OnCustomToggle(bool arg0)
    {
        foreach (var item in _customToggles)
        {
            if (item.isOn)
            {
                selectedToggle = item;
            }
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
    }
}
