/*
 * Binds the edit controls of a custom block to a CustomBlockData instance. OnInit must run once
 * first: it fixes the slider ranges and registers every listener. SetData then copies the data
 * into the controls. After that, the listeners keep each slider and its text field in step,
 * normalize typed numbers and choose which lightness field is shown. The data object is written
 * only by Save, with one exception: when SetData was called with isTmpLayout false, angle and
 * clockwise changes are written at once, and angle changes also raise rotationEvent.
 */
using Script.Config.ConfigData;
using Script.Manager.Object.ObjectData;
using Script.Manager.GameAudio;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomBlockInput : MonoBehaviour
{
    /// <summary>
    /// OnToggleChange shows at most one of these two fields, or neither.
    /// </summary>
    [Header("Fields")]
    public GameObject lightnessNormalField;
    public GameObject lightnessCollideField;

    [Header("Blink")]
    public Toggle enableBlinkToggle;
    public Slider blinkMinSlider;
    public InputField blinkMinTextfield;
    public Slider blinkMaxSlider;
    public InputField blinkMaxTextfield;
    public Toggle enableAudioBlinkToggle;
    public Toggle enableColliderBlinkToggle;
    public InputField blinkDuration;
    public InputField blinkDelay;
    public InputField blinkStartOffset;

    [Header("Collide Blink")]
    public InputField collideBlinkDuration;

    public InputField collideXOffset;

    [Header("Rotate")]
    public Toggle enableRotateToggle;
    public Toggle isRightToggle;
    public Slider rotateSpeedSlider;
    public Slider angleSlider;
    public InputField rotateSpeedTextfield;
    public InputField angleTextfield;

    public Toggle colorPanleToggle;
    public ColorPicker colorPicker;

    /// <summary>
    /// Read by the text normalizers, Save and the live-edit paths, so SetData must have run before
    /// any of them is triggered.
    /// </summary>
    private CustomBlockData customBlockData;

    public Button closeBtn;

    /// <summary>
    /// Raised after the angle slider moves, and only while isTmpLayout is false; the new angle is
    /// already written to the data when it fires.
    /// </summary>
    public Action rotationEvent;

    /// <summary>
    /// False means angle and direction edits go straight into the data; SetData defaults it to
    /// true, which leaves them for Save.
    /// </summary>
    private bool isTmpLayout = false;

    /// <summary>
    /// Must run once before SetData; until the listeners are registered, setting control values
    /// would not refresh the paired text fields or the lightness fields.
    /// </summary>
    public void OnInit()
    {
        angleSlider.minValue = -360f;
        angleSlider.maxValue = 360f;
        blinkMaxSlider.maxValue = EditCustomBlockPanel.MaxValue;
        blinkMinSlider.maxValue = EditCustomBlockPanel.MaxValue;

        colorPanleToggle.onValueChanged.AddListener(OnColorPanel);
        enableBlinkToggle.onValueChanged.AddListener(OnEnbleBlinkToggleChange);
        blinkMinSlider.onValueChanged.AddListener(OnBlinkMinSliderChange);
        blinkMaxSlider.onValueChanged.AddListener(OnBlinkMaxSliderChange);
        blinkMinTextfield.onEndEdit.AddListener(OnBlinkMinTextfieldEnd);
        blinkMaxTextfield.onEndEdit.AddListener(OnBlinkMaxTextfieldEnd);
        enableAudioBlinkToggle.onValueChanged.AddListener(OnAuidoToggleChange);
        enableColliderBlinkToggle.onValueChanged.AddListener(OnColliderToggleChange);
        blinkDuration.onEndEdit.AddListener(OnBlinkDurationEnd);
        blinkDelay.onEndEdit.AddListener(OnBlinkDeayEnd);
        blinkStartOffset.onEndEdit.AddListener(OnBlinkStartOffsetEnd);
        collideBlinkDuration.onEndEdit.AddListener(OnCollideBinkDurationEnd);
        collideXOffset.onEndEdit.AddListener(OnCollideXOffsetEnd);
        enableRotateToggle.onValueChanged.AddListener(OnRotateToggleChange);
        isRightToggle.onValueChanged.AddListener(OnIsRightToggleChange);
        rotateSpeedSlider.onValueChanged.AddListener(OnRotateSpeedSliderChange);
        rotateSpeedTextfield.onEndEdit.AddListener(OnRotateSpeedFieldEnd);
        angleSlider.onValueChanged.AddListener(OnAngleSliderChange);
        angleTextfield.onEndEdit.AddListener(OnAngleTextfieldEnd);
        closeBtn.onClick.AddListener(OnClose);

        // Setting the toggle to false fires OnColorPanel only if it was on, so the picker is also
        // hidden directly.
        colorPanleToggle.isOn = false;
        colorPicker.gameObject.SetActive(false);
    }

    public void Show()
    {
        // Turning the toggle off hides the picker through OnColorPanel, so each Show starts with
        // the picker closed.
        colorPanleToggle.isOn = false;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnClose()
    {
        // Only closes the color picker via its toggle; no block data is saved here.
        colorPanleToggle.isOn = false;
    }

    private void OnEnbleBlinkToggleChange(bool arg0)
    {
    }

    private void OnAngleTextfieldEnd(string arg0)
    {
        OnAngleInputFieldEndEdit();
    }

    private void OnAngleSliderChange(float arg0)
    {
        OnAngleSliderChange();
    }

    private void OnRotateSpeedFieldEnd(string arg0)
    {
        OnRotationSpeedInputFieldEndEdit();
    }

    private void OnRotateSpeedSliderChange(float arg0)
    {
        OnRotationSpeedSliderChange();
    }

    private void OnIsRightToggleChange(bool arg0)
    {
        OnClockwiseChange();
    }

    private void OnRotateToggleChange(bool arg0)
    {
    }

    private void OnCollideXOffsetEnd(string arg0)
    {
        OnCollideInputFieldChange();
    }

    private void OnCollideBinkDurationEnd(string arg0)
    {
        OnCollideInputFieldChange();
    }

    private void OnBlinkStartOffsetEnd(string arg0)
    {
        OnInputFieldChange();
    }

    private void OnBlinkDeayEnd(string arg0)
    {
        OnInputFieldChange();
    }

    private void OnBlinkDurationEnd(string arg0)
    {
        OnInputFieldChange();
    }

    private void OnAuidoToggleChange(bool arg0)
    {
        // The audio and collider blink toggles exclude each other: turning one on turns the other
        // off, which also runs that toggle's handler, before the lightness fields are refreshed.
        if (arg0)
        {
            enableColliderBlinkToggle.isOn = false;
        }
        OnToggleChange();
    }

    private void OnColliderToggleChange(bool arg0)
    {
        if (arg0)
        {
            enableAudioBlinkToggle.isOn = false;
        }
        OnToggleChange();
    }

    private void OnBlinkMaxTextfieldEnd(string arg0)
    {
        OnBlinkMaxInputFieldEndEdit();
    }

    private void OnBlinkMinTextfieldEnd(string arg0)
    {
        OnBlinkMinInputFieldEndEdit();
    }

    private void OnBlinkMaxSliderChange(float arg0)
    {
        OnBlinkMaxSliderChange();
    }

    private void OnBlinkMinSliderChange(float arg0)
    {
        OnBlinkMinSliderChange();
    }

    /// <summary>
    /// Empty or non-numeric text goes back to the block's value; values are clamped to 0..1 and
    /// shown with two decimals, so 1.234 becomes 1.00.
    /// </summary>
    public void OnInputFieldChange()
    {
        var blinkDurationVal = Mathf.Clamp01(ParseOrDefault(blinkDuration.text, customBlockData.blinkDuration));
        var blinkDelayVal = Mathf.Clamp01(ParseOrDefault(blinkDelay.text, customBlockData.blinkDelay));
        var blinkStartOffsetVal = Mathf.Clamp01(ParseOrDefault(blinkStartOffset.text, customBlockData.blinkStartOffset));

        // Writing the clamped values back keeps each field showing what Save will parse; for
        // example, typing "x" restores the stored value in 0.00 form.
        blinkDuration.text = blinkDurationVal.ToString("0.00");
        blinkDelay.text = blinkDelayVal.ToString("0.00");
        blinkStartOffset.text = blinkStartOffsetVal.ToString("0.00");
    }

    public void OnCollideInputFieldChange()
    {
        var collideBlinkDurationVal = Mathf.Clamp01(ParseOrDefault(collideBlinkDuration.text, customBlockData.collideBlinkDuration));
        // The x offset allows -5..5 instead of 0..1, so 7 becomes 5.00 and -12.3 becomes -5.00.
        var collideXOffsetVal = Mathf.Clamp(ParseOrDefault(collideXOffset.text, customBlockData.collideXOffset), -5f, 5f);

        collideBlinkDuration.text = collideBlinkDurationVal.ToString("0.00");
        collideXOffset.text = collideXOffsetVal.ToString("0.00");
    }

    /// <summary>
    /// Returns fallback when text is null, empty or not a number in the current culture's format;
    /// for example, "abc" gives fallback.
    /// </summary>
    private static float ParseOrDefault(string text, float fallback)
    {
        float value;
        return float.TryParse(text, out value) ? value : fallback;
    }

    /// <summary>
    /// The typed value goes to the slider, which clamps it to its range and, when the value
    /// changes, fires OnBlinkMinSliderChange to rewrite the text in 0.00 form.
    /// </summary>
    public void OnBlinkMinInputFieldEndEdit()
    {
        var val = float.Parse(blinkMinTextfield.text);
        blinkMinSlider.value = val;
    }

    public void OnBlinkMaxInputFieldEndEdit()
    {
        var val = float.Parse(blinkMaxTextfield.text);
        blinkMaxSlider.value = val;
    }

    public void OnRotationSpeedInputFieldEndEdit()
    {
        var val = float.Parse(rotateSpeedTextfield.text);
        rotateSpeedSlider.value = val;
    }

    public void OnAngleInputFieldEndEdit()
    {
        var val = float.Parse(angleTextfield.text);
        angleSlider.value = val;
    }

    /// <summary>
    /// Refreshes both text fields, not only the min one, so either slider handler leaves both texts
    /// current.
    /// </summary>
    public void OnBlinkMinSliderChange()
    {
        blinkMinTextfield.text = blinkMinSlider.value.ToString("0.00");
        blinkMaxTextfield.text = blinkMaxSlider.value.ToString("0.00");
    }

    public void OnBlinkMaxSliderChange()
    {
        blinkMinTextfield.text = blinkMinSlider.value.ToString("0.00");
        blinkMaxTextfield.text = blinkMaxSlider.value.ToString("0.00");
    }

    public void OnRotationSpeedSliderChange()
    {
        // Mirrors the speed slider only; speed reaches the data just through Save.
        rotateSpeedTextfield.text = rotateSpeedSlider.value.ToString("0.00");
    }

    public void OnAngleSliderChange()
    {
        angleTextfield.text = angleSlider.value.ToString("0.00");
        // In temporary layout only the text changes and Save writes the angle later; otherwise the
        // angle goes into the data now and rotationEvent is raised.
        if (!isTmpLayout && rotationEvent != null)
        {
            customBlockData.angle = angleSlider.value;
            rotationEvent();
        }
    }

    private void OnColorPanel(bool arg0)
    {
        colorPicker.gameObject.SetActive(arg0);
    }

    public void SetColor(Color color)
    {
        colorPicker.SetInputValue(color);
    }

    public void SetData(CustomBlockData customBlockData, bool isTmpLayout = true)
    {
        // The data and mode are stored before any control is touched, because the assignments
        // below fire the registered listeners, and those read customBlockData and isTmpLayout.
        this.customBlockData = customBlockData;
        this.isTmpLayout = isTmpLayout;

        enableBlinkToggle.isOn = customBlockData.enableBlink;
        // Audio is set before collider, so when the data has both on, the collider assignment
        // turns audio back off through the exclusion handlers and collider blink wins.
        enableAudioBlinkToggle.isOn = customBlockData.enableAudioBlink;
        enableColliderBlinkToggle.isOn = customBlockData.enableCollideBlink;
        blinkMinSlider.value = customBlockData.blinkMinValue;
        blinkMaxSlider.value = customBlockData.blinkMaxValue;
        blinkDuration.text = customBlockData.blinkDuration.ToString("0.00");
        blinkDelay.text = customBlockData.blinkDelay.ToString("0.00");
        blinkStartOffset.text = customBlockData.blinkStartOffset.ToString("0.00");
        collideBlinkDuration.text = customBlockData.collideBlinkDuration.ToString("0.00");
        collideXOffset.text = customBlockData.collideXOffset.ToString("0.00");
        enableRotateToggle.isOn = customBlockData.enableRotate;
        isRightToggle.isOn = customBlockData.isRight;
        rotateSpeedSlider.value = customBlockData.rotateSpeed;
        // Fires OnAngleSliderChange when the value changes, which also fills the text; the
        // explicit text assignment below covers an unchanged value.
        angleSlider.value = customBlockData.angle;
        rotateSpeedTextfield.text = customBlockData.rotateSpeed.ToString("0.00");
        angleTextfield.text = customBlockData.angle.ToString("0.00");
        colorPicker.CurrentColor = customBlockData.color;
        SetColor(customBlockData.color);
        // Called directly because the toggle assignments above fire it only when a value actually
        // changes.
        OnToggleChange();
    }

    public void OnToggleChange()
    {
        // Collider blink shows the collide lightness field, no blink mode shows the normal one,
        // and audio blink alone leaves both hidden.
        lightnessNormalField.SetActive(false);
        lightnessCollideField.SetActive(false);
        if (enableColliderBlinkToggle.isOn)
        {
            lightnessCollideField.SetActive(true);
            return;
        }
        else if (!enableAudioBlinkToggle.isOn && !enableColliderBlinkToggle.isOn)
        {
            lightnessNormalField.SetActive(true);
            return;
        }
    }

    public void OnClockwiseChange()
    {
        if (!isTmpLayout)
        {
            customBlockData.isRight = isRightToggle.isOn;
        }
    }

    public void Save()
    {
        // Nothing is written when the blink duration text is empty; otherwise every control value,
        // including angle and direction, is copied into the data.
        if (!string.IsNullOrEmpty(blinkDuration.text))
        {
            // CurrentColor was seeded from the data by SetData, so an untouched picker writes the
            // same color back.
            customBlockData.color = colorPicker.CurrentColor;
            customBlockData.blinkMinValue = blinkMinSlider.value;
            customBlockData.blinkMaxValue = blinkMaxSlider.value;
            customBlockData.blinkDuration = float.Parse(blinkDuration.text);
            customBlockData.blinkDelay = float.Parse(blinkDelay.text);
            customBlockData.blinkStartOffset = float.Parse(blinkStartOffset.text);
            customBlockData.collideBlinkDuration = float.Parse(collideBlinkDuration.text);
            customBlockData.collideXOffset = float.Parse(collideXOffset.text);
            customBlockData.angle = angleSlider.value;
            customBlockData.rotateSpeed = rotateSpeedSlider.value;
            customBlockData.enableBlink = enableBlinkToggle.isOn;
            customBlockData.enableAudioBlink = enableAudioBlinkToggle.isOn;
            customBlockData.enableCollideBlink = enableColliderBlinkToggle.isOn;
            customBlockData.enableRotate = enableRotateToggle.isOn;
            customBlockData.isRight = isRightToggle.isOn;
        }
    }
}
