/*
 * Editor and play hotkey actions numbered upward from zero in declaration order, CameraMoveUp at 0
 * through PropertyEdit at 23; inserting a member shifts every later value.
 */
using UnityEngine;

namespace Script.Module.System
{
    public enum HotKeyActionDefine
    {
        CameraMoveUp = 0,
        CameraMoveLeft,
        CameraMoveRight,
        CameraMoveDown,
        ZoomIn,
        ZoomOut,
        Copy,
        Erase,
        ScreenRefLine,
        BlockOriginalPosition,
        EmptyState,
        Setting,
        EditPlay,
        ReturnEdit,
        Jump,
        Attack,
        ContinueGame,
        PauseGame,
        ClosePanel,
        LevelShotLarge,
        SaveLevel,
        QuitEditLevel,
        DeleteBlock,
        PropertyEdit
    }
}
