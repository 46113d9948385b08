/*
 * Plays a tap-driven reward reveal: a shaking closed panel, then a coin panel, then a role or
 * clothing item panel, granting each reward when its animation finishes and applying a pending
 * level when the view is dismissed. Show stores the rewards and reruns Start, which resets the
 * panels and sets state to 0 before the first Next. Next advances state, and each step either
 * animates or calls Next itself when it has nothing to show. While a step animates, anim is set so
 * taps on the Button are ignored until the tween's OnComplete clears it. Zero coin or an unknown
 * item therefore skips straight on.
 */
using System.IO;
using DG.Tweening;
using I2.Loc;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Module;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

public class DailyStageRewardView : MonoBehaviour
{
    public RectTransform openTf;
    public RectTransform coinTf;
    public RectTransform clothTf;

    private int coin;
    private int addExp;
    private int cloth;

    /// <summary>
    /// True while a tween is running; OnNextButton ignores taps until the matching OnComplete
    /// clears it.
    /// </summary>
    private bool anim;

    /// <summary>
    /// Step counter advanced by Next: 1 runs the shake and then the coin, 2 shows the item, and 3
    /// or more applies the level and hides.
    /// </summary>
    private int state;

    private int level;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnNextButton);
    }

    private void Start()
    {
        anim = false;
        // Killing leftover tweens keeps the OnComplete callbacks from a previous showing from
        // firing after the reset and granting rewards again.
        openTf.DOKill();
        coinTf.DOKill();
        clothTf.DOKill();
        openTf.gameObject.SetActive(true);
        coinTf.gameObject.SetActive(false);
        clothTf.gameObject.SetActive(false);

        openTf.localRotation = Quaternion.identity;
        // Scale starts at zero so the DOScale(1) tweens grow the panels in from nothing.
        coinTf.localScale = Vector3.zero;
        clothTf.localScale = Vector3.zero;

        state = 0;
        Next();
    }

    void OnNextButton()
    {
        if (!anim)
        {
            Next();
        }
    }

    private void Next()
    {
        state++;
        switch (state)
        {
            case 1:
                StartNormal();
                break;
            case 2:
                ShowClothAnim();
                break;
            // Reached once the item step is done or skipped; the level is applied only when
            // positive, then zeroed so it cannot be applied a second time.
            default:
                if (level > 0)
                {
                    GameManager.GetInstance().GetModule<AccountModule>().SetLevel(level);
                }

                level = 0;
                Hide();
                break;
        }
    }

    private void StartNormal()
    {
        anim = true;
        openTf.localRotation = Quaternion.identity;
        openTf.DOKill();
        // The yoyo loops swing between 0 and 15 degrees; 13 loops of 0.08 s run about 1.04 s
        // before OnNormalComplete.
        openTf.DOLocalRotate(new Vector3(0, 0, 15), 0.08f).SetAutoKill().SetLoops(13, LoopType.Yoyo)
            .OnComplete(OnNormalComplete);
    }

    private void OnNormalComplete()
    {
        anim = false;
        openTf.gameObject.SetActive(false);
        // The coin step follows the shake directly without a tap; a tap is needed only after the
        // coin has appeared.
        ShowCoinAnim();
    }

    private void ShowCoinAnim()
    {
        // With no coin the step is skipped by advancing to state 2, so the item shows without
        // waiting for a tap.
        if (coin == 0)
        {
            Next();
            return;
        }

        anim = true;
        // includeInactive is needed because coinTf is still inactive when the label is set.
        coinTf.GetComponentInChildren<Text>(true).text = "x" + coin;
        coinTf.gameObject.SetActive(true);
        coinTf.DOScale(1, 0.5f).SetEase(Ease.OutBounce).SetAutoKill().OnComplete(OnCoinAnimComplete);
    }

    private void OnCoinAnimComplete()
    {
        anim = false;
        // The coin is granted only when the pop-in tween completes.
        GameManager.GetInstance().GetModule<CurrencyModule>().AddCurrency(CurrencyType.Coin, coin);
    }

    private void ShowClothAnim()
    {
        if (cloth > 0)
        {
            ShopGoodsConfigData configData = DataConfigManager.GetInstance().GetConfigData<ShopGoodsConfigData>("shop_goods");
            ShopGoodsConfigItem item = null;
            // The id range picks the lookup: 510000 to 519999 reads role data and 520000 to 529999
            // reads clothes data; any other id leaves item null.
            if (cloth >= 510000 && cloth < 520000)
            {
                item = configData.GetShopRoleDataByItemId(cloth);
            }
            else if (cloth >= 520000 && cloth < 530000)
            {
                item = configData.GetShopClothesDataByItemId(cloth);
            }

            // An id outside both ranges, or one missing from the config, skips to the final step,
            // so no item is granted.
            if (item == null)
            {
                Next();
                return;
            }

            var imagePath = GameConfigData.GetImageRootPath(Path.Combine("shop", item.ImgPath));
            clothTf.GetComponent<Image>().sprite = ResourceModule.CreateUISprite(imagePath, clothTf.rect);
            clothTf.GetComponentInChildren<Text>(true).text = LocalizationManager.GetTranslation(item.ItemName);
            anim = true;

            clothTf.gameObject.SetActive(true);
            clothTf.DOScale(1, 0.5f).SetEase(Ease.OutBounce).SetAutoKill().OnComplete(OnClothComplete);
        }
        else
        {
            Next();
        }
    }

    private void OnClothComplete()
    {
        anim = false;
        if (cloth > 0)
        {
            GameManager.GetInstance().GetModule<ShopModule>().AddBagItem(cloth);
        }
    }

    /// <summary>
    /// Running Start's reset, which starts at state 0 and calls Next, begins the shake at once with
    /// every panel restored, each time the view is shown.
    /// </summary>
    public void Show(int coin, int addExp, int cloth, int level)
    {
        this.coin = coin;
        this.addExp = addExp;
        this.cloth = cloth;
        this.level = level;
        gameObject.SetActive(true);
        Start();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
