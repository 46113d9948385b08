/*
 * Sets up blinking for all SuperContinuousBlocks of one source id. On play start and edit-play,
 * Process finds blocks with that id and hands the shared working materials from
 * SuperContinuousBlock's cache to a PhysicsItemSuperContinuousBlockBlink on the target child. In
 * edit state it shows a name label and a preview tinted with the first blink colours. Leaving play
 * restores the cached materials through Reset. The constructor subscribes to the level's
 * play-inited event, and Destroy unsubscribes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using Script.Manager.Level;
using Script.Manager.Storage;
using Script.Module.Storage.UserStorage;
using UnityEngine;
using Color = UnityEngine.Color;

namespace Script.Manager.Object.ObjectLogic
{
    public class SuperContinuousBlockController : Decoration, IRestorable, IPanelEditableObject, IReviveRestore
    {
        /// <summary>
        /// Id-to-name pairs loaded from config by the first controller constructed and then shared
        /// by all; the label text comes from here.
        /// </summary>
        private static List<SuperContinuousBlockSettingPair> _idToNameList;
        /// <summary>
        /// Clear marks that the default colours have not been read yet; the first
        /// UpdatePreviewColor records them from the prefab.
        /// </summary>
        private static Color _defaultBorderColor = Color.clear;
        private static Color _defaultBgColor;

        private PhysicsItemSuperContinuousBlockBlink _physicsItemSuperContinuousBlockBlink;
        private SuperContinuousBlockControllerData _data;


        private GameObject _target;
        private TextMesh _textMesh;

        public SuperContinuousBlockController(SuperContinuousBlockControllerData objectData) : base(objectData)
        {
            _data = objectData;
            LevelManager.GetInstance().LevelPlayInitedEvent += OnLevelPlayInited;
            if (_idToNameList == null)
            {
                _idToNameList = GetConfigData<PhysicsSuperContinuousBlockSettings>().list;
            }
        }

        /// <summary>
        /// Tints the preview under child 1: the middle renderer gets bgFirstColor when background
        /// blink is on, else the recorded default, and the other renderers do the same with the
        /// border settings. Nothing is tinted while sourceId is 0. Reading material gives each
        /// renderer its own instance, so the shared block materials are untouched.
        /// </summary>
        private void UpdatePreviewColor()
        {
            var renderers = _content.transform.Find("1")
                .GetComponentsInChildren<MeshRenderer>();
            if (_defaultBorderColor == Color.clear)
            {
                foreach (var item in renderers)
                {
                    if (item.name == "middle")
                    {
                        _defaultBgColor = item.material.color;
                    }
                    else
                    {
                        _defaultBorderColor = item.material.color;
                    }
                }
            }

            if (_data.sourceId > 0)
            {
                foreach (var item in renderers)
                {
                    if (item.name == "middle")
                    {
                        if (_data.enableBgBlink)
                        {
                            item.material.color = _data.bgFirstColor;
                        }
                        else
                        {
                            item.material.color = _defaultBgColor;
                        }
                    }
                    else
                    {
                        if (_data.enableBorderBlink)
                        {
                            item.material.color = _data.borderFirstColor;
                        }
                        else
                        {
                            item.material.color = _defaultBorderColor;
                        }
                    }
                }
            }
        }

        private void OnLevelPlayInited()
        {
            Process();
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _target = _content.transform.Find("target").gameObject;
            _physicsItemSuperContinuousBlockBlink = _target.AddComponent<PhysicsItemSuperContinuousBlockBlink>();
            // The blink component stays off until Process finds matching blocks.
            _physicsItemSuperContinuousBlockBlink.enabled = false;

            var textObject = new GameObject("TextMesh");
            textObject.transform.parent = _target.transform;
            textObject.transform.localPosition = new Vector3(0, 0, -5);
            _textMesh = textObject.AddComponent<TextMesh>();
            // The HandleIcon tag lets ShowMeshRenderers keep the label hidden while the user's
            // sign toggle is off.
            _textMesh.tag = "HandleIcon";
            _textMesh.text = _idToNameList.Find(pair => pair.id == _data.sourceId).name;
            _textMesh.alignment = TextAlignment.Center;
            _textMesh.anchor = TextAnchor.MiddleCenter;
            _textMesh.fontSize = 42;
            _textMesh.characterSize = 0.1f;
            _textMesh.color = Color.red;
            _textMesh.GetComponent<MeshRenderer>().material.shader = Shader.Find("PhysicsProject/Text Shader");
            _textMesh.GetComponent<MeshRenderer>().material.renderQueue = 4001;
            _textMesh.GetComponent<MeshRenderer>().enabled = LocalStorageManager.GetInstance()
                .GetUserData<SettingUserData>("setting_user_data").isSignToggleOn;

            //这两层layer会被预览摄像头和相应的玩家隐藏，在lua脚本的预览和编辑模式对于layerCullOption有设置
            _target.layer = _textMesh.gameObject.layer = LayerMask.NameToLayer("HideInPreviewCamera");
            UpdatePreviewColor();
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemSuperContinuousBlockBlink.enabled = true;
            HideMeshRenderers();
        }

        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();
            //这里相反，只能编辑态执行的时候添加方块，然后去找
            Process();
        }

        //改了数值的更新只要删除再更新，改换id不能再删了，因为可能原来的方块还是变色
        // 1.添加/删除方块
        // 2.改名
        // 3.退出预览、游玩切编辑，修改数值：更新材质
        // 4.模拟态、游玩态切编辑态：重置回初始值
        // 5.切换到预览或者游玩态，修改数值
        private void Process()
        {
            // Returns early when the scene has no blocks or no id is chosen. Any matching block
            // has already run Optimize, so the cache entry for this id exists; index 0 is the main
            // and index 1 the secondary working material.
            PhysicsItemSuperContinuousBlock[] blocks = UnityEngine.Object.FindObjectsOfType<PhysicsItemSuperContinuousBlock>();
            if (blocks.Length == 0 || _data.sourceId == 0)
            {
                return;
            }

            blocks = Array.FindAll(blocks, (PhysicsItemSuperContinuousBlock obj) =>
            {
                return obj.id == _data.sourceId;
            });
            if (blocks.Length == 0)
            {
                return;
            }

            var dic = SuperContinuousBlock.GetMaterialCache();
            _physicsItemSuperContinuousBlockBlink.SetData(_data, dic[_data.sourceId][0], dic[_data.sourceId][1]);

            _physicsItemSuperContinuousBlockBlink.enabled = true;
        }

        public void RestoreToEdit()
        {
            //RestoreToPlay中并没有修改光圈或者透明度，只能编辑态下执行
            _physicsItemSuperContinuousBlockBlink.enabled = false;
            // Meshes come back after blinking stops, then the materials return to their snapshots.
            ShowMeshRenderers();
            Reset();
        }

        public void RestoreToPlay()
        {
            // The reverse order of RestoreToEdit: materials reset first, meshes hidden, then
            // blinking resumes from the snapshot values.
            Reset();
            HideMeshRenderers();
            _physicsItemSuperContinuousBlockBlink.enabled = true;
        }

        private void Reset()
        {
            // Clears the continuous-block blinks held by PhysicsIndependentBlink and copies the
            // original material snapshots back for this id.
            PhysicsIndependentBlink.ClearAllContinuousBlockBlinks();
            SuperContinuousBlock.ResetMaterialProperties(_data.sourceId);
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemSuperContinuousBlockBlink.enabled = false;
        }

        public override void Destroy()
        {
            base.Destroy();
            LevelManager.GetInstance().LevelPlayInitedEvent -= OnLevelPlayInited;
        }

        public IPanelEditableData GetEditData()
        {
            return _data;
        }

        public void EditComplete(IPanelEditableData panelEditableData)
        {
            // A null result is ignored; otherwise the label and preview colours are refreshed from
            // the edited data.
            if (panelEditableData == null)
            {
                return;
            }

            //改名要显示文本，会引起添加光晕的添加，而不是切换id的切换
            //而切换id的切换，不修改光晕，下次编辑态执行一次光晕、文本和颜色的更新逻辑就可以
            _textMesh.text = _idToNameList.Find(pair => pair.id == _data.sourceId).name;
            UpdatePreviewColor();
        }

        public static List<SuperContinuousBlockSettingPair> GetIdToNameList()
        {
            return _idToNameList;
        }

        //防止兄弟组件互相干扰和孙子组件干扰父亲组件管理，所以容器多加一级显示隐藏文本。
        private void HideMeshRenderers()
        {
            // Includes inactive children, so renderers under disabled objects are hidden too.
            var items = _content.GetComponentsInChildren<MeshRenderer>(true).ToList();
            items.ForEach((obj) => { obj.enabled = false; });
        }

        private void ShowMeshRenderers()
        {
            var items = _content.GetComponentsInChildren<MeshRenderer>(true).ToList();
            items.ForEach((obj) =>
            {
                // Renderers tagged HandleIcon come back only when the sign toggle is on; otherwise
                // they stay as they were.
                if (obj.CompareTag("HandleIcon"))
                {
                    if (LocalStorageManager.GetInstance()
                        .GetUserData<SettingUserData>("setting_user_data").isSignToggleOn)
                    {
                        obj.enabled = true;
                    }
                }
                else
                {
                    obj.enabled = true;
                }
            });
        }

        /// <summary>
        /// Always reports frame 0.
        /// </summary>
        public int GetTriggeredFrame()
        {
            return 0;
        }
    }
}
