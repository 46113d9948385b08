/*
 * Interface to set or close info text; SetInfo is marked Obsolete, SetInfoKey is not.
 */
using System;
using UnityEngine;

namespace Script.UILogic.Setting
{
    public interface SettingInfoInterface
    {
        [Obsolete]
        public void SetInfo(string text);
        public void CloseInfo();
        public void SetInfoKey(string text);
    }
}
