/*
 * Saved user settings flags. For a new object, all of them except DoubleFingerIsOn default to
 * true.
 */
using Script.Manager.Storage.UserStorage;
using Script.UILogic.Component;

namespace Script.Module.Storage.UserStorage
{
    public class SettingUserData : UserStorageData
    {
        public bool DoubleFingerIsOn;
        public bool JumpsIsOn = true;
        public bool isSignToggleOn = true;
        public bool isShowGrid = true;
    }
}
