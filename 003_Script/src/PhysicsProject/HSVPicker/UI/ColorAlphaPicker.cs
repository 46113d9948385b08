/*
 * Keeps a ColorPicker's alpha tied to a Slider on the same GameObject: Awake subscribes to both,
 * and a change in either writes the slider value into the picker's alpha and shows it in
 * AlphaText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PhysicsProject.HSVPicker.UI
{
    public class ColorAlphaPicker : MonoBehaviour
    {
        public ColorPicker Picker;
        public Text AlphaText;
        private Slider _slider;
        private void Awake()
        {
            _slider = GetComponent<Slider>();
            _slider.onValueChanged.AddListener(OnAlphaChanged);
            Picker.onValueChanged.AddListener(OnPickerValueChanged);
        }

        private void OnPickerValueChanged(Color arg0)
        {
            // A new picker colour takes the slider's alpha again.
            OnAlphaChanged(_slider.value);
        }

        private void OnAlphaChanged(float value)
        {
            var color = Picker.CurrentColor;
            // Rounded to two decimals, e.g. 0.456 becomes 0.46.
            color.a = (float)System.Math.Round(value,2);
            Picker.CurrentColor = color;
            AlphaText.text = color.a.ToString();
        }
    }
}
