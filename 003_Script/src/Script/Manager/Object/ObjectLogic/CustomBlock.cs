/*
 * A decoration with a tinted mesh on a child named target that can rotate and blink in play.
 * Content loading copies the stored color into the target's material, adds a PhysicsRotate held at
 * speed 0 outside play, and hides the handle_icon child. Entering play picks a render path.
 * Non-blinking blocks share one instanced material per main texture. Collide-blink blocks go to
 * PlayerController. Other blinking blocks share a generated material per texture and blink
 * setting, each new one starting a PhysicsIndependentBlink. RestoreToEdit and ClearDataCache empty
 * the shared caches.
 */
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomBlock : Decoration, IRestorable, IPanelEditableObject
    {
        /// <summary>
        /// Shader used for every material PackData creates for blinking blocks.
        /// </summary>
        protected const string kDefaultShader = "PhysicsProject/UnlitTransparentShader";

        /// <summary>
        /// Shared by all instances and keyed by main texture instance id; each list holds one
        /// generated material per distinct set of blink parameters.
        /// </summary>
        private static Dictionary<int, List<BlinkCacheData>> _cache = new Dictionary<int, List<BlinkCacheData>>();

        /// <summary>
        /// Shared by all instances: one material per main texture for non-blinking blocks, which
        /// later blocks with the same texture switch to.
        /// </summary>
        private static List<Material> _uniqueMaterialCache = new List<Material>();

        /// <summary>
        /// Reads and writes the base _objectData, so it is null when that data is not
        /// CustomBlockData.
        /// </summary>
        private CustomBlockData _customBlockData
        {
            get => _objectData as CustomBlockData;
            set => _objectData = value;
        }

        private GameObject _target;

        private Material _material;

        protected PhysicsProject.PhysicsRotate _physicsRotate;

        protected GameObject _handleIcon;

        public CustomBlock(CustomBlockData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _target = _content.transform.Find("target").gameObject;
            // Reading material gives this renderer its own instance; RestoreToEdit later puts it
            // back after any shared-material swap.
            _material = _target.GetComponent<MeshRenderer>().material;
            _material.color = _customBlockData.color;

            AddRotationComponent();

            _physicsRotate.speed = 0f; //不在编辑状态下旋转
            _physicsRotate.direction = _customBlockData.isRight ? PhysicsProject.RotateDirection.Right : PhysicsProject.RotateDirection.Left;
            _physicsRotate.SetAngle(_customBlockData.angle);
            _physicsRotate.SetMeshRenderer(_target.GetComponent<MeshRenderer>());

            _handleIcon = _content.transform.Find("handle_icon").gameObject;
            // 注入一些属性
            _handleIcon.GetComponent<MeshRenderer>().material.renderQueue = 4000;
            _handleIcon.SetActive(false);
            _handleIcon.layer = LayerMask.NameToLayer("HideInPreviewCamera");
        }

        protected virtual void AddRotationComponent()
        {
            _physicsRotate = _container.gameObject.AddComponent<PhysicsProject.PhysicsRotate>();
        }

        public virtual void RestoreToEdit()
        {
            // Removes the color property block and shared-material swap that
            // OptimizeBlinkOnPlayState may have applied.
            _target.GetComponent<MeshRenderer>().SetPropertyBlock(null);
            
            if (_target.GetComponent<MeshRenderer>().sharedMaterial != _material)
                _target.GetComponent<MeshRenderer>().sharedMaterial = _material;
            
            // Clears the blink cache for every block and calls PhysicsIndependentBlink.Clear, so
            // the next play entry rebuilds them.
            if (_cache.Count > 0)
            {
                _cache.Clear();
                PhysicsIndependentBlink.Clear();
            }

            _physicsRotate.speed = 0f; //不在编辑状态下旋转
            _physicsRotate.direction = _customBlockData.isRight ? PhysicsProject.RotateDirection.Right : PhysicsProject.RotateDirection.Left;
            _physicsRotate.SetAngle(_customBlockData.angle);
        }

        public void RestoreToPlay()
        {
            // Only blocks with both blink flags set register again with PlayerController on
            // revive.
            if (_customBlockData.enableBlink && _customBlockData.enableCollideBlink)
            {
                PlayerController.instance.AddBlinkItem(_target, _customBlockData);
            }
        }

        public virtual IPanelEditableData GetEditData()
        {
            return _customBlockData;
        }

        public virtual void EditComplete(IPanelEditableData panelEditableData)
        {
            // Values come from this object's own data; the argument is not read.
            _target.GetComponent<MeshRenderer>().material.color = _customBlockData.color;
            _physicsRotate.direction = _customBlockData.isRight ? PhysicsProject.RotateDirection.Right : PhysicsProject.RotateDirection.Left;
            _physicsRotate.SetAngle(_customBlockData.angle);
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            OptimizeBlinkOnPlayState();
            _physicsRotate.speed = _customBlockData.enableRotate ? _customBlockData.rotateSpeed : 0;
            _physicsRotate.direction = _customBlockData.isRight ? PhysicsProject.RotateDirection.Right : PhysicsProject.RotateDirection.Left;
            _physicsRotate.SetAngle(_customBlockData.angle);
            // Example: enableRotate true with rotateSpeed 0 or less sets speed from the data but
            // leaves the component disabled.
            _physicsRotate.enabled = _customBlockData.enableRotate && _customBlockData.rotateSpeed > 0f;
        }

        private void OptimizeBlinkOnPlayState()
        {
            if (!_customBlockData.enableBlink)
            {
                //材质相同 则使用GPU?合批
                var material = _uniqueMaterialCache.Find(obj => obj != null && obj.mainTexture == _material.mainTexture );
                if (material == null)
                {
                    _material.enableInstancing = true;
                    _uniqueMaterialCache.Add(_material);
                }
                else
                {
                    var meshRenderer = _target.GetComponent<MeshRenderer>();
                    // The block's own color goes into a property block, so blocks sharing one
                    // material keep distinct colors.
                    var materialPropertyBlock = new MaterialPropertyBlock();
                    materialPropertyBlock.SetColor("_Color", _material.color);
                    meshRenderer.SetPropertyBlock(materialPropertyBlock);
                    meshRenderer.sharedMaterial = material;
                }

                return;
            }
            //碰撞动画 使用经典的合批
            if(_customBlockData.enableCollideBlink)
            {
                PlayerController.instance.AddBlinkItem(_target, _customBlockData);
                return;
            }

            // The cache key is the main texture's instance id, so blocks with different textures
            // never share a blink material.
            var textureId = _target.GetComponent<MeshRenderer>().material.mainTexture.GetInstanceID();
            if (!_cache.ContainsKey(textureId))
            {
                var blinkCacheData = PackData();
                _cache.Add(textureId, new List<BlinkCacheData> { blinkCacheData });
                GenreateBlink(blinkCacheData);
            }
            else
            {
                var datalist = _cache[textureId];
                var createBlink = true;
                for (var index = 0; index < datalist.Count; index++)
                {
                    var data = datalist[index];
                    // With audio blink on, only color and the min and max values must match, and
                    // the cached entry must also use audio. Otherwise color, the audio flag, min,
                    // max, duration, delay and start offset must all match. Floats are compared
                    // with Mathf.Approximately.
                    var sameParam = _customBlockData.enableAudioBlink ? 
                        data.enableAudioBlink &&
                        data.color.Equals(_customBlockData.color) && Mathf.Approximately(data.blinkMinValue, _customBlockData.blinkMinValue) &&
                        Mathf.Approximately(data.blinkMaxValue, _customBlockData.blinkMaxValue) 
                        : 
                        data.color.Equals(_customBlockData.color) && data.enableAudioBlink == _customBlockData.enableAudioBlink &&
                        Mathf.Approximately(data.blinkMinValue, _customBlockData.blinkMinValue) && Mathf.Approximately(data.blinkMaxValue, _customBlockData.blinkMaxValue) &&
                        Mathf.Approximately(data.blinkDuration, _customBlockData.blinkDuration) && Mathf.Approximately(data.blinkDelay, _customBlockData.blinkDelay) &&
                        Mathf.Approximately(data.blinkStartOffset, _customBlockData.blinkStartOffset);

                    if (sameParam)
                    {
                        createBlink = false;
                        // A match shares the cached material and creates no new blink.
                        _target.GetComponent<MeshRenderer>().sharedMaterial = data.material;
                        break;
                    }
                }

                if (!createBlink) return;

                var materialData = PackData();
                datalist.Add(materialData);
                GenreateBlink(materialData);
            }
        }

        private void GenreateBlink(BlinkCacheData blinkCacheData)
        {
            _target.GetComponent<MeshRenderer>().sharedMaterial = blinkCacheData.material;
            PhysicsIndependentBlink.Create(blinkCacheData, false);
        }

        private BlinkCacheData PackData()
        {
            var meshRenderer = _target.GetComponent<MeshRenderer>();
            var data = new BlinkCacheData()
            {
                color = _customBlockData.color,
                blinkMinValue = _customBlockData.blinkMinValue,
                blinkMaxValue = _customBlockData.blinkMaxValue,
                enableAudioBlink = _customBlockData.enableAudioBlink,
                blinkDuration = _customBlockData.blinkDuration,
                blinkDelay = _customBlockData.blinkDelay,
                blinkStartOffset = _customBlockData.blinkStartOffset,
            };
            // The new material uses the default shader and copies the current renderer material's
            // properties.
            var material = new Material(Shader.Find(kDefaultShader));
            material.CopyPropertiesFromMaterial(meshRenderer.material);
            data.material = material;
            return data;
        }


        /// <summary>
        /// Empties both shared caches without the PhysicsIndependentBlink.Clear call that
        /// RestoreToEdit makes.
        /// </summary>
        public static void ClearDataCache()
        {
            if (_cache.Count > 0)
                _cache.Clear();
            if (_uniqueMaterialCache.Count > 0)
                _uniqueMaterialCache.Clear();
        }

        int IPanelEditableObject.GetSrcId()
        {
            return base.GetSrcId();
        }
    }
}
