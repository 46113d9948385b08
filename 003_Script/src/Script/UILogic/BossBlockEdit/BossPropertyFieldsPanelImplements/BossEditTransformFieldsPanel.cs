/*
 * Edits a boss's position, angle, scale and flips, all held in a TransformData. Text fields are
 * parsed to two decimals and clamped when editing ends, and the slider and the scale field share
 * one handler. The panel subscribes to the bound data's PositionChangedEvent, so moves made
 * through SetPosition elsewhere refresh the X and Y fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    public class TransformData
    {
        public Vector2 Position;
        public float Angle;
        public float Scale = 1;
        public bool IsFlipX;
        public bool IsFlipY;

        /// <summary>
        /// Returns the scale as a signed factor, negated when flipped; for example, Scale 2 with
        /// IsFlipX gives -2.
        /// </summary>
        public float GetFlipXAngle()
        {
            return !IsFlipX ? Scale : -Scale;
        }

        public float GetFlipYAngle()
        {
            return !IsFlipY ? Scale : -Scale;
        }

        public event Action<Vector2> PositionChangedEvent;

        
        public void SetPosition(Vector2 position)
        {
            Position = position; 
            PositionChangedEvent?.Invoke(position);
        }
    }
    public class BossEditTransformFieldsPanel : BossEditFieldsPanelBase
    {
        public InputField PosX;
        public InputField PosY;
        public InputField Angle;
        public InputField Scale;
        public Slider ScaleSlider;
        public Toggle FlipX;
        public Toggle FlipY;

        private TransformData _data;

        private void Awake()
        {
            ScaleSlider.minValue = 0;
            ScaleSlider.maxValue = 10;
            Scale.onEndEdit.AddListener(OnScaleEnd);
            ScaleSlider.onValueChanged.AddListener(OnScaleChanged);
            Angle.onEndEdit.AddListener(OnAngleEnd);
            PosX.onEndEdit.AddListener(OnXEnd);
            PosY.onEndEdit.AddListener(OnYEnd);
            FlipX.onValueChanged.AddListener(OnFlipX);
            FlipY.onValueChanged.AddListener(OnFlipY);
        }

        private void OnFlipY(bool arg0)
        {
            _data.IsFlipY = arg0;
            
        }

        private void OnFlipX(bool arg0)
        {
            _data.IsFlipX = arg0;
        }

        /// <summary>
        /// Empty text counts as 0. Otherwise the number is formatted to two decimals, so "1.234"
        /// shows as "1.23", and the value returned is that number clamped to min..max. Text that is
        /// not a number throws.
        /// </summary>
        private float SetFloat(InputField txt,string floatValue,float min,float max)
        {
            string str =  string.IsNullOrEmpty(floatValue) ? "0" : float.Parse(floatValue).ToString("f2");
            float result = Mathf.Clamp(float.Parse(str), min, max);
            txt.text = str;
            return result;
        }

        private void OnXEnd(string arg0)
        {
            if (_data == null)
            {
                return;
            }
            _data.Position.x = SetFloat(PosX,arg0,-2500,2500);
        }

        private void OnYEnd(string arg0)
        {
            
            if (_data == null)
            {
                return;
            }
            _data.Position.y =  SetFloat(PosY,arg0,-2500,2500);
        }

        private void OnAngleEnd(string arg0)
        {
            if (_data == null)
            {
                return;
            }
            _data.Angle =  SetFloat(Angle,arg0,-4000,4000);
        }

        private void OnScaleEnd(string arg)
        {
            if (_data == null)
            {
                return;
            }
            string str =  string.IsNullOrEmpty(arg) ? "0" : float.Parse(arg).ToString("f2");
            float result = float.Parse(str);
            result = Mathf.Clamp(result,0.0f,10);
            Scale.text = str;
            // Keeps the sign of the current scale and replaces its size: Scale -2 with input "3"
            // gives -3. Mathf.Sign treats 0 as positive.
            _data.Scale = Mathf.Sign(_data.Scale)*result;
        }

        private void OnScaleChanged(float arg)
        {
            // Routed through text so slider values get the same rounding and clamping as typed
            // values.
            OnScaleEnd(arg.ToString());
        }

        public void SetData(TransformData data)
        {
            // Unsubscribes from the previous data so its position changes no longer update these
            // fields.
            if (_data != null)
            {
                _data.PositionChangedEvent -= OnPositionChanged;
            }
            _data = data;
            _data.PositionChangedEvent += OnPositionChanged;
            UpdateView();
        }

        private void OnPositionChanged(Vector2 obj)
        {
            PosX.text = obj.x.ToString();
            PosY.text = obj.y.ToString();
        }

        public override void UpdateView()
        {
            PosX.text = _data.Position.x.ToString();
            PosY.text = _data.Position.y.ToString();
            Angle.text = _data.Angle.ToString();
            Scale.text = _data.Scale.ToString();
            ScaleSlider.value = _data.Scale;
            FlipX.isOn = _data.IsFlipX;
            FlipY.isOn = _data.IsFlipY;
        }

        public override void ClearView()
        {
            PosX.text = "0";
            PosY.text = "0";
            Angle.text = "0";
            Scale.text = "0";
            // Changing the slider value raises OnScaleChanged, which writes into the bound data if
            // any is set.
            ScaleSlider.value = 1;
            FlipX.isOn = false;
            FlipY.isOn = false;
            
        }
    }
}
