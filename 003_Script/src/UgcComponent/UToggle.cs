using UnityEngine.UI;

namespace UgcComponent
{
    /// <summary>
    /// Toggle whose IsOn is its isOn: setting it to a new value raises onValueChanged.
    /// </summary>
    public class UToggle : Toggle
    {
        public bool IsOn
        {
            get { return isOn; }
            set { isOn = value; }
        }
    }
}
