/*
 * Init flags the view and runs OnInited; Show and Hide toggle the GameObject and then call the
 * OnShow or OnHide hook for subclasses.
 */
using UnityEngine;
using UgcCore;

namespace Script.UILogic.Account {
    public class BaseView : MonoBehaviour
    {
		public bool IsInited { get; protected set; }

		virtual protected void OnInited() { }
		public virtual void Init()
		{
			IsInited = true;
			OnInited();
		}

		public void Show()
		{
			// Switching the object off first makes OnDisable and OnEnable fire again on a view
			// that is already visible.
			this.gameObject.SetActive(false);
			this.gameObject.SetActive(true);
			OnShow();
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
			OnHide();
		}

		protected virtual void OnShow() { }
		protected virtual void OnHide() { }

	}
}
