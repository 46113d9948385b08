/*
 * Keeps three static tables (system, editor and game) that map each action to the KeyCode names
 * bound to it, for example "Escape". It also keeps a HotKeyUserData object that is saved under
 * "hot_key_data". At each login the editor and game tables are loaded from storage, or all tables
 * are filled with defaults when nothing is stored. System keys are reset to defaults in both
 * cases. Lookups read the tables directly, ModKeyList rewrites one action's keys in memory, and
 * Save persists the data and raises HotKeyChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Script.Manager.Config;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Module.Account;
using Script.Module.Storage.UserStorage;
using Script.Module.System;
using UnityEngine;

namespace Script.Module.System
{
    public class HotKeyModule : GameModuleBase
    {
        /// <summary>
        /// Raised after stored keys are loaded and after every Save; not raised when defaults are
        /// created at a first login.
        /// </summary>
        public static event Action HotKeyChangedEvent;
        /// <summary>
        /// The object that Save writes. Each Init method points its list properties at the static
        /// tables, so later edits to the tables are what gets saved.
        /// </summary>
        private static HotKeyUserData _hotKeyData;
        /// <summary>
        /// Static and shared by every instance; empty until a login runs InitKeys, so lookups
        /// before that return null.
        /// </summary>
        private static Dictionary<HotKeyActionDefine, List<string>> _systemHotKeyDictionary =
            new Dictionary<HotKeyActionDefine, List<string>>();
        private static Dictionary<HotKeyActionDefine, List<string>> _editorHotKeyDictionary =
            new Dictionary<HotKeyActionDefine, List<string>>();
        private static Dictionary<HotKeyActionDefine, List<string>> _gameHotKeyDictionary =
            new Dictionary<HotKeyActionDefine, List<string>>();

        protected override void OnInited()
        {
            base.OnInited();
            // Keys are set up on each login rather than at module init.
            GetModule<AccountModule>().LoginSuccessedEvent += OnLogin;
        }

        private void OnLogin()
        {
            InitKeys();
        }

        private static void InitKeys()
        {
            if (!LocalStorageManager.GetInstance().IsUserDataExisted("hot_key_data"))
            {
                
                _hotKeyData = new HotKeyUserData();
                InitWidthDefault();
                return;
            }
            _hotKeyData = LocalStorageManager.GetInstance().GetUserData<HotKeyUserData>("hot_key_data");
            // The stored editor and game tables replace the in-memory ones, while the system table
            // is rebuilt from defaults, so system bindings from storage are not kept.
            _editorHotKeyDictionary = _hotKeyData.EditorKeyLists;
            InitDefaultSystemKeys();
            _gameHotKeyDictionary = _hotKeyData.GameKeyLists;
            HotKeyChangedEvent?.Invoke();
        }

        /// <summary>
        /// Resets all three tables in the order editor, system, game.
        /// </summary>
        private static void InitWidthDefault()
        {
            InitDefaultUserKeys();
            InitDefaultSystemKeys();
            InitDefaultGameKeys();
        }

        private static void InitDefaultSystemKeys()
        {
            if (_systemHotKeyDictionary == null)
            {
                _systemHotKeyDictionary = new Dictionary<HotKeyActionDefine, List<string>>();
                _hotKeyData.SystemKeyLists = _systemHotKeyDictionary;
            }
            else
            {
                // In this branch the table is cleared, then attached to _hotKeyData below.
                _systemHotKeyDictionary.Clear();
            }
            _hotKeyData.SystemKeyLists = _systemHotKeyDictionary;
            
            // Several actions share one key, for example Escape for ClosePanel, ContinueGame and
            // PauseGame. Nothing rejects this, so callers have to check by action.
            AddSystemHotKey(HotKeyActionDefine.ClosePanel, KeyCode.Escape);
            AddSystemHotKey(HotKeyActionDefine.SaveLevel, KeyCode.S);
            AddSystemHotKey(HotKeyActionDefine.QuitEditLevel,KeyCode.Q);
            
            AddSystemHotKey(HotKeyActionDefine.LevelShotLarge, KeyCode.K);
            AddSystemHotKey(HotKeyActionDefine.BlockOriginalPosition, KeyCode.P);
            AddSystemHotKey(HotKeyActionDefine.ScreenRefLine, KeyCode.L);
            
            AddSystemHotKey(HotKeyActionDefine.ContinueGame, KeyCode.Escape);
            AddSystemHotKey(HotKeyActionDefine.PauseGame, KeyCode.Escape);
        }

        private static void InitDefaultGameKeys()
        {
            if (_gameHotKeyDictionary == null)
            {
                _gameHotKeyDictionary = new Dictionary<HotKeyActionDefine, List<string>>();
                _hotKeyData.GameKeyLists = _gameHotKeyDictionary;
            }
            else
            {
                _gameHotKeyDictionary.Clear();
            }
            _hotKeyData.GameKeyLists = _gameHotKeyDictionary;

            AddGameHotKey(HotKeyActionDefine.Attack, KeyCode.J);
            // Jump is given two key names, Space and K.
            AddGameHotKey(HotKeyActionDefine.Jump, KeyCode.Space, KeyCode.K);
        }

        private static void InitDefaultUserKeys()
        {
            if (_editorHotKeyDictionary == null)
            {
                _editorHotKeyDictionary = new Dictionary<HotKeyActionDefine, List<string>>();
                _hotKeyData.EditorKeyLists = _editorHotKeyDictionary;
            }
            else
            {
                _editorHotKeyDictionary.Clear();
            }
            _hotKeyData.EditorKeyLists = _editorHotKeyDictionary;
            
            AddEditorHotKey(HotKeyActionDefine.CameraMoveLeft, KeyCode.A, KeyCode.LeftArrow);
            AddEditorHotKey(HotKeyActionDefine.CameraMoveRight,  KeyCode.D, KeyCode.RightArrow);   
            AddEditorHotKey(HotKeyActionDefine.CameraMoveUp,  KeyCode.W, KeyCode.UpArrow);
            AddEditorHotKey(HotKeyActionDefine.CameraMoveDown,  KeyCode.S, KeyCode.DownArrow);
            
            AddEditorHotKey(HotKeyActionDefine.ZoomOut,  KeyCode.Minus );
            AddEditorHotKey(HotKeyActionDefine.ZoomIn,  KeyCode.Equals);
            
            AddEditorHotKey(HotKeyActionDefine.Erase,  KeyCode.E);
            AddEditorHotKey(HotKeyActionDefine.Copy,  KeyCode.Q);
            AddEditorHotKey(HotKeyActionDefine.EditPlay,  KeyCode.Return);
            AddEditorHotKey(HotKeyActionDefine.ReturnEdit,  KeyCode.Return, KeyCode.Escape);
            AddEditorHotKey(HotKeyActionDefine.Setting,  KeyCode.Escape);
            AddEditorHotKey(HotKeyActionDefine.DeleteBlock,  KeyCode.Delete);
            AddEditorHotKey(HotKeyActionDefine.EmptyState,  KeyCode.Space);
            AddEditorHotKey(HotKeyActionDefine.PropertyEdit,  KeyCode.R);
        }
        
        
        /// <summary>
        /// Returns the stored list itself, so changing it changes the table; null means the action
        /// has no entry.
        /// </summary>
        public static List<string> GetGameHotKeyList(HotKeyActionDefine action)
        {
            return GetListByAction(_gameHotKeyDictionary, action);
        }   
        
        public static List<string> GetEditorHotKeyList(HotKeyActionDefine action)
        {
            return GetListByAction(_editorHotKeyDictionary, action);
        }   
        
        public static List<string> GetSystemHotKeyList(HotKeyActionDefine action)
        {
            return GetListByAction(_systemHotKeyDictionary, action);
        }

        /// <summary>
        /// A null or empty list gives an empty string. The first name is used as given, and null
        /// entries after it are skipped; for example, ["Escape"] gives "Escape".
        /// </summary>
        public static string KeyListToUpString(List<string> list)
        {
            if (list != null && list.Count > 0)
            {
                global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder(list[0]);
                for (int i = 1; i < list.Count; i++)
                {
                    if (list[i] == null)
                    {
                        continue;
                    }
                    if (i == list.Count -1)
                    {
                        sb.Append(list[i].ToUpper());
                    }
                    else
                    {
                        sb.Append("+" + list[i].ToUpper());
                    }
                }
                return sb.ToString();
            }

            return "";
        }

        private static List<string> GetListByAction(Dictionary<HotKeyActionDefine, List<string>> list, HotKeyActionDefine actionDefine)
        {
            // On a miss TryGetValue sets outList to null, which is what callers get.
            list.TryGetValue(actionDefine, out var outList);
            return outList;
        }
        
        private static void AddSystemHotKey(HotKeyActionDefine actionDefine, params KeyCode[] keyList)
        {
            AddHotKeyToList(_systemHotKeyDictionary, actionDefine, keyList);
        }
        
        private static void AddEditorHotKey(HotKeyActionDefine actionDefine, params KeyCode[] keyList)
        {
            AddHotKeyToList(_editorHotKeyDictionary, actionDefine, keyList);
        }

        private static void AddGameHotKey(HotKeyActionDefine actionDefine, params KeyCode[] keyList)
        {
            AddHotKeyToList(_gameHotKeyDictionary, actionDefine, keyList);
        }
        
        /// <summary>
        /// Builds the list of declared KeyCode names on every call and skips any key whose name is
        /// not in it. New names are appended without duplicates, and the list is created on the
        /// first key. For example, Return then Escape for ReturnEdit gives ["Return", "Escape"].
        /// </summary>
        private static void AddHotKeyToList(Dictionary<HotKeyActionDefine, List<string>> list, HotKeyActionDefine actionDefine, 
            params KeyCode[] keyList)
        {
            var keyCodeList = Enum.GetNames(typeof(KeyCode)).ToList();
            foreach (var keyCode in keyList)
            {
                var keyString = keyCode.ToString();
                if (!keyCodeList.Contains(keyString))
                {
                    continue;
                }

                if (list.TryGetValue(actionDefine, out var key))
                {
                    if (!key.Contains(keyString))
                    {
                        key.Add(keyString);
                    }
                }
                else
                {
                    key = new List<string> {keyString};
                    list.Add(actionDefine, key);
                }
            }
        }

        /// <summary>
        /// True if any action in the table lists the exact, case-sensitive name.
        /// </summary>
        private static bool IsKeyInDictionary(Dictionary<HotKeyActionDefine, List<string>> list, string keyString)
        {
            foreach (var key in list)
            {
                if (IsKeyByActionInDictionary(list, key.Key, keyString))
                {
                    return true;
                }
            }

            return false;
        }
        
        private static bool IsKeyByActionInDictionary(Dictionary<HotKeyActionDefine, List<string>> list, HotKeyActionDefine actionDefine, string keyString)
        {
            if (list.TryGetValue(actionDefine, out var keyList))
            {
                return keyList.Contains(keyString);
            }

            return false;
        }

        public static bool IsGameKey(string keyString)
        {
            return IsKeyInDictionary(_gameHotKeyDictionary, keyString);
        }
        
        public static bool IsSystemKey(string keyString)
        {
            return IsKeyInDictionary(_systemHotKeyDictionary, keyString);
        }
        
        public static bool IsEditorKey(string keyString)
        {
            return IsKeyInDictionary(_editorHotKeyDictionary, keyString);
        }

        public static bool IsGameKeyByAction(HotKeyActionDefine action, string keyString)
        {
            return IsKeyByActionInDictionary(_gameHotKeyDictionary, action, keyString);
        }

        public static bool IsSystemKeyByAction(HotKeyActionDefine actionDefine, string keyString)
        {
            return IsKeyByActionInDictionary(_systemHotKeyDictionary, actionDefine, keyString);
        }
        
        public static bool IsEditorKeyByAction(HotKeyActionDefine actionDefine, string keyString)
        {
            return IsKeyByActionInDictionary(_editorHotKeyDictionary, actionDefine, keyString);
        }


        /// <summary>
        /// The editor table is searched first, then the game table; an action in neither, or any
        /// system action, is left unchanged. Only the in-memory data changes until Save is called.
        /// </summary>
        public static void ModKeyList(HotKeyActionDefine action, params string[] keyList)
        {
            if (!_editorHotKeyDictionary.TryGetValue(action, out var list))
            {
                if (!_gameHotKeyDictionary.TryGetValue(action, out list))
                {
                    return;
                }

                _gameHotKeyDictionary[action].Clear();
                keyList.ToList().ForEach(x =>
                {
                    // Game entries that are null or the text "null" are dropped, while the editor
                    // path below keeps every entry given.
                    if (x == null || x == "null")
                    {
                        return;
                    }
                    _gameHotKeyDictionary[action].Add(x);
                });
                // Points the saved object at the current tables again, so Save writes these
                // changes.
                _hotKeyData.GameKeyLists = _gameHotKeyDictionary;
                _hotKeyData.EditorKeyLists = _editorHotKeyDictionary;
                _hotKeyData.SystemKeyLists = _systemHotKeyDictionary;
                return;
            }
            if (keyList == null)
            {
                return;
            }
            _editorHotKeyDictionary[action].Clear();
            keyList.ToList().ForEach(x =>
            {
                _editorHotKeyDictionary[action].Add(x);
            });
            _hotKeyData.GameKeyLists = _gameHotKeyDictionary;
            _hotKeyData.EditorKeyLists = _editorHotKeyDictionary;
            _hotKeyData.SystemKeyLists = _systemHotKeyDictionary;
        }

        public static void Save()
        {
            
            // Writes the whole object, including the system table.
            LocalStorageManager.GetInstance().SaveUserData("hot_key_data", HotKeyModule._hotKeyData);
            HotKeyChangedEvent?.Invoke();
        }

        /// <summary>
        /// Replaces every binding with the defaults and saves, so custom bindings in storage are
        /// overwritten.
        /// </summary>
        public static void SaveByDefault()
        {
            InitWidthDefault();
            Save();
        }
    }
}
