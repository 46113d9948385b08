/*
 * Moves one parallax background layer with the camera and, when looping, keeps a row of
 * side-by-side copies (tiles) covering the view. Init builds that row from this object's own
 * renderer and children: it wraps them in a parent, tiles copies until they span the camera width,
 * adds a center marker named "middle", then clones the result into three tiles. OnRepeatInit
 * instead adopts existing children that each already hold a "middle" marker. EidtMove sets an
 * absolute offset while PlayMove adds deltas. After each horizontal move, CheckPosition moves the
 * tile at one end to the other end. Speed-level events change the extra horizontal drift and can
 * show or hide the layer.
 */
using UnityEngine;
using System;
using UgcCore.CameraCore;
using System.Collections.Generic;
using Script.Events;
using UgcCore.EventCore;
using Script.Manager.Game;

public class BackgroundItem : MonoBehaviour, IBackgroundItem
{
    [Header("是否水平循环")]
    public bool IsLoopX = true;
    [Header("不勾选表示相对世界转动")]
    [Header("Y轴是否相对相机转动")]
    [Header("----------------------------")]
    [Header("AABB类循环控制")]
    [Header("----------------------------")]
    public bool IsFllowCameraHeight = false;
    [Header("是否左对齐")]
    public bool isLeftJustify = true;
    [Header("垂直方向反向运动速度")]
    public float VerticalSpeed = 0;
    [Header("宽度（屏幕宽度的倍数 不选左对齐时候生效）")]
    public float mutileScreenWidth = 1;
    [Header("----------------------------")]
    [Header("以下是加速控制")]
    [Header("----------------------------")]
    public List<float> additionalSpeed = new List<float>();
    /// <summary>
    /// Indexed by speed level: whether the layer is visible at that level. additionalSpeed uses the
    /// same index for the extra drift.
    /// </summary>
    public List<bool> LevelSpeedIsShow = new List<bool>();

    /// <summary>
    /// Local position of the root at init. EidtMove offsets from it and ResetPosition restores it.
    /// </summary>
    private Vector3 orginPosition = default;

    private float baseCameraWidth = 0;
    private float lastCameraWidth = 0;
    /// <summary>
    /// Maps each tile to its center marker. CheckPosition measures distances from these markers.
    /// </summary>
    private Dictionary<GameObject, Transform> middleDic = new Dictionary<GameObject, Transform>();
    /// <summary>
    /// Tiles ordered left to right. CheckPosition rotates the order as tiles are moved.
    /// </summary>
    private List<GameObject> groundList = new List<GameObject>();

    private GameObject loopItem;
    private GameCamera gameCamera;
    private Rect bounds;
    /// <summary>
    /// Index of the tile whose marker is compared with the camera edge, set to Count/2 (1 for three
    /// tiles).
    /// </summary>
    private int centerIndex = 0;
    /// <summary>
    /// Added to the horizontal move on every call; it comes from additionalSpeed for the current
    /// speed level.
    /// </summary>
    private float extraSpeed = 0;
    private List<Renderer> _meshList = new List<Renderer>();
    private const string MIDDLE = "middle";
    [Header("水平方向反向运动速度")]
    public float speedMutil = 0; // 反向速度（前期为正 后修改速度公式）
    [Header("水平接缝误差值")]
    public float seamErrorValueHorizontal = 0.01f;
    [Header("是否垂直循环")]
    public bool IsLoopY = false; //是否垂直循环 相当于不是无线背景了
    [Header("垂直接缝误差值")]
    public float seamErrorValueVertical = 0.01f;
    [Header("水平间距")]
    public float HorizontalSpacing;
    [Header("垂直间距")]
    public float VerticalSpacing;
    [Header("是否允许此项换色")]
    public bool EnableChangeBackgroundColor = true;
    /// <summary>
    /// Needs each child to have a "middle" child. Unlike InitHorizontalLoopItem, the first child's
    /// measured width is used with no spacing or seam adjustment.
    /// </summary>
    public void OnRepeatInit()
    {
        if (transform.childCount == 0) return;
        gameCamera = GameManager.GetInstance().GetApplication().AppCamera;
        InitCameraWidth();
        loopItem = transform.GetChild(0).gameObject;
        bounds = GetRect(loopItem);
        // Both collections are cleared first so a repeat call does not add duplicate keys.
        middleDic.Clear();
        groundList.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i).transform.Find(MIDDLE);
            middleDic.Add(transform.GetChild(i).gameObject, t.transform);
            groundList.Add(transform.GetChild(i).gameObject);
        }
        loopStartPostion = loopItem.transform.localPosition;
        orginPosition = transform.localPosition;
        InitColor();
        centerIndex = groundList.Count / 2;
        // A negative inspector value is treated as positive, so the layer always lags the camera
        // by this fraction.
        speedMutil = Math.Abs(speedMutil);
        if (EnableChangeBackgroundColor)
            OnBackgroundColorChanged(Script.Manager.Level.LevelManager.GetInstance().BackgroundColor);

    }

    /// <summary>
    /// 初始化摄像机的宽度
    /// </summary>
    private void InitCameraWidth()
    {
        Rect rect = GetDefaultCameraRect();
        baseCameraWidth = rect.width;
        lastCameraWidth = baseCameraWidth;
    }
    /// <summary>
    /// AABB类背景包络盒子
    /// </summary>
    public Rect Bounds { get { return bounds; } set { bounds = value; } }
    /// <summary>
    /// 是否底部对齐
    /// </summary>
    public bool IsBottomJustify { get { return isBottomJustify; } }
    /// <summary>
    /// Read-only view of IsLoopY.
    /// </summary>
    public bool IsVerticalLoop { get { return IsLoopY; } }
    /// <summary>
    /// 是否下面边界对其
    /// </summary>
    [Header("是否下边界对齐")]
    public bool isBottomJustify = false;
    private Vector3 loopStartPostion;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        gameCamera = GameManager.GetInstance().GetApplication().AppCamera;
        InitCameraWidth();
        InitHorizontalLoopItem();
        InitColor();
        orginPosition = transform.localPosition;
        speedMutil = Math.Abs(speedMutil);
    }
    /// <summary>
    /// 编辑器移动背景
    /// </summary>
    /// <param name="vector"></param>
    public void EidtMove(Vector3 vector)
    {
        // Absolute placement from the origin. The horizontal factor is (1 - speedMutil); for
        // example, an offset of 10 with speedMutil 0.3 gives 7, plus extraSpeed.
        transform.localPosition = orginPosition + Vector3.right * (vector.x * (1 - speedMutil) + extraSpeed) + Vector3.up * vector.y * ((IsFllowCameraHeight ? 1 : 0) - VerticalSpeed);
        if (vector.x == 0) return;
        CheckPosition(vector.x > 0 ? true : false);
    }
    /// <summary>
    /// 游戏运行移动背景
    /// </summary>
    /// <param name="vector"></param>
    public void PlayMove(Vector3 vector, bool isCompensate = false)
    {
        //冲刺的偏移
        if (isCompensate)
        {
            // A compensating move shifts the layer by the full vector, with no parallax factor and
            // no tile recycling.
            transform.localPosition += Vector3.up * vector.y;
            transform.localPosition += Vector3.right * vector.x;
        }
        else
        {
            Move(vector);
            if (vector.x == 0) return;
            CheckPosition(vector.x > 0 ? true : false);
        }
    }
    /// <summary>
    /// 无限背景
    /// </summary>
    /// <param name="vector"></param>
    private void Move(Vector3 vector)
    {
        // The vertical factor is 1 or 0 (for IsFllowCameraHeight) minus VerticalSpeed. For
        // example, following with VerticalSpeed 0.2 moves the layer 0.8 of the camera's y change.
        transform.localPosition += Vector3.up * vector.y * ((IsFllowCameraHeight ? 1 : 0) - VerticalSpeed);
        transform.localPosition += Vector3.right * (vector.x * (1 - speedMutil) + extraSpeed);
    }
    /// <summary>
    /// 检查位置
    /// </summary>
    private void CheckPosition(bool rightMove)
    {
        // Recycling needs horizontal looping and at least two tiles.
        if (!IsLoopX) return;
        if (groundList.Count < 2) return;
        if (rightMove)
        {
            // Moves tiles while the camera's right edge is more than one tile width beyond the
            // center tile's right edge. For example, with width 20, marker x 0 and xMax 31: 31 - 0
            // - 10 = 21 > 20, so the leftmost tile moves to the right end. The list shift then
            // makes the next tile the center, which ends the loop.
            while (gameCamera.GetViewBounds().xMax - middleDic[groundList[centerIndex]].position.x - bounds.width / 2 > Bounds.width)
            {
                GameObject list_first = groundList[0];
                groundList.RemoveAt(0);
                //在左边的物体移到最右边
                list_first.transform.position = groundList[groundList.Count - 1].transform.position + Vector3.right * Bounds.width;
                groundList.Add(list_first);
            }
        }
        else
        {
            // Mirror of the right-moving case: the rightmost tile is moved to the left end while
            // the center tile's right edge is more than one width past the camera's left edge.
            while (middleDic[groundList[centerIndex]].position.x + bounds.width / 2 - gameCamera.GetViewBounds().xMin > Bounds.width)
            {
                GameObject last = groundList[groundList.Count - 1];
                groundList.RemoveAt(groundList.Count - 1);
                //在最右边的物体移到最左边
                last.transform.position = groundList[0].transform.position - Vector3.right * Bounds.width;
                groundList.Insert(0, last);
            }
        }
    }
    /// <summary>
    /// 获取循环物体的父亲
    /// </summary>
    /// <returns></returns>
    private GameObject GetLoopParent()
    {
        // The component is disabled while the hierarchy is rebuilt and enabled again before the
        // parent is returned.
        enabled = false;
        GameObject parent = new GameObject("parent");
        parent.transform.position = transform.position;
        parent.transform.localScale = transform.lossyScale;
        parent.transform.eulerAngles = transform.eulerAngles;
        var render = GetComponent<Renderer>();
        // If this object draws by itself, a copy without this component becomes a child and the
        // original renderer is turned off, so the visuals can be cloned with the children.
        if (render != null)
        {
            var template = Instantiate(gameObject, parent.transform);
            template.transform.localPosition = Vector3.zero;
            template.transform.localScale = Vector3.one;
            template.transform.localEulerAngles = Vector3.zero;
            DestroyImmediate(template.GetComponent<BackgroundItem>());
            render.enabled = false;
        }
        if (transform.childCount == 0 && render == null)
        {
            Debug.LogError("No Find Render !!!!!");
            IsLoopX = false;
            return null;
        }
        while (transform.childCount > 0)
        {
            // Children move under the new parent with their world positions kept, and the parent
            // is then placed under this object.
            transform.GetChild(0).SetParent(parent.transform, true);
        }
        //修改父亲关系  ----->  创建父亲给物体的        给物体        父亲
        parent.transform.SetParent(transform, true);
        enabled = true;
        return parent;
    }
    /// <summary>
    /// 获取物体的矩形
    /// </summary>
    /// <param name="object"></param>
    private Rect GetRect(GameObject @object)
    {
        Rect rect = new Rect();
        // Union of the world-space XY bounds of every renderer under the object.
        Renderer[] renderers = @object.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            Debug.LogError("No Find Render !!!!!");
            IsLoopX = false;
            IsLoopY = false;
            // With no renderers, both loop directions are turned off and a zero rect is returned.
            return new Rect(0, 0, 0, 0);
        }
        rect.yMin = renderers[0].bounds.min.y;
        rect.yMax = renderers[0].bounds.max.y;
        rect.xMin = renderers[0].bounds.min.x;
        rect.xMax = renderers[0].bounds.max.x;
        //判断长度
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].bounds.min.x < rect.xMin)
            {
                rect.xMin = renderers[i].bounds.min.x;
            }
            if (renderers[i].bounds.max.x > rect.xMax)
            {
                rect.xMax = renderers[i].bounds.max.x;
            }
            if (renderers[i].bounds.min.y < rect.yMin)
            {
                rect.yMin = renderers[i].bounds.min.y;
            }
            if (renderers[i].bounds.max.y > rect.yMax)
            {
                rect.yMax = renderers[i].bounds.max.y;
            }
        }
        return rect;
    }

    private Rect GetDefaultCameraRect()
    {
        // Rect centered on the camera's view start position. For example, start (0,0) and size
        // (16,9) give xMin -8, yMin -4.5 and width 16.
        Vector2 pos = gameCamera.ViewStartPosition;
        Vector2 pos1 = gameCamera.GetViewSize();
        float xMin = pos.x - pos1.x * 0.5f;
        float yMin = pos.y - pos1.y * 0.5f;
        return new Rect(xMin, yMin, pos1.x, pos1.y);
    }
    /// <summary>
    /// 初始循环设置
    /// </summary>
    public void InitHorizontalLoopItem()
    {
        if (!IsLoopX) return;
        GameObject loopParent = GetLoopParent();
        if (loopParent == null) return;
        Rect objectRect = GetRect(loopParent);
        if (objectRect.width == 0 || objectRect.height == 0)
        {
            Debug.LogError("Render is error !!!!!");
            IsLoopX = false;
            IsLoopY = false;
            return;
        }
        Rect cameraRect = GetDefaultCameraRect();
        baseCameraWidth = cameraRect.width;
        //当物体的宽度小于相机大小的时候 赋值倍数
        if (objectRect.width < cameraRect.width)
        {
            GameObject loopTemplate;
            //物体的宽度小于屏幕宽度，设置相应的整数倍
            int count = 1;
            List<GameObject> templateList = new List<GameObject>();
            // Adds copies one width apart until they cover the camera. For example, width 6 and
            // camera 16 add copies at +6 and +12 and stop at count 3, since 18 is not less than
            // 16. Their children are then merged into loopParent and the empty copies are
            // destroyed.
            while (count * objectRect.width < cameraRect.width)
            {
                loopTemplate = Instantiate(loopParent);
                loopTemplate.transform.position = loopParent.transform.position + Vector3.right * count * objectRect.width;
                loopTemplate.transform.eulerAngles = loopParent.transform.eulerAngles;
                loopTemplate.transform.localScale = loopParent.transform.lossyScale;
                templateList.Add(loopTemplate);
                loopTemplate.name = count.ToString();
                count++;
            }
            foreach (var item in templateList)
            {
                //修改父亲关系  ----->  修改父亲给物体     父亲给物体         
                while (item.transform.childCount > 0)
                {
                    item.transform.GetChild(0).SetParent(loopParent.transform, true);
                }
                Destroy(item);
            }
            objectRect = GetRect(loopParent);
        }
        //尽量使用边界不要使用图片大小计算！！！
        if (HorizontalSpacing > 0)
        {
            objectRect.width += HorizontalSpacing;
        }
        else
        {
            objectRect.width -= seamErrorValueHorizontal;
        }
        if (VerticalSpacing > 0)
        {
            objectRect.height += VerticalSpacing;
        }
        else
        {
            objectRect.height -= seamErrorValueVertical;
        }
        // Moves the tile right only when its left edge lies past the camera's left edge, so the
        // two edges line up. Bottom alignment works the same way on y.
        if (isLeftJustify && cameraRect.xMin > objectRect.xMin) // 合理的背景比相机正常视野的矩形小的话 就左对齐
        {
            loopParent.transform.position += (cameraRect.xMin - objectRect.xMin) * Vector3.right;
        }
        if (isBottomJustify && cameraRect.yMin > objectRect.yMin)
        {
            loopParent.transform.position += (cameraRect.yMin - objectRect.yMin) * Vector3.up;
        }
        // Center marker placed at the measured rect's center. It is parented to the tile so it
        // moves and clones along with it.
        GameObject center = new GameObject(MIDDLE);
        center.transform.position = objectRect.center;
        center.transform.SetParent(loopParent.transform, true);
        middleDic.Add(loopParent, center.transform);
        Bounds = objectRect;
        // Moving the first tile left by one width puts the three tiles at slots -1, 0 and +1
        // around the original place, with centerIndex 1 at the middle.
        loopParent.transform.position -= Vector3.right * objectRect.width;
        loopItem = loopParent;
        loopStartPostion = loopItem.transform.localPosition;
        orginPosition = transform.localPosition;
        groundList.Add(loopItem);
        for (int i = 0; i < maxCountGroup - 1; i++)
        {
            InstantiateLoop();
        }
        UpdateSpeed();
        centerIndex = groundList.Count / 2;
    }
    /// <summary>
    /// Number of tiles that InitHorizontalLoopItem creates.
    /// </summary>
    readonly int maxCountGroup = 3;
    private void InstantiateLoop()
    {
        GameObject obj = Instantiate(loopItem, loopItem.transform.parent);
        // Places the new tile in slot groundList.Count from the start position. The world width is
        // divided by the tile's world x scale to get a local offset; for example, width 20, slot 2
        // and scale 2 give +20.
        obj.transform.localPosition = loopStartPostion + Vector3.right * Bounds.width * groundList.Count / loopItem.transform.lossyScale.x;
        groundList.Add(obj);
        // The clone includes the tile's "middle" marker, which is looked up here for
        // CheckPosition.
        Transform t = obj.transform.Find(MIDDLE);
        middleDic.Add(obj, t.transform);
    }
    /// <summary>
    /// 背景修改颜色
    /// </summary>
    /// <param name="obj"></param>
    public void OnBackgroundColorChanged(Color obj)
    {
        if (_meshList == null) return;
        foreach (var item in _meshList)
        {
            if (item == null) continue;
            if (item.materials == null) continue;
            // Uses Renderer.materials, so the color goes to each renderer's own material
            // instances, not to shared assets.
            foreach (Material mat in item.materials)
            {
                mat.color = obj;
            }
        }
    }
    /// <summary>
    /// 速度增加
    /// </summary>
    /// <param name="obj"></param>
    public void UpdateSpeed(CoreEvent obj = null)
    {
        SpeedChangeEvent e = obj as SpeedChangeEvent;
        // A null event or any event that is not a SpeedChangeEvent leaves extraSpeed at 0 and does
        // not change visibility.
        extraSpeed = 0;
        if (e != null)
        {
            int curIndex = (int)e.speedLevel;
            // Levels beyond the LevelSpeedIsShow list keep extraSpeed 0 and keep the current
            // visibility.
            if (curIndex < LevelSpeedIsShow.Count)
            {
                if (LevelSpeedIsShow[curIndex])
                {
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                        // When a hidden layer is shown again, it is moved by the camera's offset
                        // from its start so it catches up with the view.
                        EidtResetPosition();
                    }
                    if (curIndex < additionalSpeed.Count)
                    {
                        extraSpeed = additionalSpeed[curIndex];
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    private void EidtResetPosition()
    {
        // The z of the subtracted vector is the camera's own z, so the offset is only in x and y.
        PlayMove(gameCamera.GetPosition() - new Vector3(gameCamera.ViewStartPosition.x, gameCamera.ViewStartPosition.y, gameCamera.GetPosition().z), false);
    }
    /// <summary>
    /// 单个物体位置初始化
    /// </summary>
    public void ResetPosition()
    {
        transform.localPosition = orginPosition;
        for (int i = 0; i < groundList.Count; i++)
        {
            // Destroyed tiles are skipped but keep their slot index, so the remaining tiles stay
            // at the same positions.
            if (groundList[i] == null) continue;
            groundList[i].transform.localPosition = loopStartPostion + Vector3.right * Bounds.width * i / loopItem.transform.lossyScale.x;
        }
    }
    /// <summary>
    /// 自变量初始化
    /// </summary>
    public void InitColor()
    {
        // Renderers are collected only when recoloring is enabled; otherwise the list stays empty
        // and OnBackgroundColorChanged changes nothing.
        _meshList.Clear();
        if (EnableChangeBackgroundColor)
        {
            //连续光影
            foreach (GameObject item in groundList)
            {
                Renderer[] renderers = item.GetComponentsInChildren<Renderer>();
                foreach (Renderer mesh in renderers)
                {
                    if (!_meshList.Contains(mesh))
                        _meshList.Add(mesh);
                }
            }
        }
    }

    public void ResetCalculationGroup()
    {
        // Grows the tile row only when the view is wider than one tile and no narrower than at the
        // last check.
        if (!IsLoopX) return;
        float cameraWidth = gameCamera.GetViewBounds().width;
        if (cameraWidth < Bounds.width) return;
        if (cameraWidth - lastCameraWidth < 0) return;
        lastCameraWidth = cameraWidth;
        bool isSort = false;
        // The goal is tiles that span three view widths. For example, tile width 20 and three
        // tiles give 60; a view of 25 needs 75, so one tile is added to reach 80.
        if (groundList.Count * Bounds.width >= gameCamera.GetViewBounds().width * 3) return;
        // Sorts the tiles left to right by world x so the list order matches what CheckPosition
        // expects.
        groundList.Sort((a,b) =>
        {
            var aPos = a.transform.position;
            return aPos.x.CompareTo(b.transform.position.x);
        });
        while (groundList.Count * Bounds.width < gameCamera.GetViewBounds().width * 3)
        {
            InstantiateLoop();
            isSort = true;
        }
        if (isSort)
        {
            // New tiles need their renderers registered for recoloring, and the center index moves
            // to the new middle.
            InitColor();
            centerIndex = groundList.Count / 2;
        }
    }
}
