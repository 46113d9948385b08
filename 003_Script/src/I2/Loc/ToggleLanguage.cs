/*
 * Cycles the localization language every three seconds: Start schedules test after 3 s, and each
 * test call moves to the next language and schedules itself again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class ToggleLanguage : MonoBehaviour
    {
        void Start()
        {
            this.Invoke(nameof(test), 3);
        }

        void test()
        {
            var all = LocalizationManager.GetAllLanguages(true);
            int curIdx = all.IndexOf(LocalizationManager.CurrentLanguage);
            // A language missing from the list gives -1 and picks the first; otherwise the index
            // wraps, so index 2 of 3 becomes 0.
            if (curIdx < 0)
            {
                curIdx = 0;
            }
            else
            {
                curIdx++;
                curIdx %= all.Count;
            }
            // Fails only for an empty list, and then no language is set.
            if (curIdx < all.Count)
                LocalizationManager.CurrentLanguage = all[curIdx];
            this.Invoke(nameof(test), 3);
        }
    }
}
