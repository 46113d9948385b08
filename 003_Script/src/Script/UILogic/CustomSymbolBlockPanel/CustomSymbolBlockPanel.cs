/*
 * Editor panel for a custom symbol block that lets the user pick the block's image from a paged
 * grid and set its scale, offset, depth order, color and rotation, while a cloned camera renders a
 * live preview. SetObjectData loads the edit data and target object, fills the controls from the
 * stored values, builds the first page and the preview camera, then shows the panel. Handlers
 * change the target object directly; depth order is written to the data at once, but image, scale
 * and offset are written only in OnSaveBtnClick. Hiding destroys the preview camera, so each edit
 * session needs a fresh SetObjectData.
 */
using PhysicsProject;
using Script.GameLogic;
using Script.Interfaces;
using Script.Manager;
using Script.Manager.GameAudio;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

namespace Script.UILogic.CustomSymbolBlockPanel
{
    public class CustomSymbolBlockPanel : EditCommonPanel
    {
        [Header("UI Elements")]
        public Toggle        graphToggle;
        public Toggle        functionToggle;
        public GameObject    graphPanel;
        public RawImage      preview;
        public GameObject    symbolBtnPreset;
        public GameObject    symbolPanel;
        public Text          pageNum;
        public Text          scaleText;
        public Slider        sliderX;
        public Slider        sliderY;
        public InputField    inputFieldX;
        public InputField    inputFieldY;
        public InputField    zOrderInputField;
        public Button        zOrderHigherBtn;
        public Button        zOrderLowerBtn;
        
        [SerializeField]
        private PhysicsCustomSymbolBlockSettings physicsCustomSymbolBlockSettings;

        /// <summary>
        /// One-based page of the symbol grid; each page holds 12 textures.
        /// </summary>
        private int           currentPage = 0;


        /// <summary>
        /// Created once from the canvas reference resolution and reused by every later preview
        /// camera.
        /// </summary>
        private RenderTexture renderTexture;
        private Camera        previewCamera;

        private GameObject                   target;
        private CustomSymbolBlockData        customSymbolBlockData;

        public Action onZOrderChanged;
	    public CustomBlockInput blockInput;
        public Button        closeBtn;
        public InputField    xOffsetInputField;
        public InputField    yOffsetInputField;
		
		protected override void OnInited()
        {
            base.OnInited();

            symbolBtnPreset.SetActive(false);
            graphToggle.onValueChanged.AddListener(OnGraph);
            functionToggle.onValueChanged.AddListener(OnFunction);
            sliderX.onValueChanged.AddListener(OnSliderXChange);
            sliderY.onValueChanged.AddListener(OnSliderYChange);

			// Rotation requests from the input block apply the angle stored in the data to the
			// target.
			blockInput.rotationEvent = Rotate;

			blockInput.colorPicker.onValueChanged.AddListener(SetColor);

			blockInput.OnInit();



			closeBtn.onClick.AddListener(OnClose);
            xOffsetInputField.onEndEdit.AddListener(OnSliderInputFieldEndEdit);
            yOffsetInputField.onEndEdit.AddListener(OnSliderInputFieldEndEdit);
            zOrderHigherBtn.onClick.AddListener(OnZOrderHigherBtnClick);
            zOrderLowerBtn.onClick.AddListener(OnZOrderLowerBtnClick);
		}

        private void OnZOrderHigherBtnClick()
        {
	        // The level is stepped by one within -10..10 and then committed through the same path
	        // as typed input; the field text must parse as an integer.
	        int zLevel = int.Parse(zOrderInputField.text);
	        zLevel = Mathf.Clamp(zLevel + 1, -10, 10);
	        zOrderInputField.text = zLevel.ToString();
	        OnZOrderInputFieldEndEdit();
        }
		
        private void OnZOrderLowerBtnClick()
        {
	        int zLevel = int.Parse(zOrderInputField.text);
	        zLevel = Mathf.Clamp(zLevel - 1, -10, 10);
	        zOrderInputField.text = zLevel.ToString();
	        OnZOrderInputFieldEndEdit();
        }
		
        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLOSEWINDOW);
            // The edit data is cleared before Hide here, unlike the save path, which keeps it.
            _editData = null;
            Hide();
        }


        public override ObjectType[] GetObjectTypes()
        {
            return new ObjectType[] {ObjectType.CustomSymbolBlock};
        }

        protected override void OnHide()
        {
            // The preview camera lives only between SetObjectData and hiding, and a new one is
            // cloned on the next SetObjectData.
            Destroy(previewCamera.gameObject);
            base.OnHide();
        }

	    private void OnFunction(bool arg0)
	    {
		    if (!arg0) return;
		    OnFuncTabClick();
		}

		private void OnGraph(bool arg0)
		{
			// Turning the graph tab off also hides the input block, whereas the function toggle
			// reacts only to being turned on.
			if (arg0)
			{
				OnGraphTabClick();
			}
			else
			{
				blockInput.Hide();
			}
		}
		
	    public override void SetObjectData(IPanelEditableObject objectEditable)
        {
            base.SetObjectData(objectEditable);

            var data = _editData as CustomSymbolBlockEditData;
            target = data.Target;
            customSymbolBlockData = data.CustomSymbolBlockData;

            if (renderTexture == null)
            {
	            var cs = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
	            renderTexture = new RenderTexture((int)cs.referenceResolution.x, (int)cs.referenceResolution.y, 24);
            }
            
            // The X slider holds the negated offset, matching OnSliderXChange, which negates it
            // back; an offset.x of 1.5 shows as -1.5.
            sliderX.value = -customSymbolBlockData.offset.x;
            sliderY.value = customSymbolBlockData.offset.y;
            scaleText.text = customSymbolBlockData.scale.ToString();
            inputFieldX.text = sliderX.value.ToString();
            inputFieldY.text = sliderY.value.ToString();
            // zOrder is stored as level × 0.001, so a stored 0.003 shows as level 3.
            int zOrderInt = Mathf.RoundToInt(customSymbolBlockData.zOrder * 1000f);
            zOrderInputField.text = zOrderInt.ToString();
            
			currentPage = 1;
            GenreateGraphs();
            CreatePreview(data.PreviewCenter);


			graphToggle.isOn = true;
			functionToggle.isOn = false;

			blockInput.SetData(customSymbolBlockData, true);
			
			Show();
        }

        void GenreateGraphs()
        {
            // The page count is the texture count divided by 12 and rounded up; for example, 30
            // textures give 3 pages.
            pageNum.text = $"{currentPage} / {Mathf.CeilToInt(physicsCustomSymbolBlockSettings.textures.Count / 12f)}";

            // Existing buttons are destroyed before the page is rebuilt, hidden ones too, as the
            // panel is still hidden when it is opened again.
            symbolPanel.GetComponentsInChildren<Button>(true).ToList().ForEach(obj =>Destroy(obj.gameObject));

            // The loop starts at the page's first index and stops at the next page's start or at
            // the end of the list, so page 3 of 30 textures shows indices 24 to 29.
            for (int i = (currentPage - 1) * 12; i < physicsCustomSymbolBlockSettings.textures.Count; i++)
            {
                if (i == currentPage * 12) break;

                GameObject btn = Instantiate(symbolBtnPreset);
                btn.transform.SetParent(symbolPanel.transform, false);
                btn.SetActive(true);
                btn.transform.Find("Image").GetComponent<Image>().sprite = physicsCustomSymbolBlockSettings.textures[i];
            }
        }

        public void Next(int count = 1)
        {
	        // A step from the last page returns early; otherwise the page advances by count and is
	        // clamped to the last page, so Next(5) from page 1 of 3 lands on page 3.
	        if (currentPage + 1 > Mathf.CeilToInt(physicsCustomSymbolBlockSettings.textures.Count / 12f)) return;
            currentPage += count;
            if (currentPage > Mathf.CeilToInt(physicsCustomSymbolBlockSettings.textures.Count / 12f))
                currentPage = Mathf.CeilToInt(physicsCustomSymbolBlockSettings.textures.Count / 12f);
            GenreateGraphs();
        }

        public void Prev(int count = 1)
        {
	        // Mirrors Next: nothing happens on page 1, and larger steps are clamped to page 1.
	        if(currentPage <= 1) return;
            currentPage -= count;
            if (currentPage < 1) currentPage = 1;
            GenreateGraphs();
        }

        void CreatePreview(Vector3 previewCenter)
        {
            // The preview is a clone of the main camera placed at the preview center, keeping the
            // main camera's z. It is drawn one depth below the main camera into the render
            // texture.
            GameObject objPreviewCamera = GameObject.Instantiate(Camera.main.gameObject);
            objPreviewCamera.name = "PreviewCamera";
            previewCenter.z = Camera.main.gameObject.transform.position.z;
            objPreviewCamera.transform.position = previewCenter;
            previewCamera = objPreviewCamera.GetComponent<Camera>();
            previewCamera.depth = Camera.main.depth - 1f;
            previewCamera.targetTexture = renderTexture;
            // Every layer except HideInPreviewCamera is rendered.
            previewCamera.cullingMask = ~(1 << LayerMask.NameToLayer("HideInPreviewCamera"));

            preview.texture = renderTexture;
            preview.SetNativeSize();

            // Components other than Transform, Camera and Bloom are stripped from the clone, so
            // scripts copied from the main camera do not run on it.
            var components = objPreviewCamera.GetComponents<UnityEngine.Component>();
            foreach (var component in components)
                if (component.GetType() != typeof(Transform)
                    && component.GetType() != typeof(Camera)
                    && component.GetType() != typeof(UnityStandardAssets.ImageEffects.Bloom))
                    Destroy(component);
        }

        public void OnSymbolBtnClick(Button button)
        {
            Texture m_NewTexture = button.transform.Find("Image").GetComponent<Image>().sprite.texture;
            // Unity's renderer.material gives the target its own material instance, so the texture
            // change does not reach other renderers sharing that material.
            target.GetComponent<MeshRenderer>().material.mainTexture = m_NewTexture;
        }

        public void OnBiggerBtnClick()
        {
            float scale = target.transform.localScale.x;
            // Scale steps by 0.25 within 0.25..5 and is applied uniformly to x and y with z kept
            // at 1; only the x scale is read back.
            scale = Mathf.Clamp(scale + 0.25f, 0.25f, 5f);
            target.transform.localScale = new Vector3(scale, scale, 1);
            scaleText.text = scale.ToString();
        }

        public void OnSmallerBtnClick()
        {
            float scale = target.transform.localScale.x;
            scale = Mathf.Clamp(scale - 0.25f, 0.25f, 5f);
            target.transform.localScale = new Vector3(scale, scale, 1);
            scaleText.text = scale.ToString();
        }

	    public void OnSaveBtnClick()
        {
            // Save reads the target's current state back into the data; localPosition.x is stored
            // directly, so it is the negated slider value.
            customSymbolBlockData.spriteName = target.GetComponent<MeshRenderer>().material.mainTexture.name;
            customSymbolBlockData.scale = target.transform.localScale.x;
            var p = customSymbolBlockData.offset;
            p.x = target.transform.localPosition.x;
            p.y = target.transform.localPosition.y;
            customSymbolBlockData.offset = p;
			blockInput.Save();
			// Rotate runs after blockInput.Save, so the target takes whatever angle the data holds
			// at that point.
			Rotate();
			Hide();
		}

	    public void OnZOrderInputFieldEndEdit()
	    {
            int zLevel = int.Parse(zOrderInputField.text);
            zLevel = Mathf.Clamp(zLevel, -10, 10);
            zOrderInputField.text = zLevel.ToString();
            // Levels -10..10 are stored as zOrder -0.01..0.01, while the world z comes from
            // GetProperZ.
            float zOrder = zLevel * 0.001f;
            customSymbolBlockData.zOrder = zOrder;
            var pos = target.transform.position;
            pos.z = GetProperZ(zLevel);;
            target.transform.position = pos;
            // Listeners are notified after both the data and the position have changed.
            onZOrderChanged?.Invoke();
        }

		public float GetProperZ(float zOrder)
		{
            // Negative levels map above 1.55 and non-negative levels to 0.45 or below: level -2
            // gives 1.75, level 0 gives 0.45, and level 10 gives -0.55.
            if (zOrder < 0)
	                return 1.55f + Mathf.Abs(zOrder) * 0.1f;
	            else
	                return 0.45f - zOrder * 0.1f;
		}
		
        public void OnSliderInputFieldEndEdit(string text)
        {
	        // Both fields are reparsed whichever one was edited; a changed slider value fires its
	        // change handler, which moves the target and rewrites the field with two decimals.
	        sliderX.value = float.Parse(inputFieldX.text);
            sliderY.value = float.Parse(inputFieldY.text);
        }

        public void OnSliderXChange(float value)
        {
            var pos = target.transform.localPosition;
            // The sign is flipped between the slider value and local x.
            pos.x = - value;
            target.transform.localPosition = pos;
            inputFieldX.text = value.ToString("0.00");
        }
		
        public void OnSliderYChange(float value)
        {
            var pos = target.transform.localPosition;
            pos.y = value;
            target.transform.localPosition = pos;
            inputFieldY.text = value.ToString("0.00");
        }
		
        public void OnGraphTabClick()
	    {
		    graphPanel.SetActive(true);
		    blockInput.gameObject.SetActive(false);
	    }
	    
        public void OnFuncTabClick()
		{
			graphPanel.SetActive(false);
			// The input block is reloaded from the data each time the function tab opens.
			blockInput.SetData(customSymbolBlockData, false);
			blockInput.Show();
		}

		public void Rotate()
		{
			target.GetComponent<PhysicsRotate>().SetAngle(customSymbolBlockData.angle);
		}
		
		public void SetColor(Color col)
		{
			// The color is set on the target's material only; no data field is written here.
			target.GetComponent<MeshRenderer>().material.color = col;
		}
    }
}
