/*
 * Runs the in-game countdown overlay: a two-step ready/go sequence before play and a three-step
 * count when resuming. At init it subscribes to tutorial, replay and revive events. When a
 * tutorial starts, the level start is pushed far out until the tutorial ends; then the delay is
 * set to the ready-plus-go duration and the sequence plays. The resume count is driven by Update
 * and unscaled time, not a coroutine, and the overlay hides itself when either sequence finishes.
 * The ready/go sequence does not run while the current trick is the upload trick.
 */
using System.Collections;
using UnityEngine;

public class ReadyUI :Script.UILogic.MainUILogic.MainUI
{
    [Header("ready到go的时间")]
    public float readyToGoTime = 1f;
    [Header("go到开始的时间")]
    public float goToStartTime = 1f;

    [Header("数字的时间显示间隔")]
    public float resumeIntervalTime = 1f;
    
    private float playStartDelayTotalTime = 0f;

    private Coroutine playCoroutine;
    private Coroutine resumCoroutine;
    public GameObject playParent;
    public GameObject[] playObjs;

    public GameObject resumeParent;
    public GameObject[] resumeObj;
    private int resumeIndex;
    private float lastTime;
    private bool isOpenResume;
    
    protected  override void  OnInited()
    {
        base.OnInited();
  
        
        _gameManager.GetModule<Script.Module.Tutorial.TutorialModule>().TutorialEvent += OnTutorial;
        Script.Manager.Level.LevelManager.GetInstance().LevelReplayEvent += OnReplayEvent;
        Script.Manager.Level.LevelManager.GetInstance().LevelReviveEvent += OnRevive;
        
        // Unscaled update mode lets the child animations keep playing even when Time.timeScale is
        // 0.
        var animators =  transform.GetComponentsInChildren<Animator>();
        foreach (var animator in animators)
        {
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
        
        
        this.Hide();


    }

    void OnReplayEvent()
    {
        if(Script.Manager.Level.LevelManager.GetInstance().CurrentTrick is Script.Manager.Level.LevelPlayTrick.LevelPlayUploadTrick)
            return;
        this.PlayShow();
    }


    IEnumerator playShowIE()
    {

        playObjs[0].SetActive(true);
        playObjs[1].SetActive(false);

        // WaitForSeconds uses scaled time, unlike the resume count, which reads Time.unscaledTime.
        yield return new WaitForSeconds(readyToGoTime);
        playObjs[0].SetActive(false);
        playObjs[1].SetActive(true);
        

        yield return new WaitForSeconds(goToStartTime);


        this.Hide();

    }
    void OnRevive(int i)
    {
        this.PlayShow();
    }

    /// <summary>
    /// Called once per interval from Update. resumeIndex starts at 0, so the first two calls show
    /// steps 1 and 2, and the third call reaches 3 and hides the overlay. Each of the three steps
    /// therefore shows for one interval.
    /// </summary>
    void resumeShowIE()
    {
        resumeIndex++;
        if (resumeIndex >= 3)
        {
            this.Hide();
            isOpenResume = false;
            return;
        }

        ShowResume();
    }

    private void ShowResume()
    {
        switch (resumeIndex)
        {
            case 0:
                resumeObj[0].SetActive(true);
                resumeObj[1].SetActive(false);
                resumeObj[2].SetActive(false);
                break;
            case 1:
                resumeObj[0].SetActive(false);
                resumeObj[1].SetActive(true);
                resumeObj[2].SetActive(false);
                break;
            case 2:
                resumeObj[0].SetActive(false);
                resumeObj[1].SetActive(false);
                resumeObj[2].SetActive(true);
                break;
        }
    }
    
    
    void OnTutorial(int obj)
    {
        
        if (obj > -1)
        {
            
            // A very large delay holds the level start for the whole tutorial; OnTutorialEnd
            // replaces it with the real delay.
            Script.Manager.Level.LevelManager.GetInstance().SetLevelStartDelay(99999999f,false);
            
           var tutorialModule = _gameManager.GetModule<Script.Module.Tutorial.TutorialModule>();
            tutorialModule.TutorialEndEvent += OnTutorialEnd;
        }
        else
        {
            DoPlayShow();
        }
    }

    void  OnTutorialEnd()
    {
        var tutorialModule = _gameManager.GetModule<Script.Module.Tutorial.TutorialModule>();
        
        // Unsubscribing first makes this handler run only once for each tutorial start.
        tutorialModule.TutorialEndEvent -= OnTutorialEnd;
        DoPlayShow();

    }

    void DoPlayShow()
    {
        // With both defaults at 1, the level start is delayed 2 seconds, which matches the two
        // waits in playShowIE.
        playStartDelayTotalTime = (readyToGoTime + goToStartTime);
        Script.Manager.Level.LevelManager.GetInstance().SetLevelStartDelay(playStartDelayTotalTime,true);
        this.PlayShow();
    }
    

    
    
    public void PlayShow()
    {
        if(Script.Manager.Level.LevelManager.GetInstance().CurrentTrick is Script.Manager.Level.LevelPlayTrick.LevelPlayUploadTrick)
            return;

        
        this.Show();
        playParent.SetActive(true);
        resumeParent.SetActive(false);
        playCoroutine =  StartCoroutine(playShowIE());
    }

    public void ResumeShow()
    {

        this.Show();
        playParent.SetActive(false);
        resumeParent.SetActive(true);
        resumeIndex = 0;
        lastTime = Time.unscaledTime;
        ShowResume();
        isOpenResume = true;

        // The level resumes after three intervals, the same time Update takes to step through the
        // three steps and hide.
        Script.Manager.Level.LevelManager.GetInstance().ResumeLevel(resumeIntervalTime * 3f);

        
    }



    void Update()
    {
        if (!isOpenResume)
        {
            return;
        }

        // Comparing unscaled time keeps the count advancing even when time scale is 0.
        if ((Time.unscaledTime - lastTime) >= resumeIntervalTime)
        {
            lastTime = Time.unscaledTime;
            resumeShowIE();
        }
        
        var animators =  transform.GetComponentsInChildren<Animator>();
        foreach (var animator in animators)
        {
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }

    void Show()
    {
        this.gameObject.SetActive(true);

    }

    public void Hide()
    {
        // Clearing isOpenResume stops Update from advancing a count that is no longer shown.
        isOpenResume = false;

        this.gameObject.SetActive(false);
 

    }

    protected  override void OnEditState()
    {
        Hide();
    }

    protected override void OnEditPlayState()
    {
        

    }

    protected override   void OnPlayState()
    {

    }
}
