/*
 * Drives the boss settings panel: it reads hp and the boss and bullet preset indexes from the
 * selected CustomSkinBoss, shows them, and lets the user edit them. Each list button rebuilds its
 * button list from the "boss_presets_data" config every time it opens. A choice in a list changes
 * only this panel's fields and preview sprite. Nothing reaches the boss object until save writes
 * all three values back, so SetObjectData must run before any handler that uses customSkinBoss.
 */
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.UILogic;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using UnityEngine.UI;

public class BossPresetsPanel : EditCommonPanel
{
    [Header("Boss Elements")]
    public GameObject buttonListBtnSample;
    public Image avatarImage;
    public GameObject bossListContainer;

    [Header("Bullet Elements")]
    public GameObject bulletBtnSample;
    public Image bulletImage;
    public GameObject bulletListContainer;

    [Header("Hp")]
    public InputField hpInputField;

    /// <summary>
    /// Set in SetObjectData; save writes back to it, so that call must come first.
    /// </summary>
    private CustomSkinBoss customSkinBoss;
    /// <summary>
    /// Working copy of the boss preset index; -1 comes from the object when no preset is chosen.
    /// </summary>
    private int bossIndex;
    private int bulletModelIndex;
    private int hp;

    private void Awake()
    {
        bossListContainer.SetActive(false);
        buttonListBtnSample.SetActive(false);
        bulletListContainer.SetActive(false);
        bulletBtnSample.SetActive(false);
        // Moving the panel to the last sibling makes Unity UI draw it above its sibling elements.
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Negative input is made positive and zero becomes 1, so hp is always at least 1. Text that
    /// is not an integer, e.g. an empty field, keeps the current hp and restores its text.
    /// </summary>
    public void HandleOnHpInputFieldEndEdit(string text)
    {
        int parsed;
        if (!int.TryParse(text, out parsed))
        {
            hpInputField.text = hp.ToString();
            return;
        }
        int inputValue = Mathf.Abs(parsed);
        if (inputValue == 0)
        {
            inputValue = 1;
        }
        hpInputField.text = inputValue.ToString();
        hp = inputValue;
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Closes any list left open from an earlier showing, so each showing starts with both
        // lists hidden.
        bossListContainer.SetActive(false);
        bulletListContainer.SetActive(false);
    }

    public override void SetObjectData(IPanelEditableObject objectEditable)
    {
        base.SetObjectData(objectEditable);
        // The as-cast gives null for any other object type; GetObjectTypes limits this panel to
        // CustomSkinBoss.
        customSkinBoss = objectEditable as CustomSkinBoss;
        hpInputField.text = customSkinBoss.GetBossHp().ToString();
        hp = customSkinBoss.GetBossHp();
        bossIndex = customSkinBoss.GetBossPresetIndex();
        bulletModelIndex = customSkinBoss.GetBulletModelIndex();
        PhysicsBossPresetSettings physicsBossPresetSetting = DataConfigManager.GetInstance().GetConfigData<PhysicsBossPresetSettings>("boss_presets_data");
        // An index of -1 previews preset 0 but leaves bossIndex at -1, so saving without picking a
        // boss writes -1 back.
        if (bossIndex > -1)
        {
            avatarImage.sprite = physicsBossPresetSetting.bossPresetItems[bossIndex].avatar;
        }
        else
        {
            avatarImage.sprite = physicsBossPresetSetting.bossPresetItems[0].avatar;
        }
        // Same fallback as the avatar: item 0 is shown, and bulletModelIndex keeps -1 until a
        // bullet is picked.
        if (bulletModelIndex > -1)
        {
            bulletImage.sprite = physicsBossPresetSetting.bulletPresetItems[bulletModelIndex].image;
        }
        else
        {
            bulletImage.sprite = physicsBossPresetSetting.bulletPresetItems[0].image;
        }
    }

    public void HandleOnBulletBtnClick()
    {
        // The button toggles the list: a second click closes it without rebuilding.
        if (bulletListContainer.activeSelf)
        {
            bulletListContainer.SetActive(false);
            return;
        }
        bulletListContainer.SetActive(true);
        for (int i = 0; i < bulletListContainer.transform.childCount; i++)
        {
            // Only active children are destroyed, so an inactive template such as the sample
            // button, disabled in Awake, is kept for cloning.
            if (bulletListContainer.transform.GetChild(i).gameObject.activeSelf)
            {
                Destroy(bulletListContainer.transform.GetChild(i).gameObject);
            }
        }

        var physicsBossPresetSetting = DataConfigManager.GetInstance().GetConfigData<PhysicsBossPresetSettings>("boss_presets_data");
        for (int i = 0; i < physicsBossPresetSetting.bulletPresetItems.Count; i++)
        {
            var newBtnGO = Instantiate(bulletBtnSample);
            // Clones go under the sample's parent and scale is reset to one, because reparenting
            // can leave an inherited scale.
            newBtnGO.transform.SetParent(bulletBtnSample.transform.parent);
            newBtnGO.transform.localScale = Vector3.one;
            var image = newBtnGO.GetComponentInChildren<Image>(true);
            image.sprite = physicsBossPresetSetting.bulletPresetItems[i].image;
            image.SetNativeSize();
            // Copying i into idx gives each listener its own index; capturing the loop variable
            // would make every button use the final value.
            int idx = i;
            newBtnGO.GetComponentInChildren<Button>(true).onClick.AddListener(delegate
            {
                bulletImage.sprite = image.sprite;
                bulletModelIndex = idx;
                bulletListContainer.SetActive(false);
            });
            newBtnGO.SetActive(true);
        }
    }

    public void HandleOnAvatarBtnClick()
    {
        if (bossListContainer.activeSelf)
        {
            bossListContainer.SetActive(false);
            return;
        }
        bossListContainer.SetActive(true);
        for (int i = 0; i < bossListContainer.transform.childCount; i++)
        {
            if (bossListContainer.transform.GetChild(i).gameObject.activeSelf)
            {
                Destroy(bossListContainer.transform.GetChild(i).gameObject);
            }
        }

        var physicsBossPresetSetting = DataConfigManager.GetInstance().GetConfigData<PhysicsBossPresetSettings>("boss_presets_data");
        for (int i = 0; i < physicsBossPresetSetting.bossPresetItems.Count; i++)
        {
            // Same build as the bullet list: one clone of the hidden sample per boss preset,
            // showing that preset's avatar.
            var newBtnGO = Instantiate(buttonListBtnSample);
            newBtnGO.transform.SetParent(buttonListBtnSample.transform.parent);
            newBtnGO.transform.localScale = Vector3.one;
            var image = newBtnGO.GetComponentInChildren<Image>(true);
            image.sprite = physicsBossPresetSetting.bossPresetItems[i].avatar;
            image.SetNativeSize();
            int idx = i;
            newBtnGO.GetComponentInChildren<Button>(true).onClick.AddListener(delegate
            {
                avatarImage.sprite = image.sprite;
                bossIndex = idx;
                bossListContainer.SetActive(false);
            });
            newBtnGO.SetActive(true);
        }
    }

    public void HandleOnSaveClick()
    {
        // Pushes all three working values at once; closing the panel any other way leaves the
        // object unchanged.
        customSkinBoss.SetBossHp(hp);
        customSkinBoss.SetBossPresetIndex(bossIndex);
        customSkinBoss.SetBulletModelIndex(bulletModelIndex);
        Hide();
    }

    public override ObjectType[] GetObjectTypes()
    {
        // CustomSkinBoss is the only object type this panel declares it edits.
        return new ObjectType[]
        {
            ObjectType.CustomSkinBoss
        };
    }
}
