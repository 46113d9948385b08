namespace UgcCore.UICore
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Groups UI elements under one RectTransform container on the application canvas, sized to the
    /// CanvasScaler's reference resolution. AddElement reparents and records an element,
    /// RemoveElement only drops it from the list, and SetVisible shows or hides the whole container
    /// at once.
    /// </summary>
    public class UILayer
    {
        private readonly RectTransform _uiContainer = null;
        private readonly Canvas _canvas = null;

        private readonly UILayerData _layerData = null;
        private List<UIMonoBehaviour> _elementList = new List<UIMonoBehaviour>();

        public UILayer(UICanvas canvas, UILayerData layerData)
        {
            if (canvas == null || layerData == null)
            {
                // Both canvas and layerData are required.
                throw new ArgumentException();
            }

            _canvas = canvas.GetCanvas();
            _layerData = layerData;

            var newGameObject = new GameObject(layerData.Name);
            _uiContainer = newGameObject.AddComponent<RectTransform>();
            _uiContainer.SetParent(_canvas.transform, false);
            _uiContainer.sizeDelta = canvas.GetCanvasScaler().referenceResolution;
        }

        public void AddElement(UIMonoBehaviour element)
        {
            element.rectTransform.SetParent(_uiContainer, false);
            this._elementList.Add(element);
        }

        public void RemoveElement(UIMonoBehaviour element)
        {
            // The element stays parented under the container; only the list changes.
            this._elementList.Remove(element);
        }

        public List<UIMonoBehaviour> GetAllElements()
        {
            // Returns the live list, so changes made by callers alter the layer's own record.
            return this._elementList;
        }

        public void SetVisible(bool visible)
        {
            this._uiContainer.gameObject.SetActive(visible);
        }
    }
}
