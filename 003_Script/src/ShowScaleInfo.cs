/*
 * Shows a stage scale percentage as a brief popup. The "stage_scale" UI event supplies the
 * percent, the text and tween restart, and the object hides itself two seconds later.
 */
using Script.Events;
using Script.Manager.Level;
using UnityEngine;
using Script.UILogic.MainUILogic;
using UgcCore.EventCore;
using UnityEngine.UI;
using DG.Tweening;

public class ShowScaleInfo : MainUI
{
    public Text text;
    public DOTweenAnimation dOTweenAnimation;

    protected override void OnInited()
    {
        base.OnInited();
        Close();
        _uiEventCenter.AddEventListener("stage_scale", OnShowScale);
    }

    private void OnShowScale(CoreEvent obj)
    {
        StageScaleEvent e = obj as StageScaleEvent;
        // A Percent of 150 displays as "150%".
        ShowScale(e.Percent + "%");
    }

    public void ShowScale(string _text)
    {
        gameObject.SetActive(true);
        text.text = _text;
        dOTweenAnimation.DORestart(false);
        dOTweenAnimation.DOPlay();
        // Cancelling the pending Close restarts the two-second timer. Rapid scale changes
        // therefore keep the popup visible until two seconds after the last one.
        CancelInvoke("Close");
        Invoke("Close", 2);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        LevelManager.GetInstance().LevelEditInitedEvent -= Close;
    }

    protected override void OnEditState()
    {
    }
}
