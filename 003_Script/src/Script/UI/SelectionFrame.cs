/*
 * Draws the drag selection rectangle. StartMove caches the UI scale ratio and puts the frame's
 * corner at the press point, Move resizes it as the drag goes on, and StopMove hides it. Move
 * divides by the cached ratio, so StartMove must be called first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Script.Manager.Game;
using UgcCore.UICore;

namespace Script.UI
{
    // 指示移动的选择框
    public class SelectionFrame : UIMonoBehaviour
    {
        // 选择框矩形
        private RectTransform selectionFrame;

        // UI 缩放比例（用于转换为屏幕坐标）
        private float _uiScaleRatio;

        // 初始化
        protected override void OnInited()
        {
            base.OnInited();
            selectionFrame = transform.GetComponent<RectTransform>();
        }

        // 开始拖拽（重置框体坐标，为了修正初始缩放值，显示框体）
        public void StartMove(Vector2 point)
        {
            var app = GameManager.GetInstance().GetApplication();
            _uiScaleRatio = app.AppUiCanvas.GetUiScaleRatio();
            gameObject.SetActive(true);
            selectionFrame.position = point;
        }

        // 获取所在的层级
        public override int GetLayerIndex()
        {
            return 0;
        }

        // 拖拽移动（矩形从指定坐标向指定方向移动指定长度，逆方向时修正缩放值，坐标值也是屏幕坐标）
        public void Move(Vector2 totalMove)
        {
            var scale = selectionFrame.localScale;
            var move = totalMove;
            // A negative scale flips the frame so it grows from the start point toward the drag,
            // and the size is the absolute move turned into UI units: move (-200, 100) at ratio 2
            // gives scale (-1, -1) and size (100, 50). A zero x counts as negative, a zero y as
            // positive.
            scale.x = totalMove.x > 0 ? 1 : -1;
            scale.y = totalMove.y > 0 ? -1 : 1;
            move.x = Math.Abs(move.x);
            move.y = Math.Abs(move.y);
            selectionFrame.localScale = scale;
            selectionFrame.sizeDelta = move / _uiScaleRatio;
        }

        // 停止拖拽（隐藏选择框）
        public void StopMove()
        {
            gameObject.SetActive(false);
        }
    }
}
