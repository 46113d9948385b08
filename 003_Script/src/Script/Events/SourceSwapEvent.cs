/*
 * Describes swapping two source items under one fixed name; the constructor sets nothing else, so
 * callers fill in the page id, both grid positions and both rows' lists.
 */
using System.Collections.Generic;
using Script.Interfaces;
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class SourceSwapEvent : CommonEvent
    {
        public int PageId;
        public const string SourceSwap = "source_swap";
        public Vector2 GridPosition1;

        public Vector2 GridPosition2;
        public List<ISourceDisplayItemData> Row1List;

        public List<ISourceDisplayItemData> Row2List;

        public SourceSwapEvent() : base(SourceSwap)
        {
        }
    }
}
