/*
 * Keeps a far background object in step with the camera. It listens to game-state and level events
 * to switch its IsStop, IsCameraMoving and IsUpdateCamera flags, and it shifts its local position
 * whenever the parent BackgroundController raises PlayMove. Init runs from Awake and must have a
 * current player and a BackgroundController above this object.
 */
using Script.Manager.Level;
using Script.Manager.Game.State;
using Script.Manager.Game;
using Script.Manager.Object;
using Script.Module.Stage.StageBackground;
using UnityEngine;
using ObjectLogic = Script.Manager.Object.ObjectLogic;

public class BackgroundFarItem : MonoBehaviour
{
    /// <summary>
    /// Starts stopped; it is cleared only by GamePlay, resume or replay.
    /// </summary>
    private bool IsStop = true;

    [Header("是否等待相机移动才移动")]
    public bool IsWaitCamera = true;//相机开始移动之前不动
    private bool IsCameraMoving = false;//相机是否正在移动
    private bool IsUpdateCamera = false;//是否开始跟随相机调节


    [Header("垂直方向运动速度")]
    public float VerticalSpeed = 0;//相机移动时垂直方向的附加速度 0不动

    [Header("水平方向运动速度")]
    public float HorizontalSpeed = 0;//相机移动时水平方向的速度 0不动

    //开始时的位置和玩家的距离
    private UnityEngine.Vector3 orginalDetalPos;

    //运动距离
    private float detalHeight;
    //起始位置
    private UnityEngine.Vector3 originalPos;

    private void Awake()
    {
        Init();
    }

    public virtual void Init()
    {
        GameManager.GetInstance().GameStateChangedEvent += OnGameStateChangedEvent;

        LevelManager.GetInstance().LevelPauseEvent += LevelPause;
        LevelManager.GetInstance().LevelReplayEvent += LevelReplay;
        LevelManager.GetInstance().LevelFailEvent += LevelFail;
        LevelManager.GetInstance().LevelResumeEvent += LevelResume;

        // Applies the current game state at once, so the flags are right even if no state change
        // event follows.
        OnGameStateChangedEvent(GameManager.GetInstance().GetCurrentState());
        // Cleared after the state handler, because the GamePlay branch leaves this flag as it was.
        IsUpdateCamera = false;

        // Offset from the player at start, read once here.
        orginalDetalPos = transform.position -
                            ObjectLogic.Player.CurrentPlayer.GetPosition();

        // Init cannot finish unless a BackgroundController is found on this object or a parent.
        GetComponentInParent<BackgroundController>().PlayMove += OnCameraChange;
        //一定要放最后 保证 父对象初始化完成了
        originalPos = transform.localPosition;
    }

    /// <summary>
    /// obj is the camera shift for this move; isCompensate is not read.
    /// </summary>
    private void OnCameraChange(Vector3 obj,bool isCompensate)
    {
        // The stored start position follows the camera one to one, while the object itself moves
        // by the scaled amount below.
        originalPos = originalPos + UnityEngine.Vector3.up * obj.y;
        // Vertical factor is 1 + VerticalSpeed * fixedDeltaTime: with VerticalSpeed 5 and
        // fixedDeltaTime 0.02, a camera shift of y=2 moves the object 2.2 units.
        transform.localPosition += UnityEngine.Vector3.up * obj.y * (1 + VerticalSpeed * UnityEngine.Time.fixedDeltaTime);
        // Horizontal motion is only the scaled part, so HorizontalSpeed 0 keeps the object fixed
        // in x.
        transform.localPosition += UnityEngine.Vector3.right * obj.x * HorizontalSpeed * UnityEngine.Time.fixedDeltaTime;
    }

    private void LevelResume()
    {
        IsStop = false;
    }

    private void LevelFail(LevelFailInfo obj)
    {
        IsStop = true;
    }

    private void LevelReplay()
    {
        ResetStart();
    }

    private void LevelPause()
    {
        IsStop = true;
    }

    /// <summary>
    /// Edit, EditPlay and LoadingEnter stop the object and clear both camera flags. GamePlay
    /// resumes it. Any other state changes nothing.
    /// </summary>
    private void OnGameStateChangedEvent(GameStateDefine obj)
    {
        if (obj == GameStateDefine.Edit)
        {
            IsStop = true;

            IsCameraMoving = false;
            IsUpdateCamera = false;
        }
        else if (obj == GameStateDefine.EditPlay)
        {
            IsStop = true;
            IsCameraMoving = false;
            IsUpdateCamera = false;
        }
        else if (obj == GameStateDefine.GamePlay)
        {
            IsStop = false;
            IsCameraMoving = false;
        }
        else if (obj == GameStateDefine.LoadingEnter)
        {
            IsStop = true;
            IsCameraMoving = false;
            IsUpdateCamera = false;
        }
    }

    /// <summary>
    /// Unsubscribes from the manager singletons so they do not call back into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        GameManager.GetInstance().GameStateChangedEvent -= OnGameStateChangedEvent;

        LevelManager.GetInstance().LevelPauseEvent -= LevelPause;
        LevelManager.GetInstance().LevelReplayEvent -= LevelReplay;
        LevelManager.GetInstance().LevelFailEvent -= LevelFail;
        LevelManager.GetInstance().LevelResumeEvent -= LevelResume;
    }

    private void ResetStart()
    {
        ResetPosition();
        IsStop = false;
    }

    private void ResetPosition()
    {
    }

    /// <summary>
    /// Clears all three flags together.
    /// </summary>
    private void Stop()
    {
        IsStop = true;
        IsUpdateCamera = false;
        IsCameraMoving = false;
    }
}
