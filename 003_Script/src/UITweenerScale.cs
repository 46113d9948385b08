using UnityEngine;
using DG.Tweening;

/// <summary>
/// Scale counterpart of UITweenerMove: each enable tweens the scale from "from" to the scale the
/// object had at Awake, and each disable stops it and restores that scale.
/// </summary>
public class UITweenerScale : MonoBehaviour {

	public AnimationCurve curve;
	public float duration = 0.5f;
	public Ease ease = Ease.Linear;
	public int loops = 1;
	public LoopType loopType = LoopType.Yoyo;
	public Vector3 from;
	private Vector3 start;

	void Awake () {
		start = transform.localScale;
	}

	void OnDisable () {
		StopAllCoroutines();
		transform.DOKill();
		transform.localScale = start;
	}

	private void OnEnable()
	{
		transform.DOKill();
		transform.localScale = from;
		// Uses unscaled time, so it still plays when the time scale is zero.
		var tweener = transform.DOScale(start, duration).SetUpdate(true);
		if (ease == Ease.INTERNAL_Custom)
		{
			tweener.SetEase(curve);
		}
		else
		{
			tweener.SetEase(ease);
		}

		// A loop count of zero leaves the tween's own default loop setting.
		if (loops != 0)
		{
			tweener.SetLoops(loops,loopType);
		}
	}
}
