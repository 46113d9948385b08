/*
 * Edit panel for a SuperSpring object's bounce height, move speed and reset delay, each shown as a
 * slider paired with an input field. SetObjectData loads the stored values into the sliders. From
 * then on the sliders write back into that same data object. Typed values are routed through the
 * sliders, so the slider range applies to them. OnSliderValueChange is the single place that
 * refreshes all three text fields and, outside loading, copies all three slider values into data.
 */
using UnityEngine;
using Script.Interfaces;
using Script.Module.Object.ObjectData;
using Script.Manager.Object;
using UnityEngine.UI;
using Script.UILogic;
using Script.Config;
using Script.Manager.GameAudio;
using ConfigData = Script.Config.ConfigData;

public class SuperSpringPanel : EditCommonPanel
{
    public Slider bounceHeightSlider;
    public Slider moveSpeedSlider;
    public Slider resetDelaySlider;
    public InputField bounceHeightInputField;
    public InputField moveSpeedInputField;
    public InputField resetDelayInputField;

    private SuperSpringData data;

    /// <summary>
    /// True only inside SetObjectData, so slider callbacks fired by loading do not write possibly
    /// clamped values back into data.
    /// </summary>
    private bool isInitiating;
    public Button closeBtn;
    protected override void OnInited()
    {
        base.OnInited();
        bounceHeightSlider.onValueChanged.AddListener(OnSliderValueChange);
        moveSpeedSlider.onValueChanged.AddListener(OnSliderValueChange);
        resetDelaySlider.onValueChanged.AddListener(OnSliderValueChange);
        bounceHeightInputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        moveSpeedInputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        resetDelayInputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        closeBtn.onClick.AddListener(OnClose);
    }
    private void OnClose()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
        Hide();
    }
    public override ObjectType[] GetObjectTypes()
    {
        return new ObjectType[] { ObjectType.SuperSpring };
    }

    public override void SetObjectData(IPanelEditableObject objectEditable)
    {
        base.SetObjectData(objectEditable);
        data = _editData as SuperSpringData;
        // Assigning slider.value fires onValueChanged when the value changes, which is why the
        // flag is raised before the assignments.
        isInitiating = true;
        bounceHeightSlider.value = data.bounceHeight;
        moveSpeedSlider.value = data.moveSpeed;
        resetDelaySlider.value = data.resetDelay;
        // Called directly because a value equal to the slider's current one fires no event, which
        // would leave stale field text.
        OnSliderValueChange(0);
        isInitiating = false;
        Show();
    }

    public void OnSliderValueChange(float arg0)
    {
        // Bounce height and reset delay show two decimals, so 1.5 displays as "1.50". Move speed
        // uses the default format.
        bounceHeightInputField.text = bounceHeightSlider.value.ToString("0.00");
        moveSpeedInputField.text = moveSpeedSlider.value.ToString();
        resetDelayInputField.text = resetDelaySlider.value.ToString("0.00");
        if (!isInitiating)
        {
            data.bounceHeight = bounceHeightSlider.value;
            // Move speed is stored as an int by truncation, so a slider value of 3.7 becomes 3.
            data.moveSpeed = (int)moveSpeedSlider.value;
            data.resetDelay = resetDelaySlider.value;
        }
    }

    /// <summary>
    /// Any field ending an edit reparses all three; text that is not a number keeps that
    /// slider's current value.
    /// </summary>
    public void OnInputFieldEndEdit(string str)
    {
        float bounceHeight, moveSpeed, resetDelay;
        if (!float.TryParse(bounceHeightInputField.text, out bounceHeight)) bounceHeight = bounceHeightSlider.value;
        if (!float.TryParse(moveSpeedInputField.text, out moveSpeed)) moveSpeed = moveSpeedSlider.value;
        if (!float.TryParse(resetDelayInputField.text, out resetDelay)) resetDelay = resetDelaySlider.value;
        // Slider assignment clamps to the slider's range; typing 99 on a 0–10 slider gives 10. The
        // callback it triggers then rewrites the field text.
        bounceHeightSlider.value = bounceHeight;
        moveSpeedSlider.value = moveSpeed;
        resetDelaySlider.value = resetDelay;
        OnSliderValueChange(0);
    }
}
