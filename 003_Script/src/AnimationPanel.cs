/*
 * Edits a boss block's animation: a chain of path points in a world-space workspace, and a
 * timeline with one block per path segment plus event tags on an action track. Open creates the
 * preview and line cameras, loads the block's AnimatorData and rebuilds handlers and tags from it.
 * Pointer and button callbacks act on the shared selection state and currentOperation. Save packs
 * handler positions, drawn curves and tag offsets back into the data and hands it to the block.
 * Close discards the edits. Disabling the panel, after either one, destroys every runtime object
 * the panel created. Timeline widths use the block sample's width as pixels per second.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PhysicsProject;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Object.ObjectLogic.BossBlockV2;
using Script.Module.View;
using UgcCore.ObjectCore.Logic;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.SocialPlatforms;
using UnityStandardAssets.ImageEffects;

public class AnimationPanel : MonoBehaviour
{
    public Color lineHighlightColor; // edit area: line highlight color
    public Color lineNormalColor; // edit area: line normal color

    [Header("Action")] public GameObject actionPanel; // Inspector: Action Panel
    public Dropdown actionListDropdown; // Inspector: Dropdown >> Action Type
    public GameObject actionAnimationContent; // Inspector: Action panel >> Animation
    public GameObject actionGunContent; // Inspector: Action panel >> Shoot
    public Dropdown stateListDropdown; // Inspector: Action panel >> Animation >> State List
    public Toggle isStateLoop; // Inspector: Action panel >> Animation >> Loop Toggle
    public InputField loopCountInputField; // Inspector: Action panel >> Animation >> InputField
    public InputField gunFireDurationInputField; // Inspector: Action panel >> Shoot >> Duration Input Field

    [Header("Boss")] public GameObject bossSetupPanel; // Boss: Setup Panel
    public Button avatarBtn; // Inspector: Boss Options Panel >> Avatar
    public Dropdown triggerMethodDropdown; // Inspector: Boss Options Panel >> How the boss triggers?
    public InputField hpInputField; // Inspector: Boss Options Panel >> HP
    public Toggle hitEffectToggle; // Inspector: Boss Options Panel >> Hit Effect
    public GameObject selectBossPanel; // Boss: Select Boss Panel
    public GameObject selectBossContent; // Boss: each boss(character) spawnes under this node
    public GameObject multiBossAvatarSample; // Boss: single boss(character) sample
    public Image avatarImage; // Boss: Options Panel >> current selected avatar image
    /// <summary>
    /// Working copy of the block's animator data; inspector callbacks write into it directly, and
    /// PackData replaces its path and event lists.
    /// </summary>
    private AnimatorData animatorBlockData;
    /// <summary>
    /// Filled only inside the asynchronous LoadPreviewPrefab callback; PrepareStateDropdownList
    /// reads its bossSettingItems, so the state dropdown depends on that load having finished.
    /// </summary>
    private PhysicsBossSettings bossConfigData;

    [Header("Main")] public RectTransform editAreaRectTransform; // Edit Area: RectTransform
    public GameObject previewMask; // Edit Area: zoom control affects the scale of this object
    public RawImage previewRawImage; // Edit Area: Boss
    public RawImage lineRawImage; // Edit Area: Lines & Points
    public GameObject inspectorNode; // Edit Area: Inspector Panel
    public GameObject globalAvatarBtn; // Edit Area: Global Avatar Button
    public Button zoomAddBtn; // Edit Area: Zoom In Button
    public Button zoomMinusBtn; // Edit Area: Zoom Out Button
    public Text zoomText; // Edit Area: Zoom Rate Label
    public Toggle worldSpaceToggle; // Edit Area: World Space Toggle
    public Material handlerHighlightMat; // Edit Area: handler Material: Highlight
    public Material handlerLowlightMat; // Edit Area: handler Material: Lowlight
    /// <summary>
    /// Both render textures are created once in Awake at the canvas reference resolution and reused
    /// across every Open.
    /// </summary>
    private RenderTexture previewRenderTexture;
    private RenderTexture lineRenderTexture;
    /// <summary>
    /// previewCamera draws the scene without the panel's own layers; depthCamera draws only the
    /// AnimPanelElements layer and is also the camera used to turn mouse positions into world
    /// points.
    /// </summary>
    private Camera previewCamera;
    private Camera depthCamera;
    /// <summary>
    /// For a point selection this is the point itself; for a segment selection it is the handler at
    /// the segment's start, which owns the segment's line.
    /// </summary>
    private GameObject currentSelectedHandler;
    /// <summary>
    /// Set while a point is being dragged, and set briefly by ExitDraw, HandleOnClearPathClick and
    /// HandleOnPositionInputFieldEndEdit, because RedrawLineForMoving and AdjustColliderForMoving
    /// read it rather than taking a parameter.
    /// </summary>
    private GameObject currentDraggableHandler;
    private BossBlock blockController;
    private Material lineMaterial;
    private Operation currentOperation;
    /// <summary>
    /// Parent of handlers and line colliders; a non-null value marks an open panel, which OnDisable
    /// checks before tearing down.
    /// </summary>
    private GameObject workspace;
    private GameObject previewObject;
    private float currentTime;
    private int previewIdx;
    private Coroutine animatorCoroutine;
    private Coroutine rotateCoroutine;
    /// <summary>
    /// Created on the first Preview and reused; previewObject is reparented under it and destroyed
    /// along with it in OnDisable.
    /// </summary>
    private GameObject previewContainer;
    private PhysicsItemAnimatorNPC physicsItemAnimatorNPC;

    /// <summary>
    /// List order is path order. Handler i owns the LineRenderer, lineCollider and timelineBlock
    /// for the segment from point i to point i+1, so the last handler has none of them.
    /// </summary>
    private List<GameObject> handlers = new List<GameObject>();
    private static Vector3 kOffset = new Vector3(0f, 0f, -5f);

    /// <summary>
    /// AddPath and AddEvent are one-shot modes cleared by the next click. DrawPath lasts until
    /// ExitDraw and blocks Save, Preview and point removal.
    /// </summary>
    private enum Operation
    {
        None = 0,
        AddPath = 1,
        AddEvent = 2,
        DrawPath = 3,
    }

    // prevent trigger callback while force update UI
    private bool ignoreUIEvent = false;

    /// <summary>
    /// Dropdown index 0 means Animation and any other index means Shoot. Both content panels are
    /// hidden first, and HandleOnEventTagClick then shows the matching one and refreshes the tag
    /// label. It sets the dropdown under ignoreUIEvent, so this handler does not run again.
    /// currentEventTag must already be set.
    /// </summary>
    public void HandleOnEventTypeChange(int value)
    {
        if (ignoreUIEvent)
        {
            return;
        }
        actionAnimationContent.SetActive(false);
        actionGunContent.SetActive(false);
        if (value == 0)
        {
            currentEventTag.animationEventPoint.actionType = AnimationPanelActionType.Animation;
            HandleOnEventTagClick(currentEventTag.gameObject);
        }
        else
        {
            currentEventTag.animationEventPoint.actionType = AnimationPanelActionType.Shoot;
            HandleOnEventTagClick(currentEventTag.gameObject);
        }
    }

    public void HandleOnGunFireInputFieldEndEdit() {}

    /// <summary>
    /// fill options for state list dropdown
    /// </summary>
    private void PrepareStateDropdownList()
    {
        // The dropdown's option list is cleared and refilled with one entry per boss setting item,
        // in order, so a dropdown index is also an index into bossSettingItems. Assigning the list
        // back makes the dropdown pick up the change.
        var optionDataList = stateListDropdown.options;
        optionDataList.Clear();
        bossConfigData.bossSettingItems.ForEach(obj => { optionDataList.Add(new Dropdown.OptionData() { text = obj.name }); });
        stateListDropdown.options = optionDataList;
    }

    public void HandleOnGunBtnClick()
    {

    }

    public void HandleOnStateListDropdownChange()
    {
        var actionData = currentEventTag.animationEventPoint.actionData;
        // The selected option's text is stored as the state name and mirrored on the tag's label,
        // so the timeline shows which state the event plays.
        actionData.stateName = stateListDropdown.options[stateListDropdown.value].text;
        currentEventTag.GetComponentInChildren<Text>().text = actionData.stateName;
    }

    public void HandleOnIsStateLoopChange()
    {
        currentEventTag.animationEventPoint.actionData.isLoop = isStateLoop.isOn;
    }

    public void HandleOnLoopCountChange()
    {
        var actionData = currentEventTag.animationEventPoint.actionData;
        // Values below 1 become 1, so "0" or "-3" is stored and shown as 1. Text that is not an
        // integer makes int.Parse throw before anything is written.
        int count = int.Parse(loopCountInputField.text);
        count = count < 1 ? 1 : count;
        actionData.playCount = count;
        loopCountInputField.text = count.ToString();
    }

    /// <summary>
    /// Rebuilds the editor from the block's saved data. Path points are placed first, so
    /// AddPathPoint can link each one to the previous point's stored curve. Event tags follow, so
    /// each can bind to the timeline block under it.
    /// </summary>
    public void InitAsBossBlock()
    {
        animatorBlockData = blockController.GetAnimatorData();
        loopToggle.isOn = animatorBlockData.loop;
        worldSpaceToggle.isOn = animatorBlockData.useWorldSpace;

        // action 切换由 BossBlock 这里进入，这里特殊处理一下。BossBlock 的 srcId 值可能为 0，因为编辑器默认算上了，表现为我的 Boss 是空的
        if (animatorBlockData.srcId == 0)
        {
            // New-block branch: defaults are HP 1 with hit effect on, and a single path point at
            // the block's position. The method returns before LoadPreviewPrefab, so the preview
            // object is loaded later by HandleOnOkBtnClick.
            avatarBtn.interactable = false;
            hpInputField.text = 1.ToString();
            hitEffectToggle.isOn = true;
            AddPathPoint(blockController.GetPosition());
            OpenSetupPanel();
            return;
        }

        bossSetupPanel.SetActive(false);
        avatarBtn.interactable = false;
        hpInputField.text = animatorBlockData.hp.ToString();
        hitEffectToggle.isOn = animatorBlockData.enableHitEffect;
        triggerMethodDropdown.value = (int)animatorBlockData.triggerMethod;

        var pathPoints = animatorBlockData.animationPathPoints;
        var eventPoints = animatorBlockData.eventPoints;

        pathPoints.ForEach(obj =>
        {
            // Points are stored relative to the block transform. They are converted to world space
            // and flattened to z 0, the plane every handler and mouse position uses.
            var pos = this.blockController.GetTransform().TransformPoint(obj.localPosition);
            pos.z = 0;
            var point = AddPathPoint(pos, obj);
            // Only x and y scale are restored; z stays 1 so the cube handler keeps its depth.
            point.transform.localScale = new Vector3(obj.scale.x, obj.scale.y, 1);
            // The stored angle is applied negated about z, the same convention
            // HandleOnRotationEndEdit uses when editing. For example, a stored 90 shows as a
            // rotation of -90.
            point.transform.localEulerAngles = new Vector3(0, 0, -obj.angle);
        });

        eventPoints.ForEach(obj =>
        {
            // Stored event time in seconds times the sample block width gives the tag's x. For
            // example, 1.5 s with a 100-wide sample gives x = 150.
            var pos = obj.time * blockSample.GetComponent<RectTransform>().sizeDelta.x;
            AddEventTag(pos, obj);
        });

        HideAllInspectorPanels();
        LoadPreviewPrefab();
    }

    public void OpenSetupPanel()
    {
        // Switches from the avatar picker back to the setup panel and clears previously spawned
        // avatar entries. The inactive sample is skipped because only active children are
        // destroyed. Destroy takes effect at the end of the frame, so childCount stays stable
        // during the loop.
        selectBossPanel.SetActive(false);
        bossSetupPanel.SetActive(true);

        // destroy the active avatar items
        for (int i = 0; i < selectBossContent.transform.childCount; i++)
        {
            if (selectBossContent.transform.GetChild(i).gameObject.activeSelf)
            {
                Destroy((selectBossContent.transform.GetChild(i).gameObject));
            }
        }

        if (animatorBlockData.srcId == 0)
        {
            // A new block gets its srcId from the block controller here; LoadPreviewPrefab and the
            // config lookups below all key on this value.
            animatorBlockData.srcId = blockController.GetSrcId();
        }

        // show current boss avatar
        var cd = DataConfigManager.GetInstance().GetConfigData<PhysicConfigData>("physic_config_data");
        var bossConfigItem = cd.GetConfigData(animatorBlockData.srcId) as PhysicsBossSettings;
        // A srcId with no entry, or an entry that is not PhysicsBossSettings, fails the cast and
        // stops the setup panel with an exception.
        if (bossConfigItem == null)
        {
            throw new Exception("PhysicsBossSettings is null (srcId: " + animatorBlockData.srcId + ")");
        }
        avatarImage.sprite = bossConfigItem.avatar;

    }

    private void DuplicatePreviewObject()
    {
    }

    /// <summary>
    /// preview prefab init
    /// </summary>
    private void LoadPreviewPrefab()
    {
        // Loads asynchronously. Until the callback runs, previewObject stays null and
        // bossConfigData is not set, so Preview and the state dropdown depend on this having
        // completed.
        GameManager.GetInstance().GetApplication().GetGameResourcesLoader().LoadObjectSource(animatorBlockData.srcId, (obj) =>
        {
            // The clone starts inactive and is shown only while Preview runs.
            previewObject = Instantiate(obj.GetLoadedResource() as GameObject);
            previewObject.SetActive(false);
            var cd = DataConfigManager.GetInstance().GetConfigData<PhysicConfigData>("physic_config_data");
            bossConfigData = cd.GetConfigData(animatorBlockData.srcId) as PhysicsBossSettings;
        });
    }

    public void HandleOnHpInputFieldEndEdit()
    {
        // TryParse leaves 0 when parsing fails, so empty or non-numeric text, like any value below
        // 1, becomes "1".
        int.TryParse(hpInputField.text, out var hp);
        hp = hp < 1 ? 1 : hp;
        hpInputField.text = hp.ToString();
    }

    /// <summary>
    /// Confirms the setup panel. A first-time block has no preview object yet and starts its load
    /// here, then the trigger method, HP and hit-effect choices are copied into the data.
    /// </summary>
    public void HandleOnOkBtnClick()
    {
        if (previewObject == null)
        {
            LoadPreviewPrefab();
        }

        animatorBlockData.triggerMethod = (BossTriggerWay)triggerMethodDropdown.value;
        // Relies on HandleOnHpInputFieldEndEdit having normalized the text to a whole number of at
        // least 1.
        animatorBlockData.hp = int.Parse(hpInputField.text);
        animatorBlockData.enableHitEffect = hitEffectToggle.isOn;
    }

    private BossConfigItem GetBossConfigItem()
    {
        return DataConfigManager.GetInstance().GetConfigData<BossConfigData>("boss_list_data").GetBossConfigItem(animatorBlockData.srcId);
    }

    public void HandleOnOpenAvatarBtnClick()
    {
        selectBossPanel.SetActive(true);
    }

    private void Awake()
    {
        // The null check makes this setup run once per component, even if Awake logic is reached
        // again for the same instance.
        if (previewRenderTexture == null)
        {
            lineMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));    // 内置 Shader

            // the place where panel(s) belong to is canvas
            var referenceResolution = GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution;
            float width = referenceResolution.x;
            float height = referenceResolution.y;
            previewRenderTexture = new RenderTexture((int)width, (int)height, 24, RenderTextureFormat.ARGB32);
            previewRawImage.texture = previewRenderTexture; // 使用render texture绘制 boss
            lineRenderTexture = new RenderTexture((int)width, (int)height, 24, RenderTextureFormat.ARGB32);
            lineRawImage.texture = lineRenderTexture; // 使用render texture绘制 路径点

            // sample object
            blockSample.SetActive(false);
            eventTagSample.SetActive(false);
            tagSample.SetActive(false);

            multiBossAvatarSample.SetActive(false);
        }
    }



    /// <summary>
    /// Order matters: workspace must exist before CreatePreview and InitAsBossBlock add path points
    /// under it, and blockController must be set before InitAsBossBlock reads its data and
    /// transform. The panel is activated last, after everything is built.
    /// </summary>
    public void Open(BossBlock block)
    {
        // clear anything, you know nothing before
        timeLonglineSample.gameObject.SetActive(false);
        timeShortlineSample.gameObject.SetActive(false);
        timeLabelSample.gameObject.SetActive(false);
        progressLine.SetActive(false);
        previewMask.transform.localScale = Vector3.one;
        // Zoom starts at 100% to match the mask scale of 1 set on the line above.
        zoomText.text = "100%";
        workspace = new GameObject("Workspace");

        blockController = block;
        CreatePreview(block.GetPosition());
        InitAsBossBlock();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds two cameras centered on the block at the main camera's depth. The preview camera
    /// copies the main camera, draws one depth step below it, and renders everything except the
    /// HideInPreviewCamera and AnimPanelElements layers into previewRenderTexture, with the main
    /// camera's Bloom state and Skybox. The depth camera renders only AnimPanelElements over a
    /// solid clear colour into lineRenderTexture, so handlers and lines are drawn in a separate
    /// layer over the scene image.
    /// </summary>
    private void CreatePreview(Vector3 previewCenter)
    {
        previewCenter.z = Camera.main.gameObject.transform.position.z;
        float size  = GameManager.GetInstance().GetModule<ViewModule>().GetPlayCameraSize();

        var previewGameObject = new GameObject("PreviewCamera");
        previewCamera = previewGameObject.AddComponent<Camera>();
        previewCamera.CopyFrom(Camera.main);
        previewCamera.depth = Camera.main.depth - 1;
        previewCamera.cullingMask = ~((1 << LayerMask.NameToLayer("HideInPreviewCamera")) |
                                      (1 << LayerMask.NameToLayer("AnimPanelElements")));
        previewCamera.targetTexture = previewRenderTexture;
        previewGameObject.AddComponent(Camera.main.GetComponent<Bloom>()).enabled =
            Camera.main.GetComponent<Bloom>().enabled;
        previewGameObject.AddComponent(Camera.main.GetComponent<Skybox>());

        var depthGameObject = new GameObject("DepthCamera");
        depthCamera = depthGameObject.AddComponent<Camera>();
        depthCamera.CopyFrom(Camera.main);
        depthCamera.clearFlags = CameraClearFlags.SolidColor;
        depthCamera.cullingMask = 1 << LayerMask.NameToLayer("AnimPanelElements");
        depthCamera.targetTexture = lineRenderTexture;

        previewGameObject.transform.position = previewCenter;
        depthGameObject.transform.position = previewCenter;
        // Both cameras see 1.2 times the play camera's size, so a play size of 10 gives 12 and
        // leaves a margin around the play area. Zoom later changes only the depth camera.
        depthCamera.orthographicSize = previewCamera.orthographicSize = size * 1.2f;
    }

    /// <summary>
    /// Creates a cube handler on the AnimPanelElements layer and appends it to the path. When at
    /// least one point already exists, the previous handler gains the segment to this point: its
    /// line, a clickable mesh collider and a timeline block sized from its duration. The new point
    /// becomes the selection and its transform panel opens. Loaded points keep their stored
    /// AnimationPathPoint; new points use the component's default.
    /// </summary>
    private GameObject AddPathPoint(Vector3 position, AnimationPathPoint animationPathPoint = null)
    { // If animationPathPoint is set, it will not trigger default initialization.
        var handler = GameObject.CreatePrimitive(PrimitiveType.Cube);
        handler.transform.parent = workspace.transform;
        handler.transform.position = position;
        handler.layer = LayerMask.NameToLayer("AnimPanelElements");
        handler.GetComponent<MeshRenderer>().material = handlerLowlightMat;

        var handlerComponent = handler.AddComponent<AnimationHandlerComponent>();
        if (animationPathPoint != null)
        {
            handlerComponent.animationPathPoint = animationPathPoint;
        }
        
        handlers.Add(handler);
        if (handlers.Count > 1)
        {
            // The segment belongs to the point before the new one, so its line, collider and
            // timeline block are attached to prevHandler.
            var prevHandler = handlers[handlers.Count - 2].gameObject;
            var prevHandlerComponent = prevHandler.GetComponent<AnimationHandlerComponent>();
            var line = prevHandler.AddComponent<LineRenderer>();
            line.startWidth = line.endWidth = 0.333f;
            line.numCornerVertices = 10;
            // A curved path stored with a loaded point is kept in block-local space and converted
            // to world space for display; otherwise the segment is a straight line to the new point.
            if (animationPathPoint != null && prevHandlerComponent.animationPathPoint.path != null && prevHandlerComponent.animationPathPoint.path.Length > 0)
            {
                var pathPoints = new Vector3[prevHandlerComponent.animationPathPoint.path.Length];
                Array.Copy(prevHandlerComponent.animationPathPoint.path, pathPoints, prevHandlerComponent.animationPathPoint.path.Length);
                line.positionCount = pathPoints.Length;
                for (int i = 0; i < pathPoints.Length; i++)
                {
                    pathPoints[i] = blockController.GetTransform().TransformPoint(pathPoints[i]);
                }
                line.SetPositions(pathPoints);
            }
            else
            {//默认路径为直线路径
                line.positionCount = 2;
                line.SetPositions(new[] { prevHandler.transform.position, handler.transform.position });
            }
            
            line.material = lineMaterial;
            line.startColor = lineNormalColor;
            line.endColor = lineNormalColor;
            // 线条不能处理鼠标事件，在路径的中间加一条碰撞体
            var lineColliderParent = new GameObject("LineCollider");
            lineColliderParent.transform.parent = workspace.transform;
            lineColliderParent.transform.position = Vector3.zero;
            // The collider owns this baked mesh. Every rebake and cleanup destroys the old
            // sharedMesh explicitly.
            var mesh = new Mesh();
            line.BakeMesh(mesh);
            var lineCollider = lineColliderParent.AddComponent<MeshCollider>();
            lineCollider.sharedMesh = mesh;
            prevHandlerComponent.lineCollider = lineCollider;
            
            // timeline block
            var timelineBlock = Instantiate(blockSample);
            timelineBlock.name = prevHandler.name;
            timelineBlock.SetActive(true);
            timelineBlock.transform.SetParent(blockSample.transform.parent);
            timelineBlock.transform.localScale = Vector3.one;
            // The closure captures this segment's component, so clicking its timeline block
            // selects the segment even after points are renamed or removed.
            timelineBlock.GetComponent<Button>().onClick.AddListener(() => HandleOnTimelineBlockClick(prevHandlerComponent));
            prevHandlerComponent.timelineBlock = timelineBlock;
            
            // Sizes the block from the segment duration and schedules a timeline and ruler
            // refresh.
            InitTimelineBlockForSizing(prevHandlerComponent);
        }

        // The new point is selected, handlers are renamed P0, P1, ... in path order, and the
        // transform panel is shown for the new point.
        currentSelectedHandler = handler;
        RenameHandlers();
        HideAllInspectorPanels();
        RefreshTransform();
        RefreshTimelineForResize();
        return handler;
    }

    /// <summary>
    /// Removes the selected point while at least two exist, so the path never drops below one
    /// point. The segment before the removed point is either reconnected or dropped, and the
    /// timeline block that goes with the removed segment is deleted together with its event tags.
    /// </summary>
    private void RemovePathPoint()
    {
        // can't remove when a line's been selected or adding path state
        if (isLineSelected || currentOperation == Operation.DrawPath) return;

        // A point at index 0 has no incoming segment, so only its own segment and timeline block
        // go away.
        if (currentSelectedHandler != null && handlers.Count > 1)
        {
            int index = handlers.FindIndex(obj => obj == currentSelectedHandler);
            /*
             * 删点将后面的点连上前面
             */
            if (index != 0)
            {
                // 删除最后一个点
                if (index == (handlers.Count - 1))
                {
                    // Removing the last point leaves the point before it with nothing to lead to,
                    // so that point's line, collider mesh and collider object are all destroyed.
                    Destroy(handlers[handlers.Count - 2].GetComponent<LineRenderer>());
                    Destroy(handlers[handlers.Count - 2].GetComponent<AnimationHandlerComponent>().lineCollider.sharedMesh);
                    Destroy(handlers[handlers.Count - 2].GetComponent<AnimationHandlerComponent>().lineCollider.gameObject);
                }
                else
                {
                    // Removing a middle point reconnects the previous point straight to the next
                    // one, dropping any drawn curve, and rebakes its collider. For example,
                    // removing P1 from P0-P1-P2 turns the P0 segment into a P0 to P2 line.
                    var line = handlers[index - 1].GetComponent<LineRenderer>();
                    line.positionCount = 2;
                    line.SetPositions(new[] { handlers[index - 1].transform.position, handlers[index + 1].transform.position });
                    var lineCollider = handlers[index - 1].GetComponent<AnimationHandlerComponent>().lineCollider;
                    Destroy(lineCollider.sharedMesh);
                    var mesh = new Mesh();
                    line.BakeMesh(mesh);
                    lineCollider.sharedMesh = mesh;
                }
            }
            // 释放原线条碰撞体
            var currentLineCollider = currentSelectedHandler.GetComponent<AnimationHandlerComponent>().lineCollider;
            if (currentLineCollider != null)
            {
                Destroy(currentLineCollider.sharedMesh);
            }
            // remove timeline block
            if (index == handlers.Count - 1)
            {// last one -> use the last two blocks
                DeleteTimelineBlock(handlers[index - 1].GetComponent<AnimationHandlerComponent>().timelineBlock);
            }
            else
            {
                DeleteTimelineBlock(handlers[index].GetComponent<AnimationHandlerComponent>().timelineBlock);
            }
            // The refresh is a coroutine, so it reads the track layout only after the deleted
            // block is gone.
            RefreshTimelineForResize();
            
            // 删点
            Destroy(currentSelectedHandler);
            handlers.Remove(currentSelectedHandler);
            RenameHandlers();

            HideAllInspectorPanels();
        }
    }

    /// <summary>
    /// Straightens the selected segment by keeping only its first and last positions, so a drawn
    /// curve is dropped. The collider mesh is destroyed here, and callers rebake it with
    /// AdjustColliderForMoving, directly or through ExitDraw. The selected handler must own a
    /// LineRenderer.
    /// </summary>
    private void ResetLineRenderer()
    {
        var line = currentSelectedHandler.GetComponent<LineRenderer>();
        var from = line.GetPosition(0);
        var to = line.GetPosition(line.positionCount - 1);
        line.positionCount = 2;
        line.SetPositions(new [] { from, to });

        Destroy(currentSelectedHandler.GetComponent<AnimationHandlerComponent>().lineCollider.sharedMesh);
    }

    /// <summary>
    /// Moves only the ends of the two segments touching the dragged point: the start of its own
    /// line and the end of the previous point's line. Interior points of a drawn curve stay where
    /// they were.
    /// </summary>
    private void RedrawLineForMoving(Vector3 position)
    {
        var outgoingLine = currentDraggableHandler.GetComponent<LineRenderer>();
        if (outgoingLine != null)
        {
            // 当前操作的线
            outgoingLine.SetPosition(0, position);
        }

        // FindIndex returns 0 for the first point, giving -1 here and skipping the incoming line,
        // because the first point has no predecessor.
        var index = handlers.FindIndex(obj => obj == currentDraggableHandler) - 1;
        if (index > -1)
        {
            var incomingLine = handlers[index].GetComponent<LineRenderer>();
            // 前驱线
            incomingLine.SetPosition(incomingLine.positionCount - 1, position);
        }
    }

    /// <summary>
    /// Rebakes the colliders of the segments leaving and entering the moved point, so clicks hit
    /// the line where it now is. This runs once when a move ends, not on every drag frame.
    /// </summary>
    private void AdjustColliderForMoving()
    {
        var outgoingLine = currentDraggableHandler.GetComponent<LineRenderer>();
        if (outgoingLine != null)
        {
            var collider = currentDraggableHandler.GetComponent<AnimationHandlerComponent>().lineCollider;
            Destroy(collider.sharedMesh);
            collider.transform.position = Vector3.zero;
            var mesh = new Mesh();
            outgoingLine.BakeMesh(mesh);
            collider.sharedMesh = mesh;
        }

        var index = handlers.FindIndex(obj => obj == currentDraggableHandler) - 1;
        if (index > -1)
        {
            var incomingLine = handlers[index].GetComponent<LineRenderer>();
            // incomingLine sits on the previous handler, so this is the previous point's own
            // component and collider.
            var collider = incomingLine.GetComponent<AnimationHandlerComponent>().lineCollider;
            Destroy(collider.sharedMesh);
            collider.transform.position = Vector3.zero;
            var mesh = new Mesh();
            incomingLine.BakeMesh(mesh);
            collider.sharedMesh = mesh;
        }
    }
    
    /// <summary>
    /// Each press adds 0.1 to the mask scale, up to 1. The depth camera's size is divided by that
    /// scale so the line texture stays aligned with the scaled preview image. For example, a play
    /// size of 10 at scale 0.5 gives 24.
    /// </summary>
    public void HandleOnZoomAddBtnClick()
    {
        float size  = GameManager.GetInstance().GetModule<ViewModule>().GetPlayCameraSize();

        var scale = previewMask.transform.localScale;
        scale.x = Mathf.Min(scale.x + 0.1f, 1f);
        scale.y = Mathf.Min(scale.y + 0.1f, 1f);
        previewMask.transform.localScale = scale;
        // After a zoom step the label shows a plain number such as 90, not the "100%" form set in
        // Open.
        zoomText.text = (scale.x * 100).ToString("0");
        depthCamera.orthographicSize = size * 1.2f / scale.x;
    }

    public void HandleOnZoomMinusBtnClick()
    {
        float size  = GameManager.GetInstance().GetModule<ViewModule>().GetPlayCameraSize();
        var scale = previewMask.transform.localScale;
        // The lower bound is 0.5, so zooming out stops at 50%.
        scale.x = Mathf.Max(scale.x - 0.1f, 0.5f);
        scale.y = Mathf.Max(scale.y - 0.1f, 0.5f);
        previewMask.transform.localScale = scale;
        zoomText.text = (scale.x * 100).ToString("0");
        depthCamera.orthographicSize = size * 1.2f / scale.x;
    }
    
    /// <summary>
    /// Dispatches an edit-area click on currentOperation. AddPath drops one point at the click and
    /// returns to None. AddEvent only leaves the mode, because event tags are placed on the event
    /// track instead. None hit-tests the path. DrawPath can discard a curve already being drawn.
    /// </summary>
    public void HandleOnClickInEditArea()
    {
        var mouseWorldPos = CalcMouseWorldPosition();
        mouseWorldPos.z = 0;

        if (currentOperation == Operation.AddPath)
        {
            /* press NONE or ADD button -> Default Operation: AddPath */
            AddPathPoint(mouseWorldPos);

            currentOperation = Operation.None;
            return;
        }

        if (currentOperation == Operation.AddEvent)
        {
            currentOperation = Operation.None;
            return;
        }

        if (currentOperation == Operation.None)
        {
            // Selection is cleared before the hit test, so a click on empty space deselects
            // everything.
            currentDraggableHandler = currentSelectedHandler = null;
            HideAllInspectorPanels();
            // Handlers are tested in path order and the first hit wins. Within one handler, the
            // point is tested before its outgoing segment, so clicking a point that overlaps a
            // line selects the point.
            for (int i = 0; i < handlers.Count; i++)
            {
                var point = mouseWorldPos;
                point.z = handlers[i].transform.position.z; // 相当于正交相机的不同深度
                // The click point is moved to the handler's own z, so the bounds test compares
                // only x and y.
                if (handlers[i].GetComponent<Collider>().bounds.Contains(point))
                {
                    currentSelectedHandler = currentDraggableHandler = handlers[i];
                    currentSelectedHandler.GetComponent<MeshRenderer>().material = handlerHighlightMat;
                    
                    RefreshTransform();
                    break;
                }

                // 检测选中线
                var lineCollider = handlers[i].GetComponent<AnimationHandlerComponent>().lineCollider;
                if (lineCollider != null)
                {
                    var origin = mouseWorldPos;
                    origin.z = Camera.main.transform.position.z;
                    // The ray starts at the main camera's depth and runs along +z. It counts only
                    // when the nearest hit is exactly this handler's segment collider.
                    if (Physics.Raycast(origin, Vector3.forward, out var hitInfo)
                        && hitInfo.collider == lineCollider)
                    {
                        currentSelectedHandler = handlers[i];
                        HandleOnLineSelect();
                        break;
                    }
                }
            }
            return;
        }

        if (currentOperation == Operation.DrawPath && currentSelectedHandler != null)
        {
            // 当画线中点击时，如果当不是第一点，就抛弃画线，使用默认直线路径
            var line = currentSelectedHandler.GetComponent<LineRenderer>();
            if (line != null && line.positionCount > 2)
            {
                ResetLineRenderer();
            }
        }
    }

    /// <summary>
    /// In None mode, a selected point follows the mouse on the z 0 plane and its two segment ends
    /// move with it. The colliders are rebaked only when the drag ends. In DrawPath mode, each even
    /// frame inserts the mouse position before the segment's final point, keeping the end pinned to
    /// the next handler. For example, [A, B] becomes [A, M1, B] and then [A, M1, M2, B].
    /// </summary>
    public void HandleOnDragInEditArea()
    {
        if (currentOperation == Operation.None && currentDraggableHandler != null)
        {
            var mouseWorldPos = CalcMouseWorldPosition();
            mouseWorldPos.z = 0;
            currentDraggableHandler.transform.position = mouseWorldPos;

            RedrawLineForMoving(mouseWorldPos);

            RefreshTransform();
            return;
        }
        
        if (currentOperation == Operation.DrawPath && currentSelectedHandler != null && Time.frameCount % 2 == 0)
        {
            var line = currentSelectedHandler.GetComponent<LineRenderer>();
            if (line != null)
            {
                var mouseWorldPos = CalcMouseWorldPosition();
                mouseWorldPos.z = 0;
                var endPosition = line.GetPosition(line.positionCount - 1);
                Vector3[] positions = new Vector3[line.positionCount];
                line.GetPositions(positions);
                List<Vector3> newPositions = positions.ToList();
                newPositions[newPositions.Count - 1] = mouseWorldPos;
                newPositions.Add(endPosition);
                line.positionCount = newPositions.Count;
                line.SetPositions(newPositions.ToArray());
            }
        }
    }

    /// <summary>
    /// Finishing a drawing stroke ends draw mode and rebakes the collider. Finishing a point drag
    /// rebakes both adjacent colliders and ends the drag.
    /// </summary>
    public void HandleOnEndDragInEditArea()
    {
        if (currentOperation == Operation.DrawPath && currentSelectedHandler != null)
        {
            ExitDraw();
            return;
        }
        
        if (currentDraggableHandler != null)
        {
            AdjustColliderForMoving();
            currentDraggableHandler = null;
        }
    }

    /// <summary>
    /// Opens the boss setup panel, with the avatar button disabled, from the edit area's avatar
    /// button.
    /// </summary>
    public void HandleOnGlobalAvatarBtnClick()
    {
        avatarBtn.interactable = false;
        OpenSetupPanel();
    }

    private void HandleOnTimelineBlockClick(AnimationHandlerComponent handlerComponent)
    {
        currentSelectedHandler = handlerComponent.gameObject;
        HandleOnLineSelect();
    }

    public void HandleOnWorldSpaceToggleChange()
    {
        // Returns while no block data has been loaded, so toggling before Open has nowhere to
        // write.
        if (animatorBlockData == null)
            return;
        animatorBlockData.useWorldSpace = worldSpaceToggle.isOn;
    }

    private void RenameHandlers()
    {
        // Names follow list order, so after a removal the remaining points are renumbered without
        // gaps.
        for (int i = 0; i < handlers.Count; i++)
        {
            handlers[i].gameObject.name = "P" + i;
        }
    }

    /// <summary>
    /// Closes every inspector child panel, returns handlers, lines and timeline blocks to their
    /// normal look, and clears the selected event tag. The remove button then acts on path points
    /// again.
    /// </summary>
    public void HideAllInspectorPanels()
    {
        for (int i = 0; i < inspectorNode.transform.childCount; i++)
        {
            inspectorNode.transform.GetChild(i).gameObject.SetActive(false);
        }

        LowlightElements();
        currentEventTag = null;
    }

    private void LowlightElements()
    {
        handlers.ForEach(obj =>
        {
            var component = obj.GetComponent<AnimationHandlerComponent>();
            if (component.timelineBlock != null)
                component.timelineBlock.GetComponent<Image>().sprite = timelineSprite;
            var line = obj.GetComponent<LineRenderer>();
            if (line != null)
            {
                line.startColor = lineNormalColor;
                line.endColor = lineNormalColor;
            }
            obj.GetComponent<MeshRenderer>().material = handlerLowlightMat;
        });
    }

    /// <summary>
    /// Maps the mouse to a world point through the line texture. The mouse is taken into edit-area
    /// local coordinates, scaled by texture pixels per rect unit, and offset by half the texture
    /// size to get a texture pixel, which the depth camera converts. For example, a 1920-wide
    /// texture on a 960-wide image gives a rate of 2. A local point (100, -50) on a 1920x1080
    /// texture becomes pixel (1160, 440). Callers set z to 0.
    /// </summary>
    public Vector3 CalcMouseWorldPosition()
    {
        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(editAreaRectTransform, Input.mousePosition, null, out localPosition);
        float rate = previewRawImage.texture.width / previewRawImage.rectTransform.sizeDelta.x;
        Vector2 position = new Vector2(localPosition.x * rate + previewRenderTexture.width / 2, localPosition.y * rate + previewRenderTexture.height / 2);
        return depthCamera.ScreenToWorldPoint(position);
    }

    /// <summary>
    /// pack all node data to List 
    /// </summary>
    private void PackData()
    {
        List<AnimationPathPoint> pathPoints = new List<AnimationPathPoint>();
        handlers.ForEach(obj =>
        {
            var componet = obj.GetComponent<AnimationHandlerComponent>();
            componet.animationPathPoint.localPosition = blockController.GetTransform().InverseTransformPoint(obj.transform.position);
            var line = obj.GetComponent<LineRenderer>();
            // Only lines with more than two positions count as drawn curves and are stored
            // block-local. A straight two-point segment stores null, which InitAsBossBlock and
            // AddPathPoint read as straight.
            if (line != null && line.positionCount > 2)
            {
                var array = new Vector3[line.positionCount];
                line.GetPositions(array);
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = blockController.GetTransform().InverseTransformPoint(array[i]);
                }
                componet.animationPathPoint.path = array;
            }
            else
            {
                componet.animationPathPoint.path = null;
            }
            componet.animationPathPoint.scale = obj.transform.localScale;
            pathPoints.Add(componet.animationPathPoint);
        });
        animatorBlockData.animationPathPoints = pathPoints;

        List<AnimationEventPoint> eventPoints = new List<AnimationEventPoint>();
        for (int i = 0; i < eventTagNode.childCount; i++)
        {
            var component = eventTagNode.GetChild(i).GetComponent<AnimationEventComponent>();
            // The inactive sample shares this parent but has no AnimationEventComponent, so it is
            // skipped.
            if (component == null) continue;
            var size = blockSample.GetComponent<RectTransform>().sizeDelta;
            // For example, a tag at x = 150 with a 100-wide sample gives 1.5 s.
            float time = component.transform.localPosition.x / size.x;
            component.animationEventPoint.time = time;
            eventPoints.Add(component.animationEventPoint);
        }
        // Events are stored in time order, whatever their order under the track node.
        animatorBlockData.eventPoints = eventPoints.OrderBy(arg => arg.time).ToList();
    }

    /// <summary>
    /// save data to block and close
    /// </summary>
    public void Save()
    {
        if (currentOperation == Operation.DrawPath)
        {
            return;
        }
        PackData();
        blockController.SaveData(animatorBlockData);

        gameObject.SetActive(false);
    }

    public void Close()
    {
        // Nothing is packed here. The block's Discard is called and hiding the panel runs the same
        // cleanup as Save.
        blockController.Discard();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// release preview, workspace and timeline objects
    /// </summary>
    private void OnDisable()
    {
        // workspace stands for a panel that was opened; returning here also keeps the first
        // disable, before any Open, from touching null cameras and workspace.
        if (workspace == null)
        {
            return;
        }
        
        PhysicsBulletSystem.RemoveAll();

        if (previewObject != null)
            HandleOnStopPreviewBtnClick();

        // Collider meshes are created at runtime and not owned by the GameObjects, so each one is
        // destroyed explicitly before the workspace goes.
        var colliders = workspace.GetComponentsInChildren<MeshCollider>();
        if (colliders != null)
        {
            foreach (var collider in colliders)
            {
                Destroy(collider.sharedMesh);
            }
        }
        
        // timeline
        handlers.ForEach(obj =>
        {
            var component = obj.GetComponent<AnimationHandlerComponent>();
            if (component.timelineBlock != null)
                Destroy(component.timelineBlock.gameObject);
        });
        for (int i = 0; i < eventTagNode.childCount; i++)
        {
            var component = eventTagNode.GetChild(i).GetComponent<AnimationEventComponent>();
            if (component != null)
            {
                Destroy(component.gameObject);
            }
        }
        
        if (previewContainer != null)
            Destroy(previewContainer);
        Destroy(workspace);
        workspace = null;
        if (previewObject != null)
            Destroy(previewObject);
        previewObject = null;
        // Cameras are created in Open together with workspace, so they exist whenever the
        // workspace check above passed.
        Destroy(previewCamera.gameObject);
        Destroy(depthCamera.gameObject);
        handlers.Clear();
        
        
        HideAllInspectorPanels();
        currentSelectedHandler = currentDraggableHandler = null;
        Canvas.ForceUpdateCanvases();
    }
    
    #region Main - Preview

    private Animator animator
    {
        get
        {
            return previewObject.GetComponentInChildren<Animator>();
        }
    }

    /// <summary>
    /// Resets the preview driver and clears spawned bullets, then hides the preview object and
    /// progress line. This is also the preview's onFinish callback.
    /// </summary>
    public void HandleOnStopPreviewBtnClick()
    {
        if (physicsItemAnimatorNPC != null)
        {
            physicsItemAnimatorNPC.Reset();
            PhysicsBulletSystem.RemoveAll();
        }
        previewObject.SetActive(false);
        progressLine.SetActive(false);
    }

    /// <summary>
    /// Packs current edits so the preview plays what is on screen. The first call builds a
    /// container at the block's position, moves the preview object onto the panel layer under it,
    /// and adds a PhysicsItemAnimatorNPC with its callbacks. Later calls reuse them. previewObject
    /// must have finished loading.
    /// </summary>
    private void Preview()
    {
        PackData(); // sync informations
        if (this.previewContainer == null)
        {
            this.previewContainer = new GameObject("PreviewGameObjectContainer");
            previewContainer.transform.position = this.blockController.GetPosition();
            previewObject.layer = LayerMask.NameToLayer("AnimPanelElements");
            previewObject.transform.parent = previewContainer.transform;
            this.physicsItemAnimatorNPC = this.previewObject.AddComponent<PhysicsItemAnimatorNPC>();
            this.physicsItemAnimatorNPC.SetStartPosition(this.blockController.GetPosition());

            // When one tween pass completes, the data is packed again and reapplied, so edits made
            // during playback take effect on the next pass.
            this.physicsItemAnimatorNPC.onTweenComplete = () =>
            {
                this.PackData();
                this.physicsItemAnimatorNPC.SetData(this.animatorBlockData);
                this.physicsItemAnimatorNPC.useWorldSpace = true;
            };
            this.physicsItemAnimatorNPC.onFinish = () =>
            {
                this.HandleOnStopPreviewBtnClick();
            };
            this.physicsItemAnimatorNPC.onUpdate = this.UpdateProgressLine;
        }

        previewObject.SetActive(true);
        this.physicsItemAnimatorNPC.SetData(this.animatorBlockData);
        this.physicsItemAnimatorNPC.useWorldSpace = true;
        physicsItemAnimatorNPC.Activate();
        progressLine.SetActive(true);
    }

    public void HandleOnPreviewBtnClick()
    {
        // Preview needs at least two points to have a segment, and does not start again while
        // already playing or while drawing.
        if ((previewObject != null && previewObject.activeSelf) || handlers.Count <= 1 || currentOperation == Operation.DrawPath)
        {
            return;
        }

        Preview();
    }

    /// <summary>
    /// update progress line position in timeline 
    /// </summary>
    /// <param name="time"></param>
    private void UpdateProgressLine(float time)
    {
        var size = blockSample.GetComponent<RectTransform>().sizeDelta;
        progressLine.transform.localPosition = new Vector3(time * size.x, progressLine.transform.localPosition.y, 1);
    }
    #endregion

    #region Main - Timeline

    [Header("Timeline")]
    public AnimationPanelTimelineView timelineView;
    public Sprite timelineSprite;
    public Sprite timelineSelSprite;
    public GameObject blockSample;
    public GameObject eventTagSample;
    public RectTransform animTrackContainer;
    public RectTransform timelineContent;
    public RectTransform actionTrackContainer;
    public GameObject progressLine;
    public GameObject tagSample;
    public Toggle loopToggle;
    public RectTransform timeRulingContainer;
    public RectTransform timeLonglineSample;
    public RectTransform timeShortlineSample;
    public RectTransform timeLabelSample;

    /// <summary>
    /// Tag whose action inspector is open; HideAllInspectorPanels sets it back to null.
    /// </summary>
    private AnimationEventComponent currentEventTag;

    /// <summary>
    /// Children of this node are the inactive tag sample plus every live event tag.
    /// </summary>
    private Transform eventTagNode
    {
        get
        {
            return eventTagSample.transform.parent;
        }
    }

    /// <summary>
    /// Children of this node are the inactive block sample plus one timeline block per segment.
    /// </summary>
    private Transform blockTrackNode
    {
        get
        {
            return blockSample.transform.parent;
        }
    }

    public void HandleOnRemovePathBtnClick()
    {
        // An open event tag takes priority, so the remove button deletes it; otherwise the
        // selected path point is removed.
        if (currentEventTag != null && currentEventTag.gameObject != null)
        {// remove EventTag
            DeleteCurrentEventTag();
            HideAllInspectorPanels();
        }
        else
        {// remove handler and line
            RemovePathPoint();
        }
    }

    public void HandleOnLoopToggleChange()
    {
        animatorBlockData.loop = loopToggle.isOn;
    }

    public void HandleOnAddPathBtnClick()
    {
        currentOperation = Operation.AddPath;
    }

    public void HandleOnAddEventBtnClick()
    {
        currentOperation = Operation.AddEvent;
    }

    /// <summary>
    /// Runs as a coroutine so sizes are read after the layout has been updated at the end of the
    /// frame.
    /// </summary>
    public void RefreshTimelineForResize()
    {
        StartCoroutine(RefreshTimelineForResizeCoroutine());
    }

    /// <summary>
    /// The timeline content and action track are matched to the animation track's laid-out width,
    /// and the ruler is rebuilt from scratch. Ticks fall every quarter of the sample width (0.25
    /// s), long ticks every second tick (0.5 s), and labels every fourth tick (whole seconds). For
    /// example, a 430-wide ruler with a 100-wide sample gives offset 25 and count ceil(17.2) = 18,
    /// so ticks 0 to 18 with labels "0.00" to "4.00".
    /// </summary>
    private IEnumerator RefreshTimelineForResizeCoroutine()
    {
        Canvas.ForceUpdateCanvases();
        yield return new WaitForEndOfFrame();

        // focus size: animTrackContainer
        var size = timelineContent.sizeDelta;
        size.x = animTrackContainer.sizeDelta.x;
        timelineContent.sizeDelta = size;
        size = actionTrackContainer.sizeDelta;
        size.x = animTrackContainer.sizeDelta.x;
        actionTrackContainer.sizeDelta = size;

        // reset ruling
        // hide
        for (int i = 0; i < timeRulingContainer.childCount; i++)
        {
            // Only active children are destroyed, so the three inactive samples survive each
            // rebuild.
            if (timeRulingContainer.transform.GetChild(i).gameObject.activeSelf)
            {
                Destroy((timeRulingContainer.transform.GetChild(i).gameObject));
            }
        }

        // set by x, 0.25s
        var offset = blockSample.GetComponent<RectTransform>().sizeDelta.x / 4;
        int count = Mathf.CeilToInt(timeRulingContainer.rect.width / offset);

        // 生成刻度
        for (int i = 0; i <= count; i++)
        {
            RectTransform lineTransform;
            if (i % 2 == 0)
            {// long line
                lineTransform = Instantiate(timeLonglineSample);
            }
            else
            {// short line
                lineTransform = Instantiate(timeShortlineSample);
            }

            var pos = new Vector2(i * offset, 0);

            lineTransform.gameObject.SetActive(true);
            lineTransform.SetParent(timeRulingContainer.transform);
            lineTransform.anchoredPosition = pos;

            if (i % 4 == 0)
            {
                // time label
                var labelTransform = Instantiate(timeLabelSample);
                labelTransform.gameObject.SetActive(true);
                labelTransform.SetParent(timeRulingContainer.transform);
                labelTransform.anchoredPosition = pos;
                // i / 4 is integer division, so labels are whole seconds such as "1.00" and
                // "2.00".
                labelTransform.GetComponent<Text>().text = (i / 4).ToString("0.00");
            }
        }
    }

    /// <summary>
    /// event track's clock callback (UI)
    /// </summary>
    /// <param name="clickArea"></param>
    public void HandleOnClickOnEventTrack(RectTransform clickArea)
    {
        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(clickArea, Input.mousePosition, null, out localPosition);

        // 添加事件点
        if (currentOperation == Operation.AddEvent)
        {
            AddEventTag(localPosition.x);
        }
    }

    /// <summary>
    /// edit area node node callback (UI)
    /// </summary>
    /// <param name="eventTag"></param>
    private void HandleOnEventTagClick(GameObject eventTag)
    {
        HideAllInspectorPanels();
        currentOperation = Operation.None;
        currentEventTag = eventTag.GetComponent<AnimationEventComponent>();
        
        if (currentEventTag.animationEventPoint.actionType == AnimationPanelActionType.Animation)
        {
            PrepareStateDropdownList();
            var actionData = currentEventTag.animationEventPoint.actionData;
            // A new Animation event takes the first state in the list, which needs the boss config
            // to have at least one setting item. A stored name selects its option by matching
            // text.
            if (string.IsNullOrEmpty(actionData.stateName))
            {
                actionData.stateName = stateListDropdown.options[0].text;
                stateListDropdown.value = 0;
            }
            else
            {
                int index = stateListDropdown.options.FindIndex(obj => obj.text == actionData.stateName);
                stateListDropdown.value = index; // title
            }

            loopCountInputField.text = actionData.playCount.ToString();
            isStateLoop.isOn = actionData.isLoop;
            ignoreUIEvent = true;
            actionListDropdown.value = 0;
            actionAnimationContent.SetActive(true);
            actionGunContent.SetActive(false);
            currentEventTag.GetComponentInChildren<Text>().text = actionData.stateName;
        }
        else if (currentEventTag.animationEventPoint.actionType == AnimationPanelActionType.Shoot)
        {
            ignoreUIEvent = true;
            actionListDropdown.value = 1;
            actionAnimationContent.SetActive(false);
            actionGunContent.SetActive(true);
            currentEventTag.GetComponentInChildren<Text>().text = "发射器";
        }

        ignoreUIEvent = false;
        
        actionPanel.SetActive(true); // show Inspector
    }

    /// <summary>
    /// delete target node
    /// </summary>
    /// <param name="target"></param>
    private void DeleteTimelineBlock(GameObject target)
    {
        var removedWidth = target.GetComponent<RectTransform>().sizeDelta.x;
        for (int i = 0; i < eventTagNode.childCount; i++)
        {
            var component = eventTagNode.GetChild(i).GetComponent<AnimationEventComponent>();
            if (component != null)
            {
                // 将 EventTag 也一并删除
                if (component.connectedTimelineBlock == target)
                {
                    Destroy(component.gameObject);
                }
                else if (component.connectedTimelineBlock != null && component.connectedTimelineBlock.transform.position.x > target.transform.position.x)
                {
                    var offset = component.GetComponent<RectTransform>().anchoredPosition;
                    offset.x -= removedWidth;
                    component.GetComponent<RectTransform>().anchoredPosition = offset;
                }
            }
        }

        Destroy(target);
    }

    /// <summary>
    /// Clones a tag at the given x on a fixed row (y 20), wires its button to open the inspector,
    /// and binds it to the timeline block under it. Stored data only sets the label. A new tag
    /// opens its inspector at once, which also gives it a default state.
    /// </summary>
    private void AddEventTag(float xOffset, AnimationEventPoint animationEventPoint = null)
    {
        var eventTag = Instantiate(eventTagSample);
        eventTag.transform.SetParent(eventTagSample.transform.parent);
        eventTag.transform.localScale = Vector3.one;
        eventTag.SetActive(true);
        var pos = eventTag.transform.localPosition;
        pos.x = xOffset;
        pos.y = 20;
        eventTag.transform.localPosition = pos;
        currentEventTag = eventTag.AddComponent<AnimationEventComponent>();
        
        // 关联Inspector的UI操作
        currentEventTag.GetComponentInChildren<Button>().onClick.AddListener(() => HandleOnEventTagClick(eventTag));

        if (animationEventPoint != null)
        {// 使用存储数据
            currentEventTag.animationEventPoint = animationEventPoint;
            if (currentEventTag.animationEventPoint.actionType == AnimationPanelActionType.Animation)
            {
                currentEventTag.GetComponentInChildren<Text>().text = animationEventPoint.actionData.stateName;
            }
            else
            {
                currentEventTag.GetComponentInChildren<Text>().text = "发射器";
            }
        }
        else
        {// 默认不唤起面板，应由操作函数唤起面板

            HandleOnEventTagClick(eventTag);
        }

        // Binding happens after the tag is placed, because the test uses the tag's world position.
        RelateEventTagWithBlock(eventTag);
    }

    private void DeleteCurrentEventTag()
    {
        Destroy(currentEventTag.gameObject);
    }

    /// <summary>
    /// Binds the tag to the active timeline block whose rect contains the tag's position in that
    /// block's space, with y replaced so effectively only x decides. A later match overwrites an
    /// earlier one. If no block matches, the current binding is left as it was.
    /// </summary>
    private void RelateEventTagWithBlock(GameObject eventTag)
    {
        for (int i = 0; i < blockTrackNode.childCount; i++)
        {
            if (blockTrackNode.GetChild(i).gameObject.activeSelf)
            {
                RectTransform block = blockTrackNode.GetChild(i).GetComponent<RectTransform>();
                Vector3 globalPos = eventTag.transform.position;
                Vector3 localPos = block.transform.InverseTransformPoint(globalPos);
                localPos.y = block.transform.localPosition.y;
                if (block.rect.Contains(localPos))
                {
                    eventTag.GetComponent<AnimationEventComponent>().connectedTimelineBlock = block.gameObject;
                }
            }
        }
    }

    /// <summary>
    /// this for new path point
    /// </summary>
    /// <param name="handlerComponent"></param>
    private void InitTimelineBlockForSizing(AnimationHandlerComponent handlerComponent)
    {
        handlerComponent.timelineBlock.GetComponentInChildren<Text>().text = handlerComponent.animationPathPoint.duration.ToString("0.00") + "s"; // label
        var size = blockSample.GetComponent<RectTransform>().sizeDelta;
        size.x = size.x / 1f * handlerComponent.animationPathPoint.duration; // size
        handlerComponent.timelineBlock.GetComponent<RectTransform>().sizeDelta = size;

        Canvas.ForceUpdateCanvases();
        RefreshTimelineForResize();
    }

    /// <summary>
    /// Applies a new duration to the selected segment's block. Tags inside that block keep their
    /// relative position by scaling their offset from the block by scaleRatio. Tags on later blocks
    /// shift by the width change. For example, going from 1 s to 2 s with a 100-wide sample adds
    /// 100 to later tags, and a tag 30 into the block moves to 60.
    /// </summary>
    private void ResizeTimelineBlock(AnimationHandlerComponent handlerComponent, float scaleRatio)
    {
        handlerComponent.timelineBlock.GetComponentInChildren<Text>().text = handlerComponent.animationPathPoint.duration.ToString("0.00") + "s"; // label
        var size = blockSample.GetComponent<RectTransform>().sizeDelta;
        size.x = size.x / 1f * handlerComponent.animationPathPoint.duration; // size
        var currentSize = handlerComponent.timelineBlock.GetComponent<RectTransform>().sizeDelta;

        // 被影响的event tag, 流程上需要放在 RefreshTimelineForResize 之前
        for (int i = 0; i < eventTagNode.childCount; i++)
        {
            var component = eventTagNode.GetChild(i).GetComponent<AnimationEventComponent>();
            if (component != null)
            {
                // The comparison uses the selected handler's block. The only caller passes that
                // same handler's component, so both refer to the same block.
                if (component.connectedTimelineBlock == currentSelectedHandler.GetComponent<AnimationHandlerComponent>().timelineBlock)
                {
                    // 直接改变此event的x
                    var localOffsetPos = currentSelectedHandler.GetComponent<AnimationHandlerComponent>().timelineBlock.transform.InverseTransformPoint(component.transform.position);
                    localOffsetPos.x *= scaleRatio;
                    var worldPos = currentSelectedHandler.GetComponent<AnimationHandlerComponent>().timelineBlock.transform.TransformPoint(localOffsetPos);
                    component.transform.position = worldPos;
                }
                else if (component.connectedTimelineBlock != null && component.connectedTimelineBlock.transform.position.x > currentSelectedHandler.GetComponent<AnimationHandlerComponent>().timelineBlock.transform.position.x)
                {
                    var offset = component.GetComponent<RectTransform>().anchoredPosition;
                    offset.x += size.x - currentSize.x;
                    component.GetComponent<RectTransform>().anchoredPosition = offset;
                }
            }
        }

        handlerComponent.timelineBlock.GetComponent<RectTransform>().sizeDelta = size;

        Canvas.ForceUpdateCanvases();
        RefreshTimelineForResize();
    }

    /// <summary>
    /// link position to tag
    /// </summary>
    /// <param name="data"></param>
    public void HandleOnDragEventTag(BaseEventData data)
    {
        var x = (data as PointerEventData).delta.x;
        var pos = data.selectedObject.transform.parent.GetComponent<RectTransform>().position;
        pos.x += x;

        data.selectedObject.transform.parent.GetComponent<RectTransform>().position = pos;
        var anchor = data.selectedObject.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        anchor.x = Mathf.Clamp(anchor.x, 0, timelineContent.GetComponent<RectTransform>().rect.size.x);
        data.selectedObject.transform.parent.GetComponent<RectTransform>().anchoredPosition = anchor;
    }

    public void HandleOnEndDragEventTag(BaseEventData data)
    {
        // Rebinds the tag to whichever block it was dropped over, so later resizes and deletions
        // move it correctly.
        RelateEventTagWithBlock(data.selectedObject.transform.parent.gameObject);
    }

    public void HandleOnBeginDragInActionTrack(BaseEventData data)
    {
        timelineView.OnBeginDrag(data as PointerEventData);
    }

    public void HandleOnDragInActionTrack(BaseEventData data)
    {
        timelineView.OnDrag(data as PointerEventData);
    }

    public void HandleOnEndDragInActionTrack(BaseEventData data)
    {
        timelineView.OnEndDrag(data as PointerEventData);
    }

    /// <summary>
    /// An open segment inspector counts as a selected line, which RemovePathPoint refuses to act
    /// on.
    /// </summary>
    private bool isLineSelected
    {
        get
        {
            return trackPanel.activeSelf;
        }
    }
    #endregion

    #region Main - Transf

    [Header("Track")]
    public GameObject trackPanel;
    public InputField spanInputField;
    public Toggle drawToggle;

    /// <summary>
    /// Only the switch into draw mode is handled here. ExitDraw turns the toggle off and restores
    /// the colour, and that change does nothing in this handler.
    /// </summary>
    public void HandleOnDrawToggleChange()
    {
        if (drawToggle.isOn)
        {
            currentOperation = Operation.DrawPath;
            drawToggle.GetComponentInChildren<Image>().color = Color.yellow;
        }
    }

    /// <summary>
    /// Leaves draw mode and restores the toggle's colour. The drawn segment's collider is rebaked
    /// by routing the selected handler through currentDraggableHandler, which
    /// AdjustColliderForMoving reads.
    /// </summary>
    private void ExitDraw()
    {
        drawToggle.isOn = false;
        currentOperation = Operation.None;
        drawToggle.GetComponentInChildren<Image>().color = new Color(95f / 255, 159f / 255, 219f / 255);

        // 手动调整线路碰撞体
        currentDraggableHandler = currentSelectedHandler;
        AdjustColliderForMoving();
        currentDraggableHandler = null;
    }

    /// <summary>
    /// Clears the stored curve, straightens the line, and rebakes the collider. The selected
    /// handler must be a segment start with a LineRenderer.
    /// </summary>
    public void HandleOnClearPathClick()
    {
        currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.path = null;
        ResetLineRenderer();
        
        // 手动调整线路碰撞体
        currentDraggableHandler = currentSelectedHandler;
        AdjustColliderForMoving();
        currentDraggableHandler = null;
    }

    /// <summary>
    /// Opens the segment inspector with its duration and highlights its timeline block and line.
    /// Callers pass only handlers found through a segment collider or a timeline block, so the
    /// handler owns a line.
    /// </summary>
    public void HandleOnLineSelect()
    {
        HideAllInspectorPanels();
        trackPanel.SetActive(true);

        var duration = currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.duration;
        spanInputField.text = duration.ToString("0.00");
        currentSelectedHandler.GetComponent<AnimationHandlerComponent>().timelineBlock.GetComponent<Image>().sprite = timelineSelSprite;
        // 颜色变化
        var line = currentSelectedHandler.GetComponent<LineRenderer>();
        line.startColor = lineHighlightColor;
        line.endColor = lineHighlightColor;
    }

    public void HandleOnSpanInputFieldEndEdit()
    {
        if (currentSelectedHandler == null) return;
        // Durations are clamped to 0.1 to 10 s, so "25" becomes 10.00. Text that is not a number
        // makes float.Parse throw.
        float duration = Mathf.Clamp(float.Parse(spanInputField.text), 0.1f, 10f);
        spanInputField.text = duration.ToString("0.00");
        var handlerComponent = currentSelectedHandler.GetComponent<AnimationHandlerComponent>();
        // The ratio is computed from the old duration before it is overwritten. For example, going
        // from 2 to 3 s gives 1.5, which ResizeTimelineBlock uses to move tags inside the block.
        float scaleRatio = duration / handlerComponent.animationPathPoint.duration; // old duration value in component
        handlerComponent.animationPathPoint.duration = duration;
        ResizeTimelineBlock(handlerComponent, scaleRatio);
    }
    #endregion
    
    #region Main - Transf

    [Header("Transform")]
    public GameObject transformPanel;
    public InputField pxInputField;
    public InputField pyInputField;
    public Slider scaleSlider;
    public InputField scaleInputField;
    public InputField rotationInputField;
    public Toggle flipX;
    public Toggle flipY;
    

    /// <summary>
    /// Fills the transform panel from the selected point. Position is shown relative to the block
    /// transform, the same space PackData stores. The slider is set under ignoreUIEvent so its
    /// change callback does not rescale the handler. The flip toggles reflect stored scale signs of
    /// -1.
    /// </summary>
    public void RefreshTransform()
    {
        if (currentSelectedHandler != null)
        {
            var pos = blockController.GetTransform().InverseTransformPoint(currentSelectedHandler.transform.position);
            pxInputField.text = pos.x.ToString("0.00");
            pyInputField.text = pos.y.ToString("0.00");
            ignoreUIEvent = true;
            scaleSlider.value = currentSelectedHandler.transform.localScale.x;
            scaleInputField.text = scaleSlider.value.ToString("0.00");
            ignoreUIEvent = false;
            rotationInputField.text = currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.angle.ToString();

            transformPanel.SetActive(true);
            
            flipX.isOn = currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.scaleX == -1;
            flipY.isOn = currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.scaleY == -1;
        }
    }

    public void HandleOnFlipXToggleChange()
    {
        // The flip is stored only as a sign in the path point data; the handler cube itself is not
        // mirrored.
        currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.scaleX = flipX.isOn ? -1 : 1;
    }

    public void HandleOnFlipYToggleChange()
    {
        currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.scaleY = flipY.isOn ? -1 : 1;
    }

    /// <summary>
    /// Takes a block-local position clamped to plus or minus 99.99, moves the point there in world
    /// space, then redraws and rebakes both adjacent segments through the temporary draggable
    /// handler.
    /// </summary>
    public void HandleOnPositionInputFieldEndEdit()
    {
        if (currentSelectedHandler != null)
        {
            float x = Mathf.Clamp(float.Parse(pxInputField.text), -99.99f, 99.99f);
            float y = Mathf.Clamp(float.Parse(pyInputField.text), -99.99f, 99.99f);
            pxInputField.text = x.ToString("0.00");
            pyInputField.text = y.ToString("0.00");

            Vector3 worldPosition = blockController.GetTransform().TransformPoint(new Vector3(x, y, 0));

            currentSelectedHandler.transform.position = worldPosition;
            currentDraggableHandler = currentSelectedHandler;
            RedrawLineForMoving(currentDraggableHandler.transform.position);
            AdjustColliderForMoving();
            currentDraggableHandler = null;
        }
    }

    public void HandleOnScaleSliderChange()
    {
        if (currentSelectedHandler != null && ignoreUIEvent == false)
        {
            float scale = scaleSlider.value;
            // Scale is uniform in x and y, with z kept at 1 as for every handler.
            currentSelectedHandler.transform.localScale = new Vector3(scale, scale, 1);
            scaleInputField.text = scale.ToString("0.00");
        }
    }

    public void HandleOnScaleInputFieldEndEdit()
    {
        if (currentSelectedHandler != null)
        {
            // The flag keeps the slider callback from applying the scale a second time. The text
            // is rewritten from the slider's value with two decimals.
            ignoreUIEvent = true;
            float scale = float.Parse(scaleInputField.text);
            scaleSlider.value = scale;
            scaleInputField.text = scaleSlider.value.ToString("0.00");
            currentSelectedHandler.transform.localScale = new Vector3(scale, scale, 1);
            ignoreUIEvent = false;
        }
    }

    public void HandleOnRotationEndEdit()
    {
        if (currentSelectedHandler != null)
        {
            // The angle is clamped to plus or minus 65535, shown as whole degrees, and stored as
            // entered. It is applied negated about z, the convention InitAsBossBlock uses when
            // restoring.
            float angle = Mathf.Clamp(float.Parse(rotationInputField.text), -65535f, 65535f);
            rotationInputField.text = angle.ToString("0");
            currentSelectedHandler.GetComponent<AnimationHandlerComponent>().animationPathPoint.angle = angle;
            currentSelectedHandler.transform.localEulerAngles = new Vector3(0, 0, -angle);
        }
    }
    #endregion
}
