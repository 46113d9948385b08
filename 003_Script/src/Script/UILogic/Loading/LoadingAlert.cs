/*
 * A modal alert with either OK and Cancel buttons or a single Return button. Show sets the text,
 * the button set and the close callback, then activates the object; every button hides the alert
 * first and then reports which button closed it.
 */
using System;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Loading
{
	public class LoadingAlert : MonoBehaviour
	{
		public Text AlertText;
		public Button OkBtn;
		public Button CancelBtn;
		public Button ReturnBtn;

		private Action<AlertCloseType> CloseFunction;

		void Awake()
		{
			OkBtn.onClick.AddListener(OnOk);
			CancelBtn.onClick.AddListener(OnCancel);
			ReturnBtn.onClick.AddListener(OnReturn);
		}

		void OnReturn()
		{
			Hide();
			if (CloseFunction != null)
			{
				CloseFunction.Invoke(AlertCloseType.Return);
			}
		}
		
		void OnCancel()
		{
			Hide();
			if (CloseFunction != null)
			{
				CloseFunction.Invoke(AlertCloseType.Cancel);
			}
		}
		
		void OnOk()
		{
			Hide();
			if (CloseFunction != null)
			{
				CloseFunction.Invoke(AlertCloseType.OK);
			}
		}
		
		/// <summary>
		/// 显示
		/// </summary>
		/// <param name="text">显示文字</param>
		/// <param name="alertShowType">按钮类型</param>
		/// <param name="closeFunction">关闭回调</param>
		public void Show(string text, AlertShowType alertShowType = AlertShowType.OK_Cancel,Action<AlertCloseType> closeFunction = null)
		{
			// Replaces any earlier callback; with null, the buttons only hide the alert.
			CloseFunction = closeFunction;
			AlertText.text = text;
			// OK_Cancel shows the first two buttons and Return only the third; any other value
			// leaves all three hidden.
			OkBtn.gameObject.SetActive(alertShowType == AlertShowType.OK_Cancel);
			CancelBtn.gameObject.SetActive(alertShowType == AlertShowType.OK_Cancel);
			ReturnBtn.gameObject.SetActive(alertShowType == AlertShowType.Return);
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
