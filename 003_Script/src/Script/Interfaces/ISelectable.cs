/*
 * Selection contract: a read-only IsSelected, separate single-select and multi-select checks, and
 * select, deselect and multi-select actions.
 */
using UnityEngine;

namespace Script.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; }

        bool CanBeSelected();

        bool CanBeMultSelected();

        void Select(); // 选中

        void CancelSelect(); // 取消选中

        void MultiSelect(); // 多选
    }
}
