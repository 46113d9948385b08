using UnityEngine.UI;

namespace UgcComponent
{
    /// <summary>
    /// Toggle whose IsOn mirrors a state: setting it changes isOn without raising onValueChanged.
    /// </summary>
    public class UToggle : Toggle
    {
        public bool IsOn
        {
            get { return isOn; }
            set { SetIsOnWithoutNotify(value); }
        }
    }
}
