/*
 * On each enable, jumps the element to the anchored position from and tweens it back to the
 * position recorded in Awake. Disabling kills the tween and snaps the element home.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITweenerMove : MonoBehaviour {

	public AnimationCurve curve;
	public float duration = 0.5f;
	public Ease ease = Ease.Linear;
	public int loops = 1;
	public LoopType loopType = LoopType.Yoyo;
	public Vector3 from;
	private Vector3 start;
	
	void Awake () {
		start = GetComponent<RectTransform>().anchoredPosition;
	}
	

	void OnDisable () {
		StopAllCoroutines();
		RectTransform rect = GetComponent<RectTransform>();
		rect.DOKill();
		rect.anchoredPosition = start;
	}
	
	private void OnEnable()
	{
		RectTransform rect = GetComponent<RectTransform>();
		rect.DOKill();
		rect.anchoredPosition = from;
		// SetUpdate(true) runs the tween on unscaled time, so it still plays while timeScale is 0.
		var tweener = rect.DOAnchorPos(start, duration).SetUpdate(true);
		// Ease.INTERNAL_Custom selects the curve field instead of a preset ease.
		if (ease == Ease.INTERNAL_Custom)
		{
			tweener.SetEase(curve);
		}
		else
		{
			tweener.SetEase(ease);
		}
			
		// A loops value of 0 skips SetLoops and leaves DOTween's default single play.
		if (loops != 0)
		{
			tweener.SetLoops(loops,loopType);
		}
	}
}
