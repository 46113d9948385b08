/*
 * An edit panel that moves a target by X and Y offsets from an origin position and stores them in
 * its BeatData. SetObjectData reads a HandlePositionEditData and opens the panel, which loads the
 * sliders and fields from beatData.offset and offsetY and places the X and Y sub-panels near the
 * origin's screen point. A slider change updates both fields, the target's position and the
 * BeatData; finishing an edit in either field parses both back into the sliders, which leads to
 * the same path. isOpening blocks these handlers while Open fills the controls.
 */
using Script.Interfaces;
using Script.Manager.Object;
using Script.Module.Object.ObjectData;
using Script.UILogic;
using UnityEngine;
using UnityEngine.UI;


namespace PhysicsProject.Scripts
{
    public class PositionHandlePanel : EditCommonPanel
    {
        private Transform target;
        private Vector3 originPosition;
        private BeatData beatData;
        public GameObject xPanel;
        public GameObject yPanel;
        public InputField inputField;
        public Slider slider;
        public InputField inputFieldY;
        public Slider sliderY;
        public Button closeBtn;
        private bool isOpening;


        protected override void OnInited()
        {
            base.OnInited();
            inputField.onEndEdit.AddListener(OnInputFieldValueChange);
            slider.onValueChanged.AddListener(OnSliderSlide);
            inputFieldY.onEndEdit.AddListener(OnInputFieldValueChange);
            sliderY.onValueChanged.AddListener(OnSliderSlide);
            closeBtn.onClick.AddListener(OnClose);

        }

        private void OnClose()
        {
            this.Hide();
        }

        public override void SetObjectData(IPanelEditableObject objectEditable)
        {
            base.SetObjectData(objectEditable);
            // The as cast gives null for edit data of any other type.
            var handlePositionEditData = _editData as HandlePositionEditData;
            Open(handlePositionEditData.Target, handlePositionEditData.OriginPos, handlePositionEditData.BeatData);
        }

        private void Open(Transform target, Vector3 originPos, BeatData beatData)
        {
            this.target = target;
            this.beatData = beatData;
            isOpening = true;
            originPosition = originPos;
            slider.value = beatData.offset;
            sliderY.value = beatData.offsetY;
            inputField.text = slider.value.ToString("0.00");
            inputFieldY.text = sliderY.value.ToString("0.00");
            
            var canvas = GameObject.Find("Canvas");
            var rectTransform = canvas.GetComponent<RectTransform>();
            var worldPoint =  Camera.main.WorldToViewportPoint(originPos);
            // Viewport coordinates run 0..1 from the bottom-left; subtracting half the canvas size
            // makes them offsets from its centre, e.g. viewport (0.75,0.5) on a 1920x1080 canvas
            // gives (480,0).
            var canvasPoint = new Vector2(worldPoint.x * rectTransform.sizeDelta.x-rectTransform.sizeDelta.x*0.5f, worldPoint.y * rectTransform.sizeDelta.y - rectTransform.sizeDelta.y * 0.5f);
          
            var rectTransformX = xPanel.GetComponent<RectTransform>();
            // The X panel sits 180 units below the point and the Y panel 180 to its right.
            rectTransformX.anchoredPosition = canvasPoint+new Vector2(0, -180f);
            
            var rectTransformY = yPanel.GetComponent<RectTransform>();
            rectTransformY.anchoredPosition = canvasPoint+new Vector2(180, 0);

            isOpening = false;
            Show();
        }

        public void OnSliderSlide(float arg0)
        {
            if (isOpening) return;
            inputField.text = slider.value.ToString("0.00");
            inputFieldY.text = sliderY.value.ToString("0.00");
            var originPos = originPosition;
            // Offsets add to the stored origin, not the current position, so sliding back and
            // forth never accumulates.
            originPos.x += slider.value;
            originPos.y += sliderY.value;
            target.transform.position = originPos;
            beatData.offset = slider.value;
            beatData.offsetY = sliderY.value;
        }

        public void OnInputFieldValueChange(string arg0)
        {
            if (isOpening) return;
            // Text that doesn't parse leaves the slider as it was and the field shows the slider's
            // value again; a parsed value is clamped to the slider's range.
            if (float.TryParse(inputField.text, out var x)) slider.value = x;
            inputField.text = slider.value.ToString("0.00");
            if (float.TryParse(inputFieldY.text, out var y)) sliderY.value = y;
            inputFieldY.text = sliderY.value.ToString("0.00");
        }

        /// <summary>
        /// Lists the object types this panel edits.
        /// </summary>
        public override ObjectType[] GetObjectTypes()
        {
            return new []
            {
                ObjectType.BeatBlock,
                ObjectType.SoundTrigger,
            };
        }
    }
}
