/*
 * Maps each hotkey action to its list of key strings, kept separately for game, editor and system
 * contexts; every map starts empty.
 */
using System.Collections.Generic;
using Script.Module.System;

namespace Script.Manager.Storage.UserStorage
{
    public class HotKeyUserData: UserStorageData
    {
        public Dictionary<HotKeyActionDefine, List<string>> GameKeyLists = new Dictionary<HotKeyActionDefine, List<string>>();

        public Dictionary<HotKeyActionDefine, List<string>> EditorKeyLists = new Dictionary<HotKeyActionDefine, List<string>>();
        
        public Dictionary<HotKeyActionDefine, List<string>> SystemKeyLists = new Dictionary<HotKeyActionDefine, List<string>>();
    }
}
