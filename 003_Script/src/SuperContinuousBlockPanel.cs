/*
 * Edits a SuperContinuousBlockControllerData through a panel. SetObjectData takes the object,
 * fills a source dropdown from the blocks found in the scene, copies the data into toggles,
 * sliders, text fields and color swatches, and shows the panel. Listeners registered in OnInited
 * keep the controls consistent during editing. The border side and the background side share
 * handlers, chosen by an isBorder flag. Nothing reaches the data until OnSaveBtnClick copies every
 * control back, and closing discards the edits. One color picker serves all four swatches and
 * remembers which swatch opened it.
 */
using System;
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Interfaces;
using Script.Manager.Object.ObjectLogic;
using Script.UILogic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SuperContinuousBlockPanel: EditCommonPanel
{
    /// <summary>
    /// 来源方块的Id
    /// </summary>
    public Dropdown sourceIdDropdown;
    
    /// <summary>
    /// 观察者勾选边框闪烁
    /// </summary>
    public Toggle enableBorderBlinkToggle;
    
    /// <summary>
    /// 观察者勾选背景闪烁
    /// </summary>
    public Toggle enableBackgroundBlinkToggle;
    
    public Button saveBtn;
    public Button closeBtn;
    
    /// <summary>
    /// A single picker panel shared by the four swatch images; currentSelectedImage tracks which
    /// swatch it edits.
    /// </summary>
    [Header("ColorField")]
    public GameObject colorPanel;
    public InputField colorInputField;
    public ColorPicker colorPicker;
    
    /// <summary>
    /// Border side. Its controls mirror the background controls under Right, and the shared
    /// handlers pick between the two sides with isBorder.
    /// </summary>
    [Header("Left")]
    // 左边框颜色设置
    public Toggle borderEnableFirstColorToggle;
    public Toggle borderEnableSecondColorToggle;
    public Image borderFirstColor;
    public Image borderSecondColor;
    
    // 边框闪烁的范围
    public GameObject borderValueField;
    public Slider borderValueMinSlider;
    public InputField borderValueMinInputField;
    public Slider borderValueMaxSlider;
    public InputField borderValueMaxInputField;
    
    // 左边框音频闪烁是否启用
    public Toggle borderEnableAudioToggle;
    
    public GameObject borderBlinkField;
    // 边框闪烁时间
    public InputField borderBlinkDuration;
    // 边框闪烁延迟时间
    public InputField borderBlinkDelay;
    // 边框闪烁起始时间偏移
    public InputField borderBlinkStartOffset;
    
    [Header("Right")]
    // 背景颜色设置
    public Toggle bgEnableFirstColorToggle;
    public Toggle bgEnableSecondColorToggle;
    public Image bgFirstColor;
    public Image bgSecondColor;
    
    // 背景闪烁的范围
    public GameObject bgValueField;
    public Slider bgValueMinSlider;
    public InputField bgValueMinInputField;
    public Slider bgValueMaxSlider;
    public InputField bgValueMaxInputField;
    
    public Toggle bgEnableAudioToggle;
    public GameObject bgBlinkField;
    // 背景闪烁时间
    public InputField bgBlinkDuration;
    // 背景闪烁延迟时间
    public InputField bgBlinkDelay;
    // 背景闪烁起始时间偏移
    public InputField bgBlinkStartOffset;
    
    /// <summary>
    /// The object under edit, cast from _editData in SetObjectData. Only OnSaveBtnClick writes to
    /// it; the handlers read it as a fallback for unparsable timing text.
    /// </summary>
    private SuperContinuousBlockControllerData data;

    /// <summary>
    /// Registers every listener once. Many lambdas drop the event argument and pass only which side
    /// changed, because the handlers re-read the controls themselves.
    /// </summary>
    protected override void OnInited()
    {
        base.OnInited();
        saveBtn.onClick.AddListener(OnSaveBtnClick);
        closeBtn.onClick.AddListener(OnCloseBtnClick);
        
        // 监听所有的颜色选项的逻辑
        borderEnableFirstColorToggle.onValueChanged.AddListener(OnColorEnableToggleChange);
        borderEnableSecondColorToggle.onValueChanged.AddListener(OnColorEnableToggleChange);
        
        borderFirstColor.GetComponent<Button>().onClick.AddListener(() => OpenColorPanel(borderFirstColor));
        borderSecondColor.GetComponent<Button>().onClick.AddListener(() => OpenColorPanel(borderSecondColor));
        
        // Slider handlers run on every value change, including changes made from code in InitData
        // and in the other handler.
        borderValueMinSlider.onValueChanged.AddListener((arg0 => OnBlinkMinSliderChange(true)));
        borderValueMaxSlider.onValueChanged.AddListener((arg0 => OnBlinkMaxSliderChange(true)));
        
        // All four min/max text fields share one handler that re-applies all four values, not just
        // the edited one.
        borderValueMinInputField.onEndEdit.AddListener(OnBlinkMinAndMaxInputFieldEndEdit);
        borderValueMaxInputField.onEndEdit.AddListener(OnBlinkMinAndMaxInputFieldEndEdit);

        UnityEngine.Events.UnityAction<string> borderBlinkInputFieldEndEdit = arg0 => OnBlinkInputFieldEndEdit(true);
        borderBlinkDuration.onEndEdit.AddListener(borderBlinkInputFieldEndEdit);
        borderBlinkDelay.onEndEdit.AddListener(borderBlinkInputFieldEndEdit);
        borderBlinkStartOffset.onEndEdit.AddListener(borderBlinkInputFieldEndEdit);
        
        // Turning audio blinking on hides the manual timing fields; turning it off shows them
        // again. The timing values are still saved either way.
        borderEnableAudioToggle.onValueChanged.AddListener(arg0 => borderBlinkField.SetActive(!arg0));

        bgEnableFirstColorToggle.onValueChanged.AddListener(OnColorEnableToggleChange);
        bgEnableSecondColorToggle.onValueChanged.AddListener(OnColorEnableToggleChange);
        
        bgFirstColor.GetComponent<Button>().onClick.AddListener(() => OpenColorPanel(bgFirstColor));
        bgSecondColor.GetComponent<Button>().onClick.AddListener(() => OpenColorPanel(bgSecondColor));
        
        bgValueMinSlider.onValueChanged.AddListener(arg0 => OnBlinkMinSliderChange(false));
        bgValueMaxSlider.onValueChanged.AddListener(arg0 => OnBlinkMaxSliderChange(false));
        
        bgValueMinInputField.onEndEdit.AddListener(OnBlinkMinAndMaxInputFieldEndEdit);
        bgValueMaxInputField.onEndEdit.AddListener(OnBlinkMinAndMaxInputFieldEndEdit);

        UnityEngine.Events.UnityAction<string> bgBlinkInputFieldEndEdit = arg0 => OnBlinkInputFieldEndEdit(false);
        bgBlinkDuration.onEndEdit.AddListener(bgBlinkInputFieldEndEdit);
        bgBlinkDelay.onEndEdit.AddListener(bgBlinkInputFieldEndEdit);
        bgBlinkStartOffset.onEndEdit.AddListener(bgBlinkInputFieldEndEdit);
            
        bgEnableAudioToggle.onValueChanged.AddListener(arg0 => bgBlinkField.SetActive(!arg0));
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Closes a picker left open from an earlier session, so it never opens together with the
        // panel.
        colorPanel.SetActive(false);
    }

    public override ObjectType[] GetObjectTypes()
    {
        // This panel edits SuperContinuousBlockController objects only.
        return new[] {ObjectType.SuperContinuousBlockController};
    }

    protected override void OnHide()
    {
        base.OnHide();
        colorPanel.SetActive(false);
    }

    /// <summary>
    /// The order matters. base.SetObjectData supplies _editData, data must be set before
    /// CollectSourceIds reads data.sourceId, and the controls are filled before Show.
    /// </summary>
    public override void SetObjectData(IPanelEditableObject objectEditable)
    {
        base.SetObjectData(objectEditable);
        data = _editData as SuperContinuousBlockControllerData;
        // 初始化来源Id
        CollectSourceIds();
        // 初始化数据
        InitData();
        Show();
    }

    /// <summary>
    /// Assignments here raise the same events as user edits. Toggle changes refresh visibility, and
    /// slider changes run the min/max handlers, which rewrite the range texts.
    /// </summary>
    private void InitData()
    {
        // 观察者是否勾选边框闪烁
        enableBorderBlinkToggle.isOn = data.enableBorderBlink;
        // 观察者是否勾选背景闪烁
        enableBackgroundBlinkToggle.isOn = data.enableBgBlink;
        // 边框颜色默认值的面板逻辑
        borderEnableFirstColorToggle.isOn = data.borderEnableFirstColor;
        // The two color-mode toggles are kept as opposites, so exactly one mode shows as selected.
        borderEnableSecondColorToggle.isOn = !borderEnableFirstColorToggle.isOn;
        // 边框是否启用音频闪烁
        borderEnableAudioToggle.isOn = data.borderEnableAudioBlink;
        // 左边框闪烁颜色范围
        borderValueMinSlider.value = data.borderBlinkValueMin;
        borderValueMaxSlider.value = data.borderBlinkValueMax;
        // 左边框闪烁时间
        borderBlinkDuration.text = data.borderBlinkDuration.ToString("0.00");
        borderBlinkDelay.text = data.borderBlinkDelay.ToString("0.00");
        borderBlinkStartOffset.text = data.borderBlinkStartOffset.ToString("0.00");
        // 背景颜色默认值的面板逻辑
        bgEnableFirstColorToggle.isOn = data.bgEnableFirstColor;
        bgEnableSecondColorToggle.isOn = !bgEnableFirstColorToggle.isOn;
        // 背景是否启用音频闪烁
        bgEnableAudioToggle.isOn = data.bgEnableAudioBlink;
        // 背景闪烁颜色范围
        bgValueMinSlider.value = data.bgBlinkValueMin;
        bgValueMaxSlider.value = data.bgBlinkValueMax;
        // 背景闪烁时间
        bgBlinkDuration.text = data.bgBlinkDuration.ToString("0.00");
        bgBlinkDelay.text = data.bgBlinkDelay.ToString("0.00");
        bgBlinkStartOffset.text = data.bgBlinkStartOffset.ToString("0.00");
        // 设置颜色
        borderFirstColor.color = data.borderFirstColor;
        borderSecondColor.color = data.borderSecondColor;
        bgFirstColor.color = data.bgFirstColor;
        bgSecondColor.color = data.bgSecondColor;
    }

    /// <summary>
    /// 重新修改滑条中滑块
    /// </summary>
    public void OnBlinkMinSliderChange(bool isBorder)
    {
        Slider minSlider;
        Slider maxSlider;
        InputField minSliderInput;
        InputField maxSliderInput;
        if (isBorder)
        {
            minSlider = borderValueMinSlider;
            maxSlider = borderValueMaxSlider;
            minSliderInput = borderValueMinInputField;
            maxSliderInput = borderValueMaxInputField;
        }
        else
        {
            minSlider = bgValueMinSlider;
            maxSlider = bgValueMaxSlider;
            minSliderInput = bgValueMinInputField;
            maxSliderInput = bgValueMaxInputField;
        }
        // Keeps min no greater than max by raising max. For example, with max at 0.50 and min
        // dragged to 0.70, max becomes 0.70. That assignment triggers OnBlinkMaxSliderChange,
        // which finds the two equal and only rewrites the texts.
        if (minSlider.value > maxSlider.value)
        {
            maxSlider.value = minSlider.value;
        }
        // Both texts are refreshed whichever slider moved, since either may have changed.
        minSliderInput.text = minSlider.value.ToString("0.00");
        maxSliderInput.text = maxSlider.value.ToString("0.00");
    }

    public void OnBlinkMaxSliderChange(bool isBorder)
    {
        Slider minSlider;
        Slider maxSlider;
        InputField minSliderInput;
        InputField maxSliderInput;
        if (isBorder)
        {
            minSlider = borderValueMinSlider;
            maxSlider = borderValueMaxSlider;
            minSliderInput = borderValueMinInputField;
            maxSliderInput = borderValueMaxInputField;
        }
        else
        {
            minSlider = bgValueMinSlider;
            maxSlider = bgValueMaxSlider;
            minSliderInput = bgValueMinInputField;
            maxSliderInput = bgValueMaxInputField;
        }
        // The counterpart of the min handler: lowering max below min drags min down with it. For
        // example, with min at 0.40 and max set to 0.30, both end at 0.30.
        if (maxSlider.value < minSlider.value)
        {
            minSlider.value = maxSlider.value;
        }
        minSliderInput.text = minSlider.value.ToString("0.00");
        maxSliderInput.text = maxSlider.value.ToString("0.00");
    }

    /// <summary>
    /// The argument is ignored. Both sides are recomputed from their first-color toggles, so one
    /// listener serves all four toggles.
    /// </summary>
    public void OnColorEnableToggleChange(bool arg0)
    {
        // First-color mode shows the blink value range and hides the second swatch. Second-color
        // mode does the reverse.
        if (borderEnableFirstColorToggle.isOn)
        {
            borderValueField.SetActive(true);
            borderSecondColor.gameObject.SetActive(false);
        }
        else
        {
            borderValueField.SetActive(false);
            borderSecondColor.gameObject.SetActive(true);
        }

        if (bgEnableFirstColorToggle.isOn)
        {
            bgValueField.SetActive(true);
            bgSecondColor.gameObject.SetActive(false);
        }
        else
        {
            bgValueField.SetActive(false);
            bgSecondColor.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 时间进度条的InputField的结束编辑事件
    /// </summary>
    /// <param name="isBorder"></param>
    public void OnBlinkInputFieldEndEdit(bool isBorder)
    {
        // All three timing fields of the side are re-read, not only the edited one. Each value is
        // clamped to 0–5 seconds and rewritten with two decimals. For example, typed "7" becomes
        // "5.00" and "-1" becomes "0.00". Text that does not parse falls back to the value stored
        // in data, not to the previous text.
        if (isBorder)
        {
            float duration = Mathf.Clamp(ParseOrDefault(borderBlinkDuration.text, data.borderBlinkDuration), 0f, 5f);
            float delay = Mathf.Clamp(ParseOrDefault(borderBlinkDelay.text, data.borderBlinkDelay), 0f, 5f);
            float startOffset = Mathf.Clamp(ParseOrDefault(borderBlinkStartOffset.text, data.borderBlinkStartOffset), 0f, 5f);
            borderBlinkDuration.text = duration.ToString("0.00");
            borderBlinkDelay.text = delay.ToString("0.00");
            borderBlinkStartOffset.text = startOffset.ToString("0.00");
        }
        else
        {
            float duration = Mathf.Clamp(ParseOrDefault(bgBlinkDuration.text, data.bgBlinkDuration), 0f, 5f);
            float delay = Mathf.Clamp(ParseOrDefault(bgBlinkDelay.text, data.bgBlinkDelay), 0f, 5f);
            float startOffset = Mathf.Clamp(ParseOrDefault(bgBlinkStartOffset.text, data.bgBlinkStartOffset), 0f, 5f);
            bgBlinkDuration.text = duration.ToString("0.00");
            bgBlinkDelay.text = delay.ToString("0.00");
            bgBlinkStartOffset.text = startOffset.ToString("0.00");
        }
    }

    /// <summary>
    /// float.TryParse and ToString("0.00") both use the current culture's number format, so text
    /// this panel writes parses back.
    /// </summary>
    private static float ParseOrDefault(string text, float fallback)
    {
        float value;
        return float.TryParse(text, out value) ? value : fallback;
    }

    /// <summary>
    /// Pushes all four typed values back into their sliders, whichever field was edited. Each
    /// assignment fires the slider handlers, which reformat the texts. Min is applied first, so the
    /// max line parses the text as the min handler may have just rewritten it. For example, with
    /// max at 0.50 and 0.80 typed into min, max also ends at 0.80. Text that is not a number keeps
    /// its slider's value, and the texts are rewritten from the sliders at the end.
    /// </summary>
    public void OnBlinkMinAndMaxInputFieldEndEdit(string arg0)
    {
        // Slider assigns clamp to the slider's own range. Assigning a value equal to the current
        // one raises no change event.
        borderValueMinSlider.value = ParseOrDefault(borderValueMinInputField.text, borderValueMinSlider.value);
        borderValueMaxSlider.value = ParseOrDefault(borderValueMaxInputField.text, borderValueMaxSlider.value);
        bgValueMinSlider.value = ParseOrDefault(bgValueMinInputField.text, bgValueMinSlider.value);
        bgValueMaxSlider.value = ParseOrDefault(bgValueMaxInputField.text, bgValueMaxSlider.value);
        // Needed because an unparsed or unchanged value raises no slider event. Without these
        // calls, invalid text such as "abc" would stay in the field instead of being restored from
        // the slider.
        OnBlinkMinSliderChange(true);
        OnBlinkMinSliderChange(false);
    }

    /// <summary>
    /// 收集场景中所有方块的Id，然后把对应的名称组成一个列表放到下拉选项里面
    /// </summary>
    private void CollectSourceIds()
    {
        // 下拉选项初始化
        sourceIdDropdown.ClearOptions();
        // 获取场景中所有的方块
        PhysicsItemSuperContinuousBlock[] blocks = FindObjectsOfType<PhysicsItemSuperContinuousBlock>();
        // Ids keep the order in which blocks were found. Repeated ids are skipped, so each id
        // gives one option.
        List<int> idList = new List<int>();
        foreach (PhysicsItemSuperContinuousBlock obj in blocks)
        {
            if (idList.Contains(obj.id)) continue;
            idList.Add(obj.id);
        }
        
        // Options show names only, looked up from the controller's id/name list. Saving maps the
        // chosen name back to an id, so two ids sharing a name resolve to the first list entry
        // with that name.
        var idToNameList = SuperContinuousBlockController.GetIdToNameList();
        List<Dropdown.OptionData> optionDatas = new List<Dropdown.OptionData>();
        idList.ForEach(id =>
        {
            optionDatas.Add(new Dropdown.OptionData()
            {
                text = idToNameList.Find(pair => pair.id == id).name
            });
        });
        
        sourceIdDropdown.options = optionDatas;
        
        // Selects the first option whose text matches the name of the stored sourceId. If no
        // option matches, the loop sets nothing.
        var currentSel = idToNameList.Find(obj => obj.id == data.sourceId).name;
        for (int i = 0; i < optionDatas.Count; i++)
        {
            if(optionDatas[i].text != currentSel) continue;
            sourceIdDropdown.value = i;
            break;
        }
    }

    public void OnCloseBtnClick()
    {
        // Closing writes nothing back, so all edits made in the controls are dropped.
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
        _editData = null;
        Hide();
    }

    public void OnSaveBtnClick()
    {
        // With no blocks in the scene the dropdown is empty, and sourceId keeps its previous
        // value.
        if (sourceIdDropdown.options.Count != 0)
        {
            string blockName = sourceIdDropdown.options[sourceIdDropdown.value].text;
            int id = SuperContinuousBlockController.GetIdToNameList().Find(obj => obj.name == blockName).id;
            data.sourceId = id;
        }

        data.enableBorderBlink = enableBorderBlinkToggle.isOn;
        data.enableBgBlink = enableBackgroundBlinkToggle.isOn;
        
        // 左边
        data.borderEnableFirstColor = borderEnableFirstColorToggle.isOn;
        // Both colors are saved whatever the color mode, so the hidden second color keeps its
        // value for later.
        data.borderFirstColor = borderFirstColor.color;
        data.borderBlinkValueMin = borderValueMinSlider.value;
        data.borderBlinkValueMax = borderValueMaxSlider.value;
        data.borderSecondColor = borderSecondColor.color;
        // The timing texts are read as they stand. InitData and OnBlinkInputFieldEndEdit write
        // them in the 0.00 format.
        data.borderBlinkDuration = float.Parse(borderBlinkDuration.text);
        data.borderBlinkDelay = float.Parse(borderBlinkDelay.text);
        data.borderBlinkStartOffset = float.Parse(borderBlinkStartOffset.text);
        data.borderEnableAudioBlink = borderEnableAudioToggle.isOn;
        // 右边
        data.bgEnableFirstColor = bgEnableFirstColorToggle.isOn;
        data.bgFirstColor = bgFirstColor.color;
        data.bgBlinkValueMin = bgValueMinSlider.value;
        data.bgBlinkValueMax = bgValueMaxSlider.value;
        data.bgSecondColor = bgSecondColor.color;
        data.bgBlinkDuration = float.Parse(bgBlinkDuration.text);
        data.bgBlinkDelay = float.Parse(bgBlinkDelay.text);
        data.bgBlinkStartOffset = float.Parse(bgBlinkStartOffset.text);
        data.bgEnableAudioBlink = bgEnableAudioToggle.isOn;
        
        // The panel hides without clearing _editData, unlike OnCloseBtnClick.
        Hide();
    }

    /// <summary>
    /// The swatch the open picker edits. OpenColorPanel sets it, and OnColorPanelSave writes back
    /// to it.
    /// </summary>
    private Image currentSelectedImage;
    public void OpenColorPanel(Image image)
    {
        currentSelectedImage = image;
        // The picker starts from the swatch's current color, so saving without changes leaves the
        // swatch as it was.
        colorPicker.CurrentColor = image.color;
        colorPanel.SetActive(true);
    }

    public void OnColorPanelSave()
    {
        // Only the swatch image changes here. The color reaches data when OnSaveBtnClick copies
        // the swatch colors.
        currentSelectedImage.color = colorPicker.CurrentColor;
        colorPanel.SetActive(false);
    }
}
