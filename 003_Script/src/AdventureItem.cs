/*
 * Renders one adventure level entry in a list: localized name, progress percentage and slider,
 * thumbnail, common-item and coin counters, a passed marker, a lock overlay and up to three
 * rare-reward icons. SetData is the entry point and can be called again to rebind the item to
 * other data; null data hides it. It also unlocks the level by setting IsOpen on the data once the
 * caller's rare-item total meets the level's requirement. Clicking the play button plays a UI
 * sound and raises PlayAdventureLevelEvent with this item, and the listener can read the level
 * back through GetData.
 */
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.UILogic.Component;
using I2.Loc;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class AdventureItem : MonoBehaviour
{
    public Button playObj;
    public Text textLevelName;
    public Text textLevelNameInfo;
    public Button imgThumbnailBtn;
    public Text textGoldCoin;
    public Text needRewardText;
    public Image[] imagesRewards;
    public Text textProcess;
    public Slider sliderProcess;
    public Text coinText;
    public Text expText;
    public GameObject passObj;
    public GameObject lockObj;//钥匙

    private AdventureLevelData levelData;
    private bool isPlaying = false;

    public System.Action<AdventureItem> PlayAdventureLevelEvent;
    /// <summary>
    /// Guards Init so the play listener is attached only once, even though SetData runs on every
    /// rebind; a second attach would run Play twice per click.
    /// </summary>
    private bool isInit = false;

    private void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        playObj.onClick.AddListener(Play);
    }

    private void OnDestroy()
    {
        // Drops all subscribers so the destroyed item no longer holds references to them.
        PlayAdventureLevelEvent = null;
    }

    private void SetEnble(bool isAnble)
    {
        if (isAnble)
        {
            lockObj.SetActive(false);
        }
        else
        {
            lockObj.SetActive(true);
        }
    }

    /// <summary>
    /// rareTotalNum is compared with the level's requirement and shown as "have/need" while locked;
    /// curCoin is shown against the level's coin value.
    /// </summary>
    public void SetData(AdventureLevelData data, int rareTotalNum, int commonTotalNum, int curCoin)
    {
        Init();
        isPlaying = false;
        levelData = data;
        if (levelData == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        textLevelName.text = LocalizationManager.GetTranslation("adventure_level_" + data.Id);
        // Process is a fraction: 0.5 becomes "50%", and a value of 1 or more also turns on the
        // passed marker below.
        textProcess.text = string.Format("{0}%", data.Process * 100);
        string sprPath = GameConfigData.GetAdventueLevelThumbnailPath() + data.ThumbnailPath;
        imgThumbnailBtn.image.sprite = ResourceModule.CreateAdventureUISprite(sprPath, imgThumbnailBtn.image.rectTransform.rect);
        sliderProcess.value = data.Process;

        // The current count is clamped to the total, so 12 collected of 10 shows "10/10".
        textGoldCoin.text = $"{Mathf.Min(data.CurrentCommonItemNum, data.TotalCommonItemNum)}/{data.TotalCommonItemNum}";
        coinText.text = $"{curCoin}/{data.Coin}";

        if (data.Process >= 1)
        {
            passObj.SetActive(true);
        }
        else
        {
            passObj.SetActive(false);
        }
        // Unlocking is one-way and is written to the data object: with NeedRareItemNum 5, a total
        // of 5 or more sets IsOpen, and nothing here sets it back to false.
        if (!levelData.IsOpen && rareTotalNum >= data.NeedRareItemNum)
        {
            levelData.IsOpen = true;
        }

        if (levelData.IsOpen)
        {
            SetEnble(true);
            // Three reward slots are indexed, so imagesRewards needs at least three entries. With
            // TotalRareItemNum 2 and CurrentRareItemNum 1, slot 0 shows the enabled icon, slot 1
            // the disabled icon, and slot 2 is hidden.
            for (int i = 0; i < 3; i++)
            {
                if (i < data.TotalRareItemNum)
                {
                    imagesRewards[i].gameObject.SetActive(true);
                    if (data.CurrentRareItemNum > i)
                    {
                        imagesRewards[i].sprite = ResourceModule.GetRewardIcon(RewardType.RewardEnable);
                    }
                    else
                    {
                        imagesRewards[i].sprite = ResourceModule.GetRewardIcon(RewardType.RewardDisable);
                    }
                }
                else
                {
                    imagesRewards[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // A locked level shows progress toward unlocking, such as "3/5", and only sets slot
            // visibility; the slot sprites are left as they were.
            needRewardText.text = rareTotalNum + "/" + data.NeedRareItemNum;
            SetEnble(false);
            for (int i = 0; i < 3; i++)
            {
                if (i < data.TotalRareItemNum)
                {
                    imagesRewards[i].gameObject.SetActive(true);
                }
                else
                {
                    imagesRewards[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void ResetPlay()
    {
        isPlaying = false;
    }

    private void PlayLevel()
    {
        // An item bound to null data is hidden and never raises the play event.
        if (levelData == null)
        {
            return;
        }
        PlayAdventureLevelEvent?.Invoke(this);
    }

    private void OnBuyConfirm(AlertCloseType obj)
    {
        if (obj == AlertCloseType.OK)
        {
            EventDispatcher dispatcher = GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter();
            dispatcher.DispatchEvent(new CommonEvent("BuyStaminaPanel"));
        }
    }

    private void Play()
    {
        Script.Manager.GameAudio.AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.ADVENTURE);
        PlayLevel();
    }

    public AdventureLevelData GetData()
    {
        return levelData;
    }
}
