/*
 * Edit panel for objects of type CustomBlock that hosts a CustomBlockInput. SetObjectData takes
 * the edit data from the base class, passes it to the input in its default temporary mode and
 * shows the panel. Save copies the controls into that data; close hides the panel without writing
 * anything.
 */
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.UILogic;
using UnityEngine;
using UnityEngine.UI;

public class CustomBlockPanel : EditCommonPanel
{
    public Button saveBtn;
    public Button closeBtn;
    public CustomBlockInput blockInput;

    private CustomBlockData customBlockData;

    protected override void OnInited()
    {
        base.OnInited();
        saveBtn.onClick.AddListener(OnSave);
        closeBtn.onClick.AddListener(OnClose);
        blockInput.OnInit();
    }

    private void OnClose()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
        Hide();
    }

    public override ObjectType[] GetObjectTypes()
    {
        return new ObjectType[] { ObjectType.CustomBlock };
    }

    public override void SetObjectData(IPanelEditableObject objectEditable)
    {
        base.SetObjectData(objectEditable);

        // The as cast yields null when the edit data is not a CustomBlockData.
        customBlockData = _editData as CustomBlockData;
        blockInput.SetData(customBlockData);

        Show();
    }

    public void OnSave()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        blockInput.Save();
        Hide();
    }
}
