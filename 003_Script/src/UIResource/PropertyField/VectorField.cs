/*
 * Wires a label and three text inputs, found among this RectTransform's children, into one
 * vector-style property field. Awake looks up the children named Label, InputX, InputY and InputZ
 * and registers one end-edit handler per axis. SetLabel writes the label text and relies on Awake
 * having run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIResource.PropertyField
{
    /// <summary>
    /// Unity allows only one VectorField on a GameObject.
    /// </summary>
    [DisallowMultipleComponent]
    public class VectorField : MonoBehaviour
    {
        private Text _label;
        private InputField _fieldX;
        private InputField _fieldY;
        private InputField _fieldZ;

        private RectTransform _transform;
        // Use this for initialization
        void Awake()
        {
            _transform = GetComponent<RectTransform>();
            // Find with a plain name searches direct children only; a missing child makes the
            // chained GetComponent throw a NullReferenceException.
            _label = _transform.Find("Label").GetComponent<Text>();
            _fieldX = _transform.Find("InputX").GetComponent<InputField>();
            _fieldY = _transform.Find("InputY").GetComponent<InputField>();
            _fieldZ = _transform.Find("InputZ").GetComponent<InputField>();
            
            _fieldX.onEndEdit.AddListener(OnFieldXEnd);
            _fieldY.onEndEdit.AddListener(OnFieldYEnd);
            _fieldZ.onEndEdit.AddListener(OnFieldZEnd);
            
        }

        private void OnFieldZEnd(string arg)
        {
        }

        private void OnFieldYEnd(string arg)
        {
  
        }

        private void OnFieldXEnd(string arg)
        {
           
        }

        public void SetLabel(string label)
        {
            // _label is assigned in Awake, so calling this before Awake throws.
            _label.text = label;
        }
        
    }
}
