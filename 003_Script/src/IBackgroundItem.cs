/*
 * Defines what a background element must provide: init and reset, movement by a vector through
 * PlayMove or EidtMove, readable and settable Bounds, loop flags and a colour callback.
 */
using UgcCore.EventCore;
using UnityEngine;

public interface IBackgroundItem
{
    void Init();
    void ResetPosition();

    void PlayMove(Vector3 vector, bool isCompensate);
    void EidtMove(Vector3 vector);

    void ResetCalculationGroup();

    Rect Bounds { get; set; }
    bool IsVerticalLoop { get; }
    bool IsBottomJustify { get; }

    void UpdateSpeed(CoreEvent obj = null);

    GameObject gameObject { get; }
    void OnBackgroundColorChanged(Color obj);
	void OnRepeatInit();
}
