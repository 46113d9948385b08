/*
 * Copy-paste contract: copy and drag-copy checks, copy hooks, paste, and accessors for the source
 * id and a data string.
 */
using UnityEngine;

namespace Script.Interfaces
{
    public interface ICopyable
    {
        bool CanCopy();
        bool CanDragCopy(); 
        void Copied();  //被复制的
        void AfterCopied(); //被复制后
        //如果可以拖拽复制，
        void Paste();

        int GetSrcId();

        string GetDataString();
    }
}
