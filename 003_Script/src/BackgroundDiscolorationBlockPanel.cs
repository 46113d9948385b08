/*
 * Edits a color block's target color and fade length. SetObjectData loads the block's color into
 * the current and previous swatches and the picker, then shows the panel. The picker and the
 * random, paste and revert controls all change the current swatch, while the slider and input
 * field keep the fade length in sync. On show, the panel also previews the color in effect just
 * before this block. Saving replaces the edit data with a new ColorBlockData holding only color
 * and fade; closing sets it to null.
 */
using System.Linq;
using Script.Events.UIEvent;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Module.Stage;
using Script.Module.Stage.Gizmos;
using Script.UILogic;
using Script.UILogic.Common;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundDiscolorationBlockPanel : Script.UILogic.EditCommonPanel
{
    public ColorPicker colorPicker;
    public Slider slider;
    public Image currentColorImage;
    public Image prevColorImage;
    public InputField inputField;
    public Button saveBtn;
    public Button closeBtn;
    public Button randomBtn;
    public Image currentColorShowImage;
    public Image targetColorShowImage;
    public Button revertBtn;

    /// <summary>
    /// Copy buffer for OnCopy and OnPaste. Color.clear marks it as empty, so copying a fully
    /// transparent black color counts as nothing copied.
    /// </summary>
    private Color savedColor = Color.clear;

    protected override void OnInited()
    {
        base.OnInited();
        saveBtn.onClick.AddListener(OnSave);
        closeBtn.onClick.AddListener(OnClose);
        randomBtn.onClick.AddListener(OnRandom);
        revertBtn.onClick.AddListener(OnRevert);
        
        slider.onValueChanged.AddListener(OnFadeSliderValueChange);
        
        inputField.onEndEdit.AddListener((arg0 =>
        {
            OnFadeOutTextfieldEndEdit();
        }));
        
        
        // Picker changes update both the editable swatch and the target preview.
        colorPicker.onValueChanged.AddListener(OnChanged);
    }

    private void OnChanged(Color arg0)
    {
        currentColorImage.color = arg0;
        targetColorShowImage.color = arg0;
    }
    
    protected override void OnShow()
    {
        base.OnShow();
        // Syncs the picker from the swatch, which SetObjectData fills before calling Show.
        colorPicker.CurrentColor = currentColorImage.color;
        GetCurrentColor();
    }

    void GetCurrentColor()
    {
        // The current preview shows the preceding color: the previous block by x position, or the
        // level background when none comes before it.
        targetColorShowImage.color = currentColorImage.color;
        var colorBlockList = ObjectManager.GetInstance().GetObjectListByType(ObjectType.ColorBlock);
        // With no color blocks, or only one, the background is what precedes this block.
        if (colorBlockList == null)
        {
            currentColorShowImage.color = LevelManager.GetInstance().BackgroundColor;
            return;
        }
        var formatData = colorBlockList.Values.ToList();
        if (formatData.Count == 1)
        {
            currentColorShowImage.color = LevelManager.GetInstance().BackgroundColor;
            return;
        }
        // Blocks are sorted left to right; with blocks at x 5, 10 and 20, editing the one at 10
        // previews the color of the one at 5.
        formatData.Sort((a, b) => a.GetPosition().x.CompareTo(b.GetPosition().x));
        var colorBlock = _editData as ColorBlockData;
        for (var i = 0; i < formatData.Count; i++)
        {
            // Finds this block's place in the sorted list by comparing against its own entry,
            // looked up by Id.
            if (colorBlockList[colorBlock.Id] == formatData[i])
            {
                if (i == 0)
                {
                    currentColorShowImage.color = LevelManager.GetInstance().BackgroundColor;
                    return;
                }
                currentColorShowImage.color = (formatData[i - 1].GetData() as ColorBlockData).currentColor;
                return;
            }
        }
    }

    public override void SetObjectData(IPanelEditableObject objectEditable)
    {
        base.SetObjectData(objectEditable);
        var val = _editData as ColorBlockData;
        slider.value = val.fadeOutLength;
        // The previous swatch keeps the block's color from when the panel opened, so OnRevert can
        // restore it.
        prevColorImage.color = val.currentColor;
        currentColorImage.color = val.currentColor;
        colorPicker.CurrentColor = currentColorImage.color;
        Show();
    }

    public void OnSave()
    {
        // A fresh data object carries only the color and fade length; no other fields of the
        // edited block are copied.
        ColorBlockData val = new ColorBlockData();
        val.currentColor = currentColorImage.color;
        val.fadeOutLength = slider.value;
        _editData = val;
        Hide();
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
    }

    public void OnClose()
    {
        // Edit data is cleared rather than replaced, unlike OnSave.
        _editData = null;
        Hide();
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLOSEWINDOW);
    }

    public void OnCopy()
    {
        savedColor = currentColorImage.color;
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
    }

    public void OnPaste()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        if (savedColor == Color.clear)
        {
            return;
        }
        currentColorImage.color = savedColor;
        colorPicker.CurrentColor = currentColorImage.color;
    }

    public void OnRandom()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        // New random RGB values, keeping the current alpha.
        currentColorImage.color = new Color(Random.value, Random.value, Random.value, currentColorImage.color.a);
        colorPicker.CurrentColor = currentColorImage.color;
    }

    public void OnRevert()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        currentColorImage.color = prevColorImage.color;
        colorPicker.CurrentColor = currentColorImage.color;
    }

    public void OnFadeSliderValueChange(float arg0)
    {
        // Mirrors the slider with two decimals; for example, 1.5 shows as 1.50.
        inputField.text = slider.value.ToString("0.00");
    }

    public void OnFadeOutTextfieldEndEdit()
    {
        float value = 0f;
        // Text that can't be parsed is logged and the slider stays unchanged; the field keeps the
        // entry as typed.
        if (!float.TryParse(inputField.text, out value))
        {
            Debug.LogError( "value invaild");
            return;
        }
        // Values above the maximum are clamped and written back to the field.
        if (value > slider.maxValue)
        {
            inputField.text = slider.maxValue.ToString();
            value = slider.maxValue;
        }
        // Setting the slider fires OnFadeSliderValueChange, which rewrites the field in 0.00
        // format.
        slider.value = value;
    }
    
    public override ObjectType[] GetObjectTypes()
    {
        // This panel handles only color blocks.
        return new ObjectType[1]{ObjectType.ColorBlock};
    }
}
