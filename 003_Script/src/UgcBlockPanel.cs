/*
 * Runs an editor panel for one user-built block: a second camera renders the block into a square
 * texture shown inside a scroll view, and the user places shapes from a palette, selects them by
 * click or drag box, and edits position, scale, angle, colour, blink timing, spin speed and draw
 * order. SetObjectData starts a session by resetting the selection, building the preview camera,
 * grid and selection box, and asking the block for 2D colliders. Update then reads mouse and
 * keyboard every frame, turning clicks into preview-world points that are hit-tested against those
 * colliders. While code writes values into sliders, dropdowns and fields it raises
 * isRefreshingInspector, so the change handlers return early instead of writing the same values
 * back into the block. Saving or closing lets the block keep or discard the edits, and OnDisable
 * destroys what CreatePreview built and restores the stage grid visibility.
 */
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic.UgcBlock;
using Script.Manager.Storage;
using Script.Module.Storage.UserStorage;
using Script.Module.System;
using Script.UILogic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UgcCore.StageCore.Gizmos;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class UgcBlockPanel : EditCommonPanel
{
    /// <summary>
    /// Blocks fully covered by the drag box, kept in step by UpdateMultiSelectArea together with
    /// their outlines. It is emptied by OnNoBlockSelected and OnDisable, and HandleOnClick reads it
    /// to tell whether a press landed on the current group.
    /// </summary>
    public List<BlockComponent> multiSelectedBlockComponents = new List<BlockComponent>();

    /// <summary>
    /// True while the colour picker is open; HandleOnClick ignores presses in the preview area
    /// during that time, so picking a colour cannot change the selection.
    /// </summary>
    private bool isColorPickerOpened;

    /// <summary>
    /// Set in OnInited, so it refers to the most recently initialised panel.
    /// </summary>
    public static UgcBlockPanel instance;

    [Header("Utility")]
    public ScrollRect previewScrollRect;
    /// <summary>
    /// Displays renderTexture; SetNativeSize in OnInited gives it the same square size as the
    /// scroll content.
    /// </summary>
    public RawImage previewRawImage;
    public Button graphButtonSample;
    public Text zoomingText;
    /// <summary>
    /// One picker is shared by colour A and colour B; whichever handler opened it last owns its
    /// change listener.
    /// </summary>
    public ColorPicker colorPicker;

    [Header("Transform")]
    public GameObject transformPanel;
    /// <summary>
    /// The min and max of each transform slider also bound what the input fields accept, because
    /// the end-edit handlers clamp parsed text to the slider range.
    /// </summary>
    public Slider pxSlider;
    public Slider pySlider;
    public Slider sxSlider;
    public Slider sySlider;
    /// <summary>
    /// Holds the block's z angle in degrees, unlike rotateSlider, which holds the spin speed stored
    /// in rotateComponentData.
    /// </summary>
    public Slider rotationSlider;
    public InputField pxInputField;
    public InputField pyInputField;
    public InputField sxInputField;
    public InputField syInputField;
    public InputField rotationInputField;

    [Header("Color")]
    public GameObject colorPanel;
    public Dropdown colorModeDropdown;
    public Image colorA;
    public Image colorB;
    public Slider baSlider;
    public Slider bbSlider;
    public InputField baInputField;
    public InputField bbInputField;
    public GameObject singleColorPanel;
    public GameObject multiColorPanel;
    public Dropdown blinkModeDropdown;
    public GameObject blinkPanel;
    public GameObject blinkFollowCharacterPanel;
    public GameObject blinkFixedTimePanel;
    public Image colorPickerOriginalColor;
    public Image colorPickerPreview;

    [Header("BlinkFollowCharacterPanel")]
    public InputField charBlinkDurationInputField;
    public InputField charBlinkXOffsetInputField;

    [Header("BlinkFixedTimePanel")]
    public InputField ftBlinkDurationInputField;
    public InputField ftBlinkIntervalInputField;
    public InputField ftBlinkStartDelayInputField;

    [Header("Rotate")]
    public GameObject rotatePanel;
    public Slider rotateSlider;
    public InputField rotateInputField;

    [Header("Toolbar")]
    public GameObject layerOrderPanel;
    public Button zOrderAddBtn;
    public Button zOrderMinusBtn;
    public Text zOrderText;
    public GameObject showGridBtn;
    public GameObject alignBtn;
    /// <summary>
    /// Tooltip object that Update moves to follow the mouse; HandleOnShowTips fills in its text.
    /// </summary>
    public GameObject tips;
    [HideInInspector]
    public Button currentSelectedButton; //当前选中按钮
    /// <summary>
    /// Written only by HandleOnClick: it becomes true when a press lands inside a member of
    /// multiSelectedBlockComponents.
    /// </summary>
    public bool isMultiSelected;

    private RenderTexture renderTexture;
    private Camera previewCamera;
    private BlockComponent currentSelectedBlockComponent; //当前选中层对象
    /// <summary>
    /// The object that follows the drag, set when a shape is placed or picked and cleared on
    /// mouse-up; other code reads it through GetCurrentDraggbleObject.
    /// </summary>
    private GameObject currentDraggbleObject;
    private UgcBlock blockController; //当前关卡组件数据
    /// <summary>
    /// Zoom factor between 0.5 and 2 in steps of 0.1, with 1 shown as 100%; a larger value gives a
    /// smaller preview orthographic size and so a closer view.
    /// </summary>
    private float orthographicScale = 1;
    private bool isInited; //只初始化第一次
    /// <summary>
    /// Raised while code pushes block data into the UI. Setting a slider or dropdown value raises
    /// its change event, and the handlers check this flag so they do not write partial or
    /// reformatted values back.
    /// </summary>
    private bool isRefreshingInspector; //当前在刷新检视面板
    private OutlineManager outlineManager;
    /// <summary>
    /// Height divided by width of the canvas reference resolution. Because the preview texture is
    /// square (width by width), the camera size is divided by this ratio so the preview covers the
    /// full width of the play view.
    /// </summary>
    private float hwScale;
    /// <summary>
    /// Quad parented to the preview camera; toggled by the grid button and the L key, and destroyed
    /// along with the camera.
    /// </summary>
    private GameObject grid;
    /// <summary>
    /// Drag-box quad whose mesh is shifted so its pivot is the bottom-left corner; a zero scale
    /// hides it.
    /// </summary>
    private GameObject multiSelectObject;
    /// <summary>
    /// When true, HandleOnEndDrag rounds the dragged object's local x and y to whole units.
    /// </summary>
    private bool alignGrid; //网格对齐
    /// <summary>
    /// Repeat coroutine for a held arrow or bracket key. While it is non-null, new key presses are
    /// ignored; it is stopped on key release and in OnDisable.
    /// </summary>
    private Coroutine keyCounterRoutine;
    /// <summary>
    /// Raised by HandleOnTransformInputFieldEndEdit while it sets the sliders one after another, so
    /// the slider handler does not rewrite all five fields from half-updated sliders.
    /// </summary>
    private bool isInputFieldEditing;

    public void HandleOnColorAClick()
    {
        isColorPickerOpened = true;
        colorPicker.gameObject.SetActive(true);
        // The picker starts at the block's stored colour A, and both swatches begin at that
        // colour; the original swatch keeps it for comparison while the preview swatch follows
        // changes.
        colorPicker.CurrentColor = currentSelectedBlockComponent.blockData.colorComponentData.colorA;
        colorPickerOriginalColor.color = colorPickerPreview.color = colorPicker.CurrentColor;
        // The listener writes to whichever component is selected when the colour changes, not when
        // the picker opened; HandleOnColorPickerClose removes all listeners, and each opening
        // clears any listener left from an earlier opening.
        colorPicker.onValueChanged.RemoveAllListeners();
        colorPicker.onValueChanged.AddListener((_color) =>
        {
            colorA.color = _color;
            colorPickerPreview.color = _color;
            currentSelectedBlockComponent.blockData.colorComponentData.colorA = _color;
            // Colour A is also pushed into the block's MaterialPropertyBlock as _Color and
            // reapplied to the MeshRenderer, so the shape shows the new colour at once.
            currentSelectedBlockComponent.materialPropertyBlock.SetColor("_Color", _color);
            currentSelectedBlockComponent.GetComponent<MeshRenderer>().SetPropertyBlock(currentSelectedBlockComponent.materialPropertyBlock);
        });
    }

    public void HandleOnColorBClick()
    {
        isColorPickerOpened = true;
        colorPicker.gameObject.SetActive(true);
        // Same flow as colour A; the listener stores colour B in the block data and updates the
        // swatches, and it does not touch the renderer.
        colorPicker.CurrentColor = currentSelectedBlockComponent.blockData.colorComponentData.colorB;
        colorPickerOriginalColor.color = colorPickerPreview.color = colorPicker.CurrentColor;
        colorPicker.onValueChanged.RemoveAllListeners();
        colorPicker.onValueChanged.AddListener((_color) =>
        {
            colorB.color = _color;
            colorPickerPreview.color = _color;
            currentSelectedBlockComponent.blockData.colorComponentData.colorB = _color;
        });
    }

    public void HandleOnColorPickerClose()
    {
        // Removing the listeners stops later picker changes from writing into whichever block is
        // selected by then.
        colorPicker.gameObject.SetActive(false);
        colorPicker.onValueChanged.RemoveAllListeners();
        isColorPickerOpened = false;
    }

    public void HandleOnColorModeChanged()
    {
        // RefreshColorGUI sets this dropdown, which raises the event; during that refresh it calls
        // UpdateColorPanel itself, so returning here skips only the write-back.
        if (isRefreshingInspector)
        {
            return;
        }

        // Casts the dropdown index directly to ColorMode, so the dropdown options must be listed
        // in the enum's order.
        currentSelectedBlockComponent.blockData.colorComponentData.colorMode = (ColorMode)colorModeDropdown.value;
        UpdateColorPanel();
        // The panels shown or hidden change the inspector's height, so layout is rebuilt
        // immediately.
        RebuildLayout();
    }

    public void HandleOnBlinkModeChanged()
    {
        if (isRefreshingInspector)
        {
            return;
        }

        // Same index-to-enum cast as the colour mode: the option order must follow BlinkMode.
        currentSelectedBlockComponent.blockData.blinkComponentData.blinkMode = (BlinkMode)blinkModeDropdown.value;
        UpdateBlinkPanel();
        RebuildLayout();
    }

    private void UpdateColorPanel()
    {
        // Hides all three panels first, then shows those that fit the mode; any mode other than
        // SingleColor or MultiColor leaves all three hidden, including the blink panel.
        singleColorPanel.SetActive(false);
        multiColorPanel.SetActive(false);
        blinkPanel.SetActive(false);

        if (colorModeDropdown.value == (int)ColorMode.SingleColor)
        {
            singleColorPanel.SetActive(true);
            blinkPanel.SetActive(true);
        }
        else if (colorModeDropdown.value == (int)ColorMode.MultiColor)
        {
            multiColorPanel.SetActive(true);
            blinkPanel.SetActive(true);
        }
    }

    private void UpdateBlinkPanel()
    {
        // Character shows the follow-character fields and FixedTime shows the timed fields; any
        // other blink mode shows neither.
        blinkFollowCharacterPanel.SetActive(false);
        blinkFixedTimePanel.SetActive(false);

        if (blinkModeDropdown.value == (int)BlinkMode.Character)
        {
            blinkFollowCharacterPanel.SetActive(true);
        }
        else if (blinkModeDropdown.value == (int)BlinkMode.FixedTime)
        {
            blinkFixedTimePanel.SetActive(true);
        }
    }

    public void HandleOnBrightnessInputFieldEndEdit()
    {
        if (isRefreshingInspector)
        {
            return;
        }

        // Unparsable text becomes 0 through ParseValue and is then clamped, so typing "abc" with a
        // slider range of 0.5 to 2 stores 0.5.
        baSlider.value = Mathf.Clamp(ParseValue(baInputField.text), baSlider.minValue, baSlider.maxValue);
        bbSlider.value = Mathf.Clamp(ParseValue(bbInputField.text), bbSlider.minValue, bbSlider.maxValue);

        currentSelectedBlockComponent.blockData.colorComponentData.brightnessA = baSlider.value;
        currentSelectedBlockComponent.blockData.colorComponentData.brightnessB = bbSlider.value;
    }

    public void HandleOnBrightnessSliderValueChanged(bool ignoreException = false)
    {
        // RefreshColorGUI passes true so the formatted text is filled in while
        // isRefreshingInspector is set; in that case the values written back are the ones just
        // loaded from the data.
        if (isRefreshingInspector && !ignoreException)
        {
            return;
        }

        baInputField.text = baSlider.value.ToString("0.00");
        bbInputField.text = bbSlider.value.ToString("0.00");

        currentSelectedBlockComponent.blockData.colorComponentData.brightnessA = baSlider.value;
        currentSelectedBlockComponent.blockData.colorComponentData.brightnessB = bbSlider.value;
    }

    /// <summary>
    /// Has no refresh guard: it reads all five blink fields, clamps them, rewrites them as
    /// two-decimal text and stores every value. For example, "7" in the fixed-time duration becomes
    /// 5 and shows as "5.00", and "-9" in the x offset becomes -5.
    /// </summary>
    public void HandleOnBlinkPanelValuesChange()
    {
        float charBlinkDuration = Mathf.Clamp(ParseValue(charBlinkDurationInputField.text), 0, 5);
        float charBlinkXOffset = Mathf.Clamp(ParseValue(charBlinkXOffsetInputField.text), -5, 5);

        float ftBlinkDuration = Mathf.Clamp(ParseValue(ftBlinkDurationInputField.text), 0, 5);
        float ftBlinkInterval = Mathf.Clamp(ParseValue(ftBlinkIntervalInputField.text), 0, 5);
        float ftBlinkStartDelay = Mathf.Clamp(ParseValue(ftBlinkStartDelayInputField.text), 0, 5);

        charBlinkDurationInputField.text = charBlinkDuration.ToString("0.00");
        charBlinkXOffsetInputField.text = charBlinkXOffset.ToString("0.00");

        ftBlinkDurationInputField.text = ftBlinkDuration.ToString("0.00");
        ftBlinkIntervalInputField.text = ftBlinkInterval.ToString("0.00");
        ftBlinkStartDelayInputField.text = ftBlinkStartDelay.ToString("0.00");

        // The interval field maps to blinkDelay and the start-delay field maps to
        // blinkStartOffset, so the field names and data names differ.
        currentSelectedBlockComponent.blockData.blinkComponentData.blinkDelay = ftBlinkInterval;
        currentSelectedBlockComponent.blockData.blinkComponentData.blinkDuration = ftBlinkDuration;
        currentSelectedBlockComponent.blockData.blinkComponentData.blinkStartOffset = ftBlinkStartDelay;

        currentSelectedBlockComponent.blockData.blinkComponentData.collideXOffset = charBlinkXOffset;
        currentSelectedBlockComponent.blockData.blinkComponentData.collideBlinkDuration = charBlinkDuration;
    }

    private float orthographicSize
    {
        // Read afresh on each use, so every zoom step and each new preview camera is based on the
        // play camera's current size.
        get { return GameManager.GetInstance().GetModule<Script.Module.View.ViewModule>().GetPlayCameraSize(); }
    }

    protected override void OnInited()
    {
        base.OnInited();
        instance = this;

        // The template button stays hidden; GenreateGraphsForFirstRun clones it for each palette
        // entry.
        graphButtonSample.gameObject.SetActive(false);

        // Created once per panel instance and reused across edit sessions; OnDisable destroys the
        // camera but keeps this texture.
        if (renderTexture == null)
        {
            Vector2 resolution = GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution;
            // The texture is square at the reference width with a 24-bit depth buffer, and the
            // scroll content gets the same size, so one texture pixel matches one content unit.
            renderTexture = new RenderTexture((int)resolution.x, (int)resolution.x, 24, RenderTextureFormat.ARGB32);
            previewScrollRect.content.sizeDelta = new Vector2((int)resolution.x, (int)resolution.x);
            previewRawImage.texture = renderTexture;
            previewRawImage.SetNativeSize();
            // For a 1920 by 1080 reference resolution this is 0.5625.
            hwScale = resolution.y / resolution.x;
        }
    }

    public override void SetObjectData(IPanelEditableObject objectEditable)
    {
        base.SetObjectData(objectEditable);
        // Requires _editData to be a UgcBlockEditData: for any other type the as-cast gives null
        // and reading RefBlock throws.
        var block = (_editData as UgcBlockEditData).RefBlock;
        //跟绘时初始化数据
        OnNoBlockSelected();
        colorPicker.gameObject.SetActive(false);
        isColorPickerOpened = false;
        tips.SetActive(false); ;
        gameObject.transform.SetAsLastSibling();
        previewScrollRect.normalizedPosition = Vector2.one * 0.5f; //默认显示预览区域中心
        blockController = block;
        // Must come before UpdateShowGridBtnColor below, which reads the grid that CreatePreview
        // creates.
        CreatePreview(block.GetPosition()); //用于放置多个角色预览的相机 
        blockController.Generate2DColliders(); //生成碰撞体
        if (!isInited)
        {
            // The palette buttons survive between sessions, so they are built only on the first
            // session.
            GenreateGraphsForFirstRun();
            isInited = true;
        }
        // Hides the stage reference grid while editing; OnDisable restores it from the saved user
        // setting.
        _gameApplication.AppStage.GetGizmos<StageGizmosRefGrid>().SetRefGridVisible(false);
        UpdateAlignBtnColor();
        UpdateShowGridBtnColor();
    }

    private void GenreateGraphsForFirstRun()
    {
        // Each sprite gets a clone of the template button named after it, with the sprite shown on
        // its Symbol child. HandleOnClick later reads that sprite's name to choose which shape to
        // add.
        UgcBlock.GetSpriteList().ForEach((obj) =>
        {
            var buttonGameObject = Instantiate(graphButtonSample.gameObject);
            buttonGameObject.name = obj.name;
            buttonGameObject.transform.SetParent(graphButtonSample.transform.parent.transform, false);
            buttonGameObject.SetActive(true);
            buttonGameObject.transform.Find("Symbol").GetComponent<Image>().sprite = obj;
            Button btn = buttonGameObject.GetComponent<Button>();
            // The lambda captures btn from the same iteration, so each button passes itself to
            // HandleOnGraphButtonClick.
            btn.onClick.AddListener(() => { HandleOnGraphButtonClick(btn); });
        });
    }

    #region 检视窗口刷新

    public void RefreshInspectorByCurrentSelectedBlockComponent()
    {
        // Shows the inspector sections that OnNoBlockSelected hides.
        rotatePanel.SetActive(true);
        transformPanel.SetActive(true);
        colorPanel.SetActive(true);
        layerOrderPanel.SetActive(true);

        // Set before any slider is written. Otherwise setting pxSlider would run
        // HandleOnTransformSliderValueChanged, and UpdateTransform would apply the new x together
        // with the previous block's y, scale and angle.
        isRefreshingInspector = true;
        RefreshTransformGUI();
        RefreshColorGUI();

        rotateInputField.text = currentSelectedBlockComponent.blockData.rotateComponentData.rotateSpeed.ToString("0.00");
        rotateSlider.value = currentSelectedBlockComponent.blockData.rotateComponentData.rotateSpeed;
        isRefreshingInspector = false;
        blockController.ResortAllByZOrder();

        RebuildLayout();
    }

    /// <summary>
    /// Does not raise isRefreshingInspector itself; callers outside
    /// RefreshInspectorByCurrentSelectedBlockComponent can use SetIsRefreshingInspector to keep the
    /// slider handlers quiet.
    /// </summary>
    public void RefreshTransformGUI()
    {
        pxSlider.value = currentSelectedBlockComponent.transform.localPosition.x;
        pySlider.value = currentSelectedBlockComponent.transform.localPosition.y;
        sxSlider.value = currentSelectedBlockComponent.transform.localScale.x;
        sySlider.value = currentSelectedBlockComponent.transform.localScale.y;
        // Position and scale come from the live transform, while the angle comes from the stored
        // transformComponentData.rotation.
        rotationSlider.value = currentSelectedBlockComponent.blockData.transformComponentData.rotation;
        zOrderText.text = currentSelectedBlockComponent.blockData.transformComponentData.zOrder.ToString();


        // The text is taken from the sliders rather than the transform, so a value outside a
        // slider's range is displayed as the clamped slider value.
        pxInputField.text = pxSlider.value.ToString("0.00");
        pyInputField.text = pySlider.value.ToString("0.00");
        sxInputField.text = sxSlider.value.ToString("0.00");
        syInputField.text = sySlider.value.ToString("0.00");
        rotationInputField.text = rotationSlider.value.ToString("0.00");
    }

    private void RefreshColorGUI()
    {
        colorModeDropdown.value = (int)currentSelectedBlockComponent.blockData.colorComponentData.colorMode;
        blinkModeDropdown.value = (int)currentSelectedBlockComponent.blockData.blinkComponentData.blinkMode;
        colorA.color = currentSelectedBlockComponent.blockData.colorComponentData.colorA;
        colorB.color = currentSelectedBlockComponent.blockData.colorComponentData.colorB;

        baSlider.value = currentSelectedBlockComponent.blockData.colorComponentData.brightnessA;
        bbSlider.value = currentSelectedBlockComponent.blockData.colorComponentData.brightnessB;
        // Passes true so the brightness fields get their formatted text even though
        // isRefreshingInspector is set.
        HandleOnBrightnessSliderValueChanged(true);

        charBlinkDurationInputField.text = currentSelectedBlockComponent.blockData.blinkComponentData.collideBlinkDuration.ToString("0.00");
        charBlinkXOffsetInputField.text = currentSelectedBlockComponent.blockData.blinkComponentData.collideXOffset.ToString("0.00");

        ftBlinkDurationInputField.text = currentSelectedBlockComponent.blockData.blinkComponentData.blinkDuration.ToString("0.00");
        ftBlinkIntervalInputField.text = currentSelectedBlockComponent.blockData.blinkComponentData.blinkDelay.ToString("0.00");
        ftBlinkStartDelayInputField.text = currentSelectedBlockComponent.blockData.blinkComponentData.blinkStartOffset.ToString("0.00");

        // Called explicitly because the mode-change handlers return early while the dropdowns are
        // being set during a refresh.
        UpdateColorPanel();
        UpdateBlinkPanel();
    }

    #endregion

    #region 编辑预览窗口事件

    /// <summary>
    /// 处理鼠标左键点击，选中对象或放置选中图形
    /// </summary>
    private void HandleOnClick()
    {
        if (IsMouseInPreviewArea() && !isColorPickerOpened)
        {
            Vector3 worldPos = CalcMouseWorldPosition();
            if (currentSelectedButton != null) //放置选中的图形
            {
                var blockPos = blockController.GetPosition();
                // Shapes can only be placed within 7 units of the block centre on each axis,
                // inside the 15 by 15 border. With the block at (0, 0), a click at (7.2, 1) is
                // ignored and the palette choice stays armed.
                if (Mathf.Abs(worldPos.x - blockPos.x) > 7f || Mathf.Abs(worldPos.y - blockPos.y) > 7f)
                {
                    return;
                }

                LowlightCurrentSelectedBlockComponent();
                LowlightCurrentSelectedBtn();
                // The shape is chosen by the name of the sprite on the armed button, the same name
                // given to it in GenreateGraphsForFirstRun.
                string graphName = currentSelectedButton.transform.Find("Symbol").GetComponent<Image>().sprite.name;
                var newGameObj = blockController.AddNewGameObject(graphName, worldPos);
                currentSelectedBlockComponent = newGameObj.GetComponent<BlockComponent>();
                // The new shape gets its collider right away so the next click can hit-test it.
                blockController.Generate2DCollider(currentSelectedBlockComponent);
                RefreshInspectorByCurrentSelectedBlockComponent();
                HighlightCurrentSelectedBlockComponent();
                // Disarms the palette, so the next click selects instead of placing; the button
                // colour was already reset above.
                currentSelectedButton = null;
                currentDraggbleObject = newGameObj;
            }
            else //查找该位置上的图形，并选中它
            {
                // A press inside any member of the drag-box group returns without touching the
                // selection, so the group and its outlines survive the click.
                isMultiSelected = false;
                multiSelectedBlockComponents.ForEach((obj) =>
                {
                    if (obj.GetComponentInChildren<PolygonCollider2D>().OverlapPoint(worldPos))
                    {
                        isMultiSelected = true;
                    }
                });
                if (isMultiSelected)
                {
                    return;
                }

                List<PolygonCollider2D> polyColliders = new List<PolygonCollider2D>();
                foreach (var poly in blockController.GetPolygonColliders())
                {
                    if (poly.OverlapPoint(worldPos))
                    {
                        polyColliders.Add(poly);
                    }
                }

                if (polyColliders.Count > 0)
                {
                    LowlightCurrentSelectedBlockComponent();
                    // Sorted by ascending z, then the first is taken. The preview camera has
                    // identity rotation and looks along +z, so the shape nearest the camera wins
                    // where shapes overlap.
                    polyColliders = polyColliders.OrderBy((PolygonCollider2D arg) => arg.transform.position.z).ToList();
                    // The collider lives on a child object, and its parent carries the
                    // BlockComponent that is selected and dragged.
                    currentSelectedBlockComponent = polyColliders[0].transform.parent.GetComponent<BlockComponent>();
                    currentDraggbleObject = polyColliders[0].transform.parent.gameObject;

                    RefreshInspectorByCurrentSelectedBlockComponent();
                    HighlightCurrentSelectedBlockComponent();
                }
                else
                {
                    if (currentSelectedBlockComponent != null)
                    {
                        currentSelectedBlockComponent = null;
                    }
                    OnNoBlockSelected();

                    // An empty-space press starts a drag box at the pointer with zero size; z is
                    // set to 0 for the box.
                    Vector3 multiSelectObjectPos = CalcMouseWorldPosition();
                    multiSelectObjectPos.z = 0;
                    multiSelectObject.transform.localScale = Vector3.zero;
                    multiSelectObject.transform.position = multiSelectObjectPos;
                }
            }
        }
    }

    /// <summary>
    /// Clears every outline target, not just the current block's, so any group outlines are removed
    /// too.
    /// </summary>
    public void LowlightCurrentSelectedBlockComponent()
    {
        outlineManager.RemoveTargets();
    }

    public void HighlightCurrentSelectedBlockComponent()
    {
        outlineManager.AddTarget(currentSelectedBlockComponent.gameObject);
    }

    private void HandleOnGraphButtonClick(Button button)
    {
        // Choosing a palette shape hides the inspector and outlines but leaves
        // currentSelectedBlockComponent set, so arrow keys can still move the last block.
        OnNoBlockSelected();

        LowlightCurrentSelectedBlockComponent();
        LowlightCurrentSelectedBtn();
        // Clicking the armed button again disarms it; clicking another button moves the highlight
        // to the new one.
        if (currentSelectedButton == button) //选中自己则取消选中
        {
            currentSelectedButton = null;
        }
        else //选中其他 or 未选中
        {
            currentSelectedButton = button;
            HighlightCurrentSelectedBtn();
        }
    }

    /// <summary>
    /// 放置物体，开启碰撞体，记录数据
    /// </summary>
    public void HandleOnEndDrag()
    {
        if (currentDraggbleObject != null && alignGrid)
        {
            //网格对齐
            var localPos = currentDraggbleObject.transform.localPosition;
            // Mathf.RoundToInt rounds halves to the even integer, so (2.4, -1.6) snaps to (2, -2),
            // 2.5 snaps to 2 and 3.5 snaps to 4.
            localPos.x = Mathf.RoundToInt(localPos.x);
            localPos.y = Mathf.RoundToInt(localPos.y);

            currentDraggbleObject.transform.localPosition = localPos;
            RefreshPositionGUI();
        }
    }

    private void RefreshPositionGUI(bool byComponent = false)
    {
        // Guarded so that updating the position sliders does not send the values back through the
        // transform handlers.
        isRefreshingInspector = true;
        if (byComponent)
        {
            pxSlider.value = currentSelectedBlockComponent.transform.localPosition.x;
            pySlider.value = currentSelectedBlockComponent.transform.localPosition.y;
        }
        else
        {
            pxSlider.value = currentDraggbleObject.transform.localPosition.x;
            pySlider.value = currentDraggbleObject.transform.localPosition.y;
        }
        pxInputField.text = pxSlider.value.ToString("0.00");
        pyInputField.text = pySlider.value.ToString("0.00");
        isRefreshingInspector = false;
    }

    public void HandlePreviewZoomOut()
    {
        // Zooming out lowers the scale by 0.1, floored at 0.5. With a play size of 5 and hwScale
        // 0.5625, a scale of 0.5 gives 5 / 0.5 / 0.5625, about 17.8, and the label reads "50%".
        orthographicScale = Mathf.Max(0.5f, orthographicScale - 0.1f);
        var orthographicSize = this.orthographicSize / orthographicScale / hwScale;
        previewCamera.orthographicSize = orthographicSize;
        UpdateZoomingText();
    }

    public void HandlePreviewZoomIn()
    {
        // Capped at 2, which gives half the 100% size and shows "200%".
        orthographicScale = Mathf.Min(2f, orthographicScale + 0.1f);
        var orthographicSize = this.orthographicSize / orthographicScale / hwScale;
        previewCamera.orthographicSize = orthographicSize;
        UpdateZoomingText();
    }

    public void HandleDuplicate()
    {
        if (currentSelectedBlockComponent == null)
        {
            return;
        }
        LowlightCurrentSelectedBlockComponent();

        // Clones under the same parent, keeping the world pose, so the copy starts exactly on top
        // of the original.
        GameObject newGameObject = GameObject.Instantiate(currentSelectedBlockComponent.gameObject, currentSelectedBlockComponent.gameObject.transform.parent, true);

        currentSelectedBlockComponent = newGameObject.GetComponent<BlockComponent>();
        // A new property block keeps the copy from sharing the original's block object; colour A
        // is applied to it so the copy shows the same colour.
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        materialPropertyBlock.SetColor("_Color", currentSelectedBlockComponent.blockData.colorComponentData.colorA);
        currentSelectedBlockComponent.materialPropertyBlock = materialPropertyBlock;
        currentSelectedBlockComponent.GetComponent<MeshRenderer>().SetPropertyBlock(materialPropertyBlock);

        // The copy moves 1 unit right unless that would pass x = 7, in which case it moves 1 unit
        // left: from x = 6.5 it goes to 5.5, and from x = 2 it goes to 3.
        if (currentSelectedBlockComponent.transform.localPosition.x + 1f > 7f)
        {
            currentSelectedBlockComponent.transform.localPosition -= new Vector3(1f, 0f, 0f);
        }
        else
        {
            currentSelectedBlockComponent.transform.localPosition += new Vector3(1f, 0f, 0f);
        }

        RefreshInspectorByCurrentSelectedBlockComponent();
        HighlightCurrentSelectedBlockComponent();
    }

    public void HandleDelete()
    {
        if (currentSelectedBlockComponent != null)
        {
            // Removed from the group first so the group does not keep a destroyed block.
            if (multiSelectedBlockComponents.Contains(currentSelectedBlockComponent))
            {
                multiSelectedBlockComponents.Remove(currentSelectedBlockComponent);
            }
            outlineManager.RemoveTarget(currentSelectedBlockComponent.gameObject);
            // Unity destroys the object at the end of the frame; the reference is cleared right
            // away so no handler uses it in the meantime.
            Destroy(currentSelectedBlockComponent.gameObject);
            currentSelectedBlockComponent = null;
            OnNoBlockSelected();
            // Closing the picker drops its listener, which would otherwise write to
            // currentSelectedBlockComponent, now null.
            HandleOnColorPickerClose();
        }
    }

    public void HandleOnSave()
    {
        // Saving and closing both hide the panel, which leads into OnDisable's cleanup.
        blockController.SaveBlockDatas();
        Hide();
    }

    public void HandleOnClose()
    {
        blockController.Discard();
        Hide();
    }

    protected override void OnKeyClose()
    {
        // Closing by key discards the edits just like the close button does.
        blockController.Discard();
        base.OnKeyClose();
    }

    public void HandleOnAlignGridChange()
    {
        // The button and the O key flip the same flag and update the same button colour.
        alignGrid = !alignGrid;
        UpdateAlignBtnColor();
    }

    public void HandleHideOrShowGrid()
    {
        grid.SetActive(!grid.activeSelf);
        UpdateShowGridBtnColor();
    }

    private void UpdateAlignBtnColor()
    {
        // Grey marks the option as on and white marks it as off; the grid button follows the same
        // rule.
        if (alignGrid)
        {
            alignBtn.GetComponent<Image>().color = Color.grey;
        }
        else
        {
            alignBtn.GetComponent<Image>().color = Color.white;
        }
    }

    private void UpdateShowGridBtnColor()
    {
        if (grid.activeSelf)
        {
            showGridBtn.GetComponent<Image>().color = Color.grey;
        }
        else
        {
            showGridBtn.GetComponent<Image>().color = Color.white;
        }
    }

    public void HandleOnShowTips(Button button)
    {
        string tipStr = "";
        if (button.name == "DuplicateBtn")
        {
            // Shows the first key bound to each action, so the hotkey list for copy and for delete
            // needs at least one entry.
            tipStr = "复制" + "(" + HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.Copy)[0] + ")";
        }
        else if (button.name == "DeleteBtn")
        {
            tipStr = "删除" + "(" + HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.DeleteBlock)[0] + ")";
        }
        else if (button.name == "AlignBtn")
        {
            tipStr = "开/关闭对齐网格(O)";
        }
        else if (button.name == "ShowGridBtn")
        {
            tipStr = "开/关闭参考线(L)";
        }

        // A button name not listed above shows an empty tip.
        tips.SetActive(true);
        tips.GetComponentInChildren<Text>().text = tipStr;
    }

    #endregion

    #region 编辑预览窗口逻辑

    /// <summary>
    /// 创建编辑预览窗口
    /// </summary>    
    private void CreatePreview(Vector3 previewCenter)
    {
        // The preview camera keeps the main camera's depth along z but is centred on the block.
        previewCenter.z = Camera.main.gameObject.transform.position.z;
        GameObject cameraGameObject = new GameObject("PreviewCamera");
        previewCamera = cameraGameObject.AddComponent<Camera>();
        // CopyFrom copies the camera's settings, not its transform, so the new camera keeps
        // identity rotation and looks along +z.
        previewCamera.CopyFrom(Camera.main);

        cameraGameObject.transform.position = previewCenter; ;
        // Keeps the preview camera from being returned by Camera.main.
        cameraGameObject.tag = "Untagged";
        // Renders before the main camera and only into renderTexture.
        previewCamera.depth = Camera.main.depth - 1;
        // Draws every layer except HideInPreviewCamera. If that layer does not exist, NameToLayer
        // returns -1 and the shift by -1 drops layer 31 instead.
        previewCamera.cullingMask = ~(1 << LayerMask.NameToLayer("HideInPreviewCamera"));

        // Uses the same size formula as the zoom handlers, so a new session keeps the current zoom
        // level.
        previewCamera.orthographicSize = orthographicSize / orthographicScale / hwScale;
        previewCamera.targetTexture = renderTexture;

        cameraGameObject.AddComponent<Bloom>(Camera.main.GetComponent<Bloom>()).enabled = Camera.main.GetComponent<Bloom>().enabled;
        cameraGameObject.AddComponent<Skybox>(Camera.main.GetComponent<Skybox>());

        UpdateZoomingText();

        outlineManager = cameraGameObject.AddComponent<OutlineManager>();
        // The outline pass is sized to the preview texture, not the screen.
        outlineManager.Init(previewCamera, renderTexture.width, renderTexture.height);

        //绘制边框
        var borderRenderer = cameraGameObject.AddComponent<LineRenderer>();
        // The border points are fixed in world space from the camera's position at creation: a
        // closed 5-point loop running 7.5 units each side of the block centre.
        Vector3 cameraPos = previewCamera.transform.position;
        //15x15的边框
        Vector3[] borderPositions = new Vector3[5] {
            new Vector3(cameraPos.x-7.5f, cameraPos.y-7.5f, 1),
            new Vector3(cameraPos.x-7.5f, cameraPos.y+7.5f, 1),
            new Vector3(cameraPos.x+7.5f, cameraPos.y+7.5f, 1),
            new Vector3(cameraPos.x+7.5f, cameraPos.y-7.5f, 1),
            new Vector3(cameraPos.x-7.5f, cameraPos.y-7.5f, 1),
        };
        borderRenderer.positionCount = borderPositions.Length;
        borderRenderer.startWidth = borderRenderer.endWidth = 0.04f;
        borderRenderer.SetPositions(borderPositions);
        //material
        Material borderMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
        borderMaterial.SetColor("_Color", Color.green);
        borderRenderer.sharedMaterial = borderMaterial;

        //创建网格
        grid = GameObject.CreatePrimitive(PrimitiveType.Quad);
        grid.transform.parent = cameraGameObject.transform;
        // The grid quad is 15 by 15 to match the border; it sits 25 units in front of the camera
        // so it draws behind the shapes.
        grid.transform.localScale = new Vector3(15f, 15f, 1f);
        grid.transform.localPosition = new Vector3(0, 0, 25f);
        Material gridMaterial = new Material(Shader.Find("PhysicsProject/Grid"));
        grid.GetComponent<MeshRenderer>().sharedMaterial = gridMaterial;

        //创建多选物体
        multiSelectObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
        // Starts at zero scale so the box is hidden until a drag on empty space sizes it.
        multiSelectObject.transform.localScale = Vector3.zero;
        multiSelectObject.hideFlags = HideFlags.HideInHierarchy;
        // The quad's built-in collider is removed, so the box is only drawn.
        Destroy(multiSelectObject.GetComponent<Collider>());
        multiSelectObject.name = "MultiSelectObject";
        MeshFilter meshFilter = multiSelectObject.GetComponent<MeshFilter>();
        // Unity's quad spans -0.5 to 0.5; shifting every vertex by 0.5 moves it to 0 to 1, so
        // scaling grows the box from the press point toward the pointer. RecalculateBounds keeps
        // the renderer bounds used by UpdateMultiSelectArea in step.
        Vector3[] vertices = meshFilter.mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i].x += 0.5f;
            vertices[i].y += 0.5f;
        }
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.RecalculateBounds();

        //multiSelect中间的块
        Material multiSelect = new Material(borderMaterial);
        Color multiSelectColor = new Color32(153, 206, 255, 180);
        multiSelect.SetColor("_Color", multiSelectColor);
        // The fill is translucent, does not write depth and draws in the overlay queue (4000), so
        // it shows over the shapes without hiding them from later draws.
        multiSelect.SetInt("_ZWrite", 0);
        multiSelect.renderQueue = 4000;
        multiSelectObject.GetComponent<MeshRenderer>().material = multiSelect;

        //multiSelect边框
        Material multiBorder = new Material(multiSelect);
        multiBorder.CopyPropertiesFromMaterial(multiSelect);
        // The outline uses the same colour as the fill but fully opaque.
        Color multiBorderColor = multiSelectColor;
        multiBorderColor.a = 1;
        multiBorder.SetColor("_Color", multiBorderColor);

        var multiBorderRenderer = multiSelectObject.AddComponent<LineRenderer>();
        // Local coordinates make the unit-square outline follow the quad's position and scale.
        multiBorderRenderer.useWorldSpace = false;//使用本地坐标
        multiBorderRenderer.positionCount = 5;
        multiBorderRenderer.SetPositions(new Vector3[]{
            new Vector3(0, 0, 1),
            new Vector3(0, 1, 1),
            new Vector3(1, 1, 1),
            new Vector3(1, 0, 1),
            new Vector3(0, 0, 1)});
        multiBorderRenderer.startWidth = multiBorderRenderer.endWidth = 0.04f;
        multiBorderRenderer.sharedMaterial = multiBorder;
    }

    public void UpdateMultiSelectArea(Vector3 value)
    {
        // value is the box width and height; negative values mirror the quad so the box extends
        // left or down. With the press at (1, 1) and value (3, 2), the box covers x 1 to 4 and y 1
        // to 3.
        multiSelectObject.transform.localScale = new Vector3(value.x, value.y, 1f);

        Bounds bounds = multiSelectObject.GetComponent<MeshRenderer>().bounds;
        var extent = bounds.extents;
        // The renderer bounds are flat, so the z extent is widened to 10 to include blocks at
        // different depths.
        extent.z = 10f;
        bounds.extents = extent;
        var list = blockController.GetAllBlocks();
        foreach (var blockComponent in list)
        {
            PolygonCollider2D collider = blockComponent.GetComponentInChildren<PolygonCollider2D>();
            Vector2[] points = collider.points;
            // A block joins the group only when every point of its polygon collider, in world
            // space, is inside the box; a partly covered block is left out or dropped.
            bool isInside = true;
            foreach (var p in points)
            {
                var pos = collider.transform.TransformPoint(p);
                if (!bounds.Contains(pos))
                {
                    isInside = false;
                    break;
                }
            }
            if (isInside)
            {
                // The Contains checks keep each block in the list at most once and add or remove
                // its outline only on a change.
                if (!multiSelectedBlockComponents.Contains(blockComponent))
                {
                    multiSelectedBlockComponents.Add(blockComponent);
                    outlineManager.AddTarget(blockComponent.gameObject);
                }
            }
            else
            {
                if (multiSelectedBlockComponents.Contains(blockComponent))
                {
                    multiSelectedBlockComponents.Remove(blockComponent);
                    outlineManager.RemoveTarget(blockComponent.gameObject);
                }
            }
        }
    }

    public void HandleOnMultiSelectMouseUp()
    {
        // Hides the box but keeps the group and its outlines.
        multiSelectObject.transform.localScale = Vector3.zero;
    }

    private void UpdateZoomingText()
    {
        // The scale prints as a whole percentage: 1.1 becomes "110%".
        zoomingText.text = (orthographicScale * 100).ToString("0") + "%";
    }

    #endregion

    #region UI逻辑处理


    /// <summary>
    /// 没有归属则刷新检视面板
    /// </summary>
    public void OnNoBlockSelected()
    {
        // Guarded because the first SetObjectData calls this before CreatePreview has made the
        // outline manager.
        if (outlineManager != null)
        {
            outlineManager.RemoveTargets();
        }
        // Clears the group and hides the inspector, but leaves currentSelectedBlockComponent as it
        // is; callers that mean to deselect set it to null themselves.
        multiSelectedBlockComponents.Clear();
        layerOrderPanel.SetActive(false);
        rotatePanel.SetActive(false);
        transformPanel.SetActive(false);
        colorPanel.SetActive(false);
        blinkFollowCharacterPanel.SetActive(false);
        blinkFixedTimePanel.SetActive(false);

        RebuildLayout();
    }

    private bool IsMouseInPreviewArea()
    {
        Vector2 mousePosition = previewScrollRect.viewport.InverseTransformPoint(Input.mousePosition);
        return previewScrollRect.viewport.rect.Contains(mousePosition);
    }

    private void Update()
    {
        // A press either places a shape or selects one; a release snaps the drag to the grid,
        // hides the drag box and ends the drag.
        if (Input.GetMouseButtonDown(0))
        {
            HandleOnClick();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            //松开鼠标左键后复位编辑状态
            HandleOnEndDrag(); //网格吸附逻辑
            HandleOnMultiSelectMouseUp();
            currentDraggbleObject = null;
        }
        // Shortcut keys are handled every frame, after the mouse.
        HandleShortcutKeys();

        tips.transform.position = Input.mousePosition;
        // The tip sits 3 units up and right of the pointer.
        tips.transform.position = tips.transform.position + new Vector3(3f, 3f, 3f);
    }

    public GameObject GetCurrentDraggbleObject()
    {
        return currentDraggbleObject;
    }

    public Camera GetPreviewCamera()
    {
        return previewCamera;
    }

    public Vector3 CalcMouseWorldPosition()
    {
        Vector2 localPoint;
        // Converts the pointer into the scroll content's local space; the camera argument is null,
        // which matches an overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(previewScrollRect.content, Input.mousePosition, null, out localPoint);
        // Adding half the texture size shifts a point measured from the content's centre into
        // texture pixels counted from the bottom-left. With a 1920 texture, the content centre
        // maps to (960, 960), the middle of the preview.
        Vector2 previewContentPos = new Vector2(localPoint.x + renderTexture.width / 2, localPoint.y + renderTexture.height / 2);
        // Because previewCamera renders to the texture, these pixel coordinates refer to it. The z
        // of 0 gives a point on the camera's own z plane, and collider tests use only x and y.
        return previewCamera.ScreenToWorldPoint(previewContentPos);
    }

    public void SetIsRefreshingInspector(bool val)
    {
        isRefreshingInspector = val;
    }

    private void RebuildLayout()
    {
        // GetComponentsInChildren skips inactive objects, so only visible fitters are rebuilt;
        // doing this immediately keeps sizes correct in the same frame as the SetActive calls.
        foreach (UnityEngine.UI.ContentSizeFitter contentSizeFitter in this.GetComponentsInChildren<UnityEngine.UI.ContentSizeFitter>())
        {
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentSizeFitter.GetComponent<RectTransform>());
        }
    }

    private void OnDisable()
    {
        // Everything CreatePreview made is destroyed here: the border, grid and box materials, the
        // camera (with the grid and outline manager on it) and the box. The block's colliders and
        // handle icon are reset, and the render texture is kept.
        if (previewCamera != null)
        {
            Destroy(previewCamera.gameObject.GetComponent<LineRenderer>().sharedMaterial);
            Destroy(previewCamera.gameObject);
            Destroy(grid.GetComponent<MeshRenderer>().sharedMaterial);
            Destroy(multiSelectObject.GetComponent<LineRenderer>().sharedMaterial);
            Destroy(multiSelectObject.GetComponent<MeshRenderer>().sharedMaterial);
            Destroy(multiSelectObject);
            blockController.Remove2DColliders();
            blockController.ResetHandleIcon();
        }
        if (currentSelectedBlockComponent != null)
        {
            LowlightCurrentSelectedBlockComponent();
        }
        if (keyCounterRoutine != null)
        {
            StopCoroutine(keyCounterRoutine);
            keyCounterRoutine = null;
        }
        if (outlineManager != null)
        {
            outlineManager.RemoveTargets();
        }
        multiSelectedBlockComponents.Clear();
        currentDraggbleObject = null;
        colorPicker.onValueChanged.RemoveAllListeners();
        SettingUserData settingData = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
        // Restores the stage reference grid to the user's saved preference, undoing the hide done
        // in SetObjectData.
        _gameApplication.AppStage.GetGizmos<StageGizmosRefGrid>().SetRefGridVisible(settingData.isShowGrid);
    }

    public void LowlightCurrentSelectedBtn()
    {
        if (currentSelectedButton != null)
        {
            // White marks an idle palette button and green the armed one.
            currentSelectedButton.GetComponent<Image>().color = Color.white;
        }
    }

    public void HighlightCurrentSelectedBtn()
    {
        if (currentSelectedButton != null)
        {
            currentSelectedButton.GetComponent<Image>().color = Color.green;
        }
    }

    public override ObjectType[] GetObjectTypes()
    {
        // The panel opens only for objects of type UgcBlock.
        return new ObjectType[]
        {
           ObjectType.UgcBlock
        };
    }
    #endregion

    #region 旋转
    public void HandleOnRotateSliderChange()
    {
        if (isRefreshingInspector)
        {
            return;
        }

        rotateInputField.text = rotateSlider.value.ToString("0.00");

        // Stores spin speed, not the static angle; the angle lives in rotationSlider and
        // transformComponentData.
        currentSelectedBlockComponent.blockData.rotateComponentData.rotateSpeed = rotateSlider.value;
    }

    public void HandleOnRotateInputFieldEndEdit()
    {
        if (isRefreshingInspector)
        {
            return;
        }

        // Text that cannot be parsed counts as 0, and the result is clamped to the slider range
        // and shown again as two-decimal text.
        rotateSlider.value = Mathf.Clamp(ParseValue(rotateInputField.text), rotateSlider.minValue, rotateSlider.maxValue);

        rotateInputField.text = rotateSlider.value.ToString("0.00");

        currentSelectedBlockComponent.blockData.rotateComponentData.rotateSpeed = rotateSlider.value;
    }

    #endregion

    #region shortcut keys
    private float ParseValue(string str)
    {
        // float.TryParse uses the current culture, the same one that ToString("0.00") uses when
        // filling the fields; empty or invalid text gives 0.
        float val;
        if (!float.TryParse(str, out val))
            val = 0;
        return val;
    }

    /// <summary>
    /// 快捷键功能实现
    /// </summary>
    private void HandleShortcutKeys()
    {
        // Releasing any repeatable key stops the repeat, even if another such key is still held.
        if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftBracket) || Input.GetKeyUp(KeyCode.RightBracket))
        {
            if (keyCounterRoutine != null)
            {
                StopCoroutine(keyCounterRoutine);
                keyCounterRoutine = null;
            }
        }

        // The wheel zooms only while the pointer is over the preview; zoom, copy and delete return
        // early, which skips arrow handling for that frame.
        if (Input.GetAxis("Mouse ScrollWheel") > 0 && IsMouseInPreviewArea())
        {
            HandlePreviewZoomIn();
            return;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0 && IsMouseInPreviewArea())
        {
            HandlePreviewZoomOut();
            return;
        }
        else if (HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.Copy).Any((val) => Input.GetKeyDown(val.ToLower())))
        {
            HandleDuplicate();
            return;
        }
        else if (HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.DeleteBlock).Any((val) => Input.GetKeyDown(val.ToLower())))
        {
            HandleDelete();
            return;
        }
        else if (Input.GetKeyDown(KeyCode.L))
        {
            grid.SetActive(!grid.activeSelf);
            UpdateShowGridBtnColor();
        }
        else if (Input.GetKeyDown(KeyCode.O))
        {
            alignGrid = !alignGrid;
            UpdateAlignBtnColor();
        }
        else if (Input.GetKeyDown(KeyCode.Space))
        {
            if (currentSelectedBlockComponent != null)
            {
                LowlightCurrentSelectedBlockComponent();
            }
            currentDraggbleObject = null;
            currentSelectedBlockComponent = null;
            currentSelectedButton = null;
            OnNoBlockSelected();
        }
        else if (Input.GetKeyDown(KeyCode.Equals) || Input.GetKeyDown(KeyCode.KeypadEquals))
        {
            // While any input field in the panel has focus, the = key is left to typing and the
            // draw order does not change.
            InputField[] allInput = this.GetComponentsInChildren<InputField>();
            foreach (var input in allInput)
            {
                if (input.isFocused)
                {
                    return;
                }
            }

            HandleOnZOrderAddBtnClick();
        }
        else if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            // Same focus check for the minus key, so typing a negative number does not lower the
            // draw order.
            InputField[] allInput = this.GetComponentsInChildren<InputField>();
            foreach (var input in allInput)
            {
                if (input.isFocused)
                {
                    return;
                }
            }

            HandleOnZOrderMinusBtnClick();
        }
        else if (Input.GetKeyDown(KeyCode.P)) //隐藏控制箭头
        {
            // P hides or shows the block's handle icon by toggling its renderer.
            MeshRenderer rotationIndicatorMeshRenderer = blockController.GetHandleIcon().GetComponent<MeshRenderer>();
            rotationIndicatorMeshRenderer.enabled = !rotationIndicatorMeshRenderer.enabled;
        }
        HandleOnArrowKeysDown();
    }

    /// <summary>
    /// 快捷键实现 - 键盘点击
    /// </summary>
    private void HandleOnArrowKeysDown()
    {
        // Needs a selected block. A running repeat blocks new presses, so only one key repeats at
        // a time.
        if (currentSelectedBlockComponent == null)
        {
            return;
        }
        if (keyCounterRoutine != null)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // The first step happens on the key-down frame; KeyDownCounter then repeats after a
            // short delay.
            ProcessUpArrow();
            keyCounterRoutine = StartCoroutine(KeyDownCounter());
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            ProcessRightArrow();
            keyCounterRoutine = StartCoroutine(KeyDownCounter());
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            ProcessLeftArrow();
            keyCounterRoutine = StartCoroutine(KeyDownCounter());
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            ProcessDownArrow();
            keyCounterRoutine = StartCoroutine(KeyDownCounter());
        }
        else if (Input.GetKeyDown(KeyCode.LeftBracket))
        {
            ProcessRotateLeft();
            keyCounterRoutine = StartCoroutine(KeyDownCounter());
        }
        else if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            ProcessRotateRight();
            keyCounterRoutine = StartCoroutine(KeyDownCounter());
        }
    }

    /// <summary>
    /// 快捷键实现 - 键盘按住
    /// </summary>
    private void HandleOnArrowKeysPress()
    {
        if (currentSelectedBlockComponent == null)
        {
            return;
        }
        // Checked in this order, so holding up and left together moves only up.
        if (Input.GetKey(KeyCode.UpArrow))
        {
            ProcessUpArrow();
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            ProcessRightArrow();
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            ProcessLeftArrow();
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            ProcessDownArrow();
        }
        else if (Input.GetKey(KeyCode.LeftBracket))
        {
            ProcessRotateLeft();
        }
        else if (Input.GetKey(KeyCode.RightBracket))
        {
            ProcessRotateRight();
        }
    }

    /// <summary>
    /// 处理上箭头事件
    /// </summary>
    private void ProcessUpArrow()
    {
        Vector3 posY = currentSelectedBlockComponent.transform.localPosition;
        // Each step moves 0.01 units and stops at 7: from 6.995 the next step gives 7.005, which
        // is set to 7.
        posY.y += 0.01f; //步距
        if (posY.y >= 7)
        {
            posY.y = 7;
        }
        currentSelectedBlockComponent.transform.localPosition = posY;
        // Passes true so the position fields show the selected block's new position.
        RefreshPositionGUI(true);
    }

    /// <summary>
    /// 处理左箭头事件
    /// </summary>
    private void ProcessLeftArrow()
    {
        Vector3 posX = currentSelectedBlockComponent.transform.localPosition;
        posX.x -= 0.01f; //步距
        if (posX.x <= -7)
        {
            posX.x = -7;
        }
        currentSelectedBlockComponent.transform.localPosition = posX;
        RefreshPositionGUI(true);
    }

    /// <summary>
    /// 处理右箭头事件
    /// </summary>
    private void ProcessRightArrow()
    {
        Vector3 posX = currentSelectedBlockComponent.transform.localPosition;
        posX.x += 0.01f; //步距
        if (posX.x >= 7)
        {
            posX.x = 7;
        }
        currentSelectedBlockComponent.transform.localPosition = posX;
        RefreshPositionGUI(true);
    }

    /// <summary>
    /// 处理下箭头事件
    /// </summary>
    private void ProcessDownArrow()
    {
        Vector3 posY = currentSelectedBlockComponent.transform.localPosition;
        posY.y -= 0.01f; //步距
        if (posY.y <= -7)
        {
            posY.y = -7;
        }
        currentSelectedBlockComponent.transform.localPosition = posY;
        RefreshPositionGUI(true);
    }

    /// <summary>
    /// 向左旋转
    /// </summary>
    private void ProcessRotateLeft()
    {
        // The slider clamps to its range, and the clamped value becomes the z angle; position and
        // scale stay as they are.
        rotationSlider.value -= 1;
        Vector3 rotationZ = currentSelectedBlockComponent.transform.localEulerAngles;
        rotationZ.z = rotationSlider.value;
        currentSelectedBlockComponent.transform.localEulerAngles = rotationZ;
    }

    /// <summary>
    /// 向右旋转
    /// </summary>
    private void ProcessRotateRight()
    {
        rotationSlider.value += 1;
        Vector3 rotationZ = currentSelectedBlockComponent.transform.localEulerAngles;
        rotationZ.z = rotationSlider.value;
        currentSelectedBlockComponent.transform.localEulerAngles = rotationZ;
    }

    /// <summary>
    /// Waits 0.4 s, then steps once at the end of every frame until stopped. Holding up for 1 s at
    /// 60 frames per second gives about 1 + 36 steps, about 0.37 units.
    /// </summary>
    private IEnumerator KeyDownCounter()
    {
        yield return new WaitForSeconds(0.4f);
        WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
        while (true)
        {
            HandleOnArrowKeysPress();
            yield return waitForEndOfFrame;
        }
    }
    #endregion

    #region zOrder
    public void HandleOnZOrderAddBtnClick()
    {
        if (currentSelectedBlockComponent == null)
        {
            return;
        }

        int zOrder = currentSelectedBlockComponent.blockData.transformComponentData.zOrder;
        // Draw order is capped at 20; a press at 20 leaves it at 20 and still re-sorts.
        zOrder = Mathf.Min(zOrder + 1, 20);
        currentSelectedBlockComponent.blockData.transformComponentData.zOrder = zOrder;
        zOrderText.text = zOrder.ToString();

        blockController.ResortAllByZOrder();
    }

    public void HandleOnZOrderMinusBtnClick()
    {
        if (currentSelectedBlockComponent == null)
        {
            return;
        }

        int zOrder = currentSelectedBlockComponent.blockData.transformComponentData.zOrder;
        // Draw order is floored at -10.
        zOrder = Mathf.Max(zOrder - 1, -10);
        currentSelectedBlockComponent.blockData.transformComponentData.zOrder = zOrder;
        zOrderText.text = zOrder.ToString();
        blockController.ResortAllByZOrder();
    }
    #endregion

    #region transform
    public void HandleOnTransformSliderValueChanged()
    {
        // Skips updates during a refresh, during the end-edit loop and when no block is selected.
        if (isRefreshingInspector || isInputFieldEditing || currentSelectedBlockComponent == null)
        {
            return;
        }

        pxInputField.text = pxSlider.value.ToString("0.00");
        pyInputField.text = pySlider.value.ToString("0.00");
        sxInputField.text = sxSlider.value.ToString("0.00");
        syInputField.text = sySlider.value.ToString("0.00");
        rotationInputField.text = rotationSlider.value.ToString("0.00");

        // Position and scale go to the transform only; of the five values, only the angle is also
        // stored in transformComponentData.
        UpdateTransform();
        currentSelectedBlockComponent.blockData.transformComponentData.rotation = rotationSlider.value;
    }

    public void HandleOnTransformInputFieldEndEdit()
    {
        if (isRefreshingInspector || currentSelectedBlockComponent == null)
        {
            return;
        }

        // Each slider assignment raises the slider handler. Without this flag, setting pxSlider
        // would rewrite the py, scale and angle fields from the old sliders before they are
        // parsed, losing any edit in them.
        isInputFieldEditing = true;
        pxSlider.value = Mathf.Clamp(ParseValue(pxInputField.text), pxSlider.minValue, pxSlider.maxValue);
        pySlider.value = Mathf.Clamp(ParseValue(pyInputField.text), pySlider.minValue, pySlider.maxValue);
        sxSlider.value = Mathf.Clamp(ParseValue(sxInputField.text), sxSlider.minValue, sxSlider.maxValue);
        sySlider.value = Mathf.Clamp(ParseValue(syInputField.text), sySlider.minValue, sySlider.maxValue);
        rotationSlider.value = Mathf.Clamp(ParseValue(rotationInputField.text), rotationSlider.minValue, rotationSlider.maxValue);
        isInputFieldEditing = false;
        // Once all sliders hold clamped values, one handler call rewrites every field as
        // two-decimal text and applies the transform.
        HandleOnTransformSliderValueChanged();

        UpdateTransform();
        currentSelectedBlockComponent.blockData.transformComponentData.rotation = rotationSlider.value;
    }

    private void UpdateTransform()
    {
        if (currentSelectedBlockComponent == null)
        {
            return;
        }

        // Keeps the current z so draw depth is unchanged; scale z is 1, and of the angles only z
        // is replaced.
        currentSelectedBlockComponent.transform.localPosition = new Vector3(pxSlider.value, pySlider.value, currentSelectedBlockComponent.transform.localPosition.z);
        currentSelectedBlockComponent.transform.localScale = new Vector3(sxSlider.value, sySlider.value, 1);
        Vector3 rotationZ = currentSelectedBlockComponent.transform.localEulerAngles;
        rotationZ.z = rotationSlider.value;
        currentSelectedBlockComponent.transform.localEulerAngles = rotationZ;
    }
    #endregion
}
