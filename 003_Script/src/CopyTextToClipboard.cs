/*
 * Static helper that hands the given text to MobileUtils.CopyTextToClipboard.
 */
using UnityEngine;
using Script.Mobile;

public class CopyTextToClipboard
{
    public static void Copy(string text)
    {
        MobileUtils.CopyTextToClipboard(text);
    }
}
