/*
 * Renders a user-built decoration made of sprite pieces, each a quad under a root node carrying a
 * BlockComponent. The object data's json holds a JSON list of per-piece JSON strings: Newtonsoft
 * handles the list and JsonUtility handles each piece. ContentUpdated creates the root node and
 * builds the pieces, SaveBlockDatas writes them back, and Discard rebuilds from the last saved
 * json. Static fields hold one flipped quad mesh and one material per symbol sprite, built once
 * and shared by every instance, so pieces differ only through their property blocks. Entering play
 * starts rotation and color changes, and RestoreToEdit undoes them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PhysicsProject;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Object.ObjectData;
using Script.Manager.Storage;
using Script.Module.Object.ObjectData;
using Script.Module.Storage.UserStorage;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Script.Manager.Object.ObjectLogic.UgcBlock
{
    public class UgcBlock : Decoration, IRestorable, IPanelEditableObject, IReviveRestore
    {
        private const string kDefaultShader = "PhysicsProject/UnlitTransparentShader";
        
        /// <summary>
        /// Runs once before the first scene loads, so _mesh is ready before any UgcBlock builds
        /// pieces.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Init()
        {
            // A temporary primitive is made only to get a quad. Reading MeshFilter.mesh gives a
            // mesh instance, which survives destroying the object.
            var tmpGameObj = GameObject.CreatePrimitive(PrimitiveType.Quad);
            var quadMesh = tmpGameObj.GetComponent<MeshFilter>().mesh;
            GameObject.Destroy(tmpGameObj);
            var vertices = quadMesh.vertices;
            for (int i = 0; i < vertices.Length; i++)
            {
                // Mirrors each vertex across the vertical axis, for example x 0.5 becomes -0.5.
                vertices[i].x *= -1;
            }
            // vertices returns a copy, so the edited array must be assigned back, and the bounds
            // are recalculated to match.
            quadMesh.vertices = vertices;
            quadMesh.RecalculateBounds();
            _mesh = quadMesh;
        }
        
        private static Mesh _mesh;
        /// <summary>
        /// Null until the first UgcBlock is constructed; shared by all instances together with
        /// _materials.
        /// </summary>
        private static List<Sprite> _sprites;
        private static List<Material> _materials = new List<Material>();


        public UgcBlock(UgcBlockData objectData) : base(objectData)
        {
            // Only the first block built loads the sprites and builds the materials; later ones
            // reuse the static lists.
            if (_sprites == null)
            {
                var settings = this.GetConfigData<PhysicsCustomSymbolBlockSettings>();
                _sprites = settings.textures;
                for (int i = 0; i < _sprites.Count; i++)
                {
                    // Each material is named after its sprite so AddNewGameObject can find it by
                    // name. Its queue is 3000 + 500 = 3500, after the standard transparent queue.
                    var mat = new Material(Shader.Find(kDefaultShader))
                    {
                        name = _sprites[i].name,
                        mainTexture = _sprites[i].texture,
                        renderQueue = (int) RenderQueue.Transparent + 500,
                        enableInstancing = true
                    };
                    mat.SetInt("_ZWrite", 0);
                    _materials.Add(mat);
                }
            }
        }

        /// <summary>
        /// Outside the edit state the handle icon is always hidden. In edit it follows the user's
        /// sign toggle setting. _handleIcon must already be set by ContentUpdated.
        /// </summary>
        public void ResetHandleIcon()
        {
            if (GameManager.GetInstance().GetCurrentState() != Script.Manager.Game.State.GameStateDefine.Edit)
            {
                _handleIcon.GetComponent<MeshRenderer>().enabled = false;
                return;
            }

            _handleIcon.GetComponent<MeshRenderer>().enabled = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data").isSignToggleOn;
        }


        private GameObject _handleIcon;
        public GameObject GetHandleIcon()
        {
            return _handleIcon;
        }
        
        /// <summary>
        /// Builds one piece from saved data. Only the z of the euler angles is replaced, so the
        /// 180-degree Y turn set in AddNewGameObject is kept. The piece keeps a reference to
        /// blockData, so later edits and SaveBlockDatas work on this same object.
        /// </summary>
        private void InitGameObjectWithBlockData(BlockData blockData)
        {
            var go = AddNewGameObject(blockData.spriteName);
            go.transform.localPosition = blockData.transformComponentData.localPosition;
            Vector3 scale = blockData.transformComponentData.scale;
            scale.z = 1;
            go.transform.localScale = scale;
            var localEuler = go.transform.localEulerAngles;
            localEuler.z = blockData.transformComponentData.rotation;
            go.transform.localEulerAngles = localEuler;

            var blockComponent = go.GetComponent<BlockComponent>();
            // The piece's color starts as colorA through its own property block, leaving the
            // shared material unchanged.
            blockComponent.materialPropertyBlock.SetColor("_Color", blockData.colorComponentData.colorA);
            blockComponent.blockData = blockData;
            go.GetComponent<MeshRenderer>().SetPropertyBlock(blockComponent.materialPropertyBlock);
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // A new root node is made under _container. Every method that queries pieces goes
            // through _rootNode, so they all need this to have run first.
            _rootNode = new GameObject("RootNode");
            _rootNode.transform.parent = _container;
            _rootNode.transform.localPosition = Vector3.zero;
            InitBlocks();

            // render handle
            var handleIcon = _content.transform.Find("handle_icon").gameObject;
            // Queue 3000 + 1000 = 4000 draws the handle after the pieces at 3500.
            handleIcon.GetComponent<MeshRenderer>().material.renderQueue =
                (int) RenderQueue.Transparent + 1000;
            handleIcon.SetActive(true);
            _handleIcon = handleIcon;

            ResetHandleIcon();
        }

        /// <summary>
        /// Writes a default json holding one piece: the first sprite at unit scale, with position,
        /// rotation and zOrder at zero. It needs at least one sprite in the list.
        /// </summary>
        private void PrepareForFirstUse()
        {
            List<string> dataOfBlocks = new List<string>();
            var blockData = new BlockData
            {
                spriteName = _sprites[0].name,
                transformComponentData = new TransformComponentData
                {
                    scale = Vector3.one
                }
            };
            var blockDataJson = JsonUtility.ToJson(blockData);
            dataOfBlocks.Add(blockDataJson);
            _ugcBlockData.json = JsonConvert.SerializeObject(dataOfBlocks);
        }
        
        private void InitBlocks()
        {
            // An empty or missing json means the block has never been saved, so the default piece
            // is created first.
            if (string.IsNullOrEmpty(_ugcBlockData.json))
            {
                PrepareForFirstUse();
            }
            // Each list element is itself a JSON string, decoded separately by JsonUtility below.
            var strings = JsonConvert.DeserializeObject<List<string>>(_ugcBlockData.json);
            strings.ForEach(obj =>
            {
                var bd = JsonUtility.FromJson<BlockData>(obj);
                InitGameObjectWithBlockData(bd);
            });
            // Runs after all pieces exist so each piece's depth offset follows its final order.
            ResortAllByZOrder();
        }

        /// <summary>
        /// Only position and scale are read back from the transforms. Rotation and zOrder are saved
        /// from blockData as they stand. Position is cut to two components, and z is rebuilt from
        /// zOrder on load. Pieces are saved in hierarchy order, which becomes the order in which
        /// they are rebuilt.
        /// </summary>
        public void SaveBlockDatas()
        {
            List<string> dataOfGameObjects = new List<string>();
            var blockComponents = _rootNode.GetComponentsInChildren<BlockComponent>();
            foreach (var blockComponent in blockComponents)
            {
                blockComponent.blockData.transformComponentData.localPosition = blockComponent.transform.localPosition;
                blockComponent.blockData.transformComponentData.scale = blockComponent.transform.localScale;
                var blockDataJson = JsonUtility.ToJson(blockComponent.blockData);
                dataOfGameObjects.Add(blockDataJson);
            }

            _ugcBlockData.json = JsonConvert.SerializeObject(dataOfGameObjects);
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            var blockComponents = _rootNode.GetComponentsInChildren<BlockComponent>();
            foreach (var blockComponent in blockComponents)
            {
                // Approximately treats tiny speeds as zero, so such pieces get no rotation
                // component.
                if (!Mathf.Approximately(blockComponent.blockData.rotateComponentData.rotateSpeed, 0))
                {
                    TryAddRotateComponent(blockComponent);
                }

                // Only pieces not in SingleColor mode get a color change here.
                if (blockComponent.blockData.colorComponentData.colorMode != ColorMode.SingleColor)
                {
                    ProcessColorChange(blockComponent);
                }
            }
        }

        public GameObject AddNewGameObject(string spriteName)
        {
            return AddNewGameObject(spriteName, Vector2.zero);
        }
        
        /// <summary>
        /// The position is set in world space. Local z is then overwritten with GetProperZ(0) =
        /// 0.45, the depth for zOrder 0.
        /// </summary>
        public GameObject AddNewGameObject(string spriteName, Vector2 position)
        {
            var go = new GameObject(spriteName);
            go.transform.parent = _rootNode.transform;
            go.transform.position = position;
            go.transform.localEulerAngles = new Vector3(0, 180, 0);
            // change to one instance with different color, save resource
            var pos = go.transform.localPosition;
            pos.z = GetProperZ(0);
            go.transform.localPosition = pos;
            var meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.allowOcclusionWhenDynamic = false;
            var meshFilter = go.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = _mesh;
            // Finds the material built for this sprite name; if no sprite has that name, the piece
            // gets no material.
            meshRenderer.sharedMaterial = _materials.Find(obj => obj.name == spriteName);
            var blockComponent = go.AddComponent<BlockComponent>();
            blockComponent.blockData.spriteName = spriteName;
            // Each piece gets its own property block so its color can change without another
            // material.
            blockComponent.materialPropertyBlock = new MaterialPropertyBlock();
            return go;
        }

        public void Generate2DColliders()
        {
            var blockComponents = _rootNode.GetComponentsInChildren<BlockComponent>();
            foreach (var blockComponent in blockComponents)
            {
                Generate2DCollider(blockComponent);
            }
        }

        /// <summary>
        /// The SpriteRenderer is added before the PolygonCollider2D so the collider takes its shape
        /// from the sprite outline. The renderer is removed afterwards, leaving only the collider
        /// child. The child copies the piece's 180-degree Y turn and unit scale.
        /// </summary>
        public void Generate2DCollider(BlockComponent blockComponent)
        {
            // create presenter
            var colliderGo = new GameObject("Collider")
            {
                transform =
                {
                    parent = blockComponent.transform,
                    localPosition = Vector3.zero,
                    localEulerAngles = new Vector3(0, 180, 0),
                    localScale = Vector3.one
                }
            };
            var spriteRenderer = colliderGo.AddComponent<SpriteRenderer>();
            var sprite = _sprites.Find(obj => obj.name == blockComponent.blockData.spriteName);
            spriteRenderer.sprite = sprite;
            var polygonCollider2D = colliderGo.AddComponent<PolygonCollider2D>();
            // normalize vertices
            for (var i = 0; i < polygonCollider2D.pathCount; i++)
            {
                var path = polygonCollider2D.GetPath(i);
                for (var j = 0; j < path.Length; j++)
                {
                    // Path points are in sprite units; dividing x by the sprite width and y by its
                    // height maps them onto the unit quad. Example: a 2-unit-wide sprite, x 1 becomes 0.5.
                    path[j].x /= sprite.bounds.size.x;
                    path[j].y /= sprite.bounds.size.y;
                }

                polygonCollider2D.SetPath(i, path);
            }

            // The renderer goes away once its sprite has shaped the collider, and the collider
            // keeps its normalized paths.
            GameObject.Destroy(spriteRenderer);
        }

        public void Remove2DColliders()
        {
            // Each collider sits on its own child object, so destroying the object removes it
            // without touching the piece.
            var polygonColliders = _rootNode.GetComponentsInChildren<PolygonCollider2D>();
            foreach (var polygonCollider2D in polygonColliders)
            {
                GameObject.Destroy(polygonCollider2D.gameObject);
            }
        }

        /// <summary>
        /// Drops all unsaved changes by destroying every piece and rebuilding from the last saved
        /// json.
        /// </summary>
        public void Discard()
        {
            // remove all content first
            var blockComponents = _rootNode.GetComponentsInChildren<BlockComponent>();
            foreach (var blockComponent in blockComponents)
            {
                GameObject.Destroy(blockComponent.gameObject);
            }
            InitBlocks();
        }

        public BlockComponent[] GetAllBlocks()
        {
            return _rootNode.GetComponentsInChildren<BlockComponent>();
        }

        public PolygonCollider2D[] GetPolygonColliders()
        {
            return _rootNode.GetComponentsInChildren<PolygonCollider2D>();
        }
        
        /// <summary>
        /// Returns only exact zOrder matches; the list is empty if none match.
        /// </summary>
        public List<BlockComponent> GetAllBlockComponentByZOrder(int zOrder)
        {
            var rst = new List<BlockComponent>();
            var components = _rootNode.GetComponentsInChildren<BlockComponent>();
            foreach (var c in components)
            {
                if (c.blockData.transformComponentData.zOrder == zOrder)
                {
                    rst.Add(c);
                }
            }

            return rst;
        }

        /// <summary>
        /// Maps a z order to a depth, with higher orders getting lower z in three bands. Negative
        /// orders give 1.55 plus a tenth of their size, so -1 gives 1.65. Orders 0 to below 11 give
        /// 0.45 minus a tenth, so 0 gives 0.45 and 10 gives -0.55. Orders of 11 and up jump to -3
        /// minus a tenth, so 11 gives -4.1.
        /// </summary>
        public float GetProperZ(float zOrder)
        {
            if (zOrder < 0)
            {
                zOrder = 1.55f + Mathf.Abs(zOrder)*0.1f;
            }
            else if (zOrder >= 11)
            {
                zOrder = -3-zOrder*0.1f;
            }
            else
            {
                zOrder = 0.45f - zOrder*0.1f;
            }

            return zOrder;
        }

        /// <summary>
        /// Subtracts i/1000 for the i-th piece so pieces with the same zOrder get distinct depths
        /// in hierarchy order. For example, the third piece at zOrder 0 gets 0.45 - 0.002 = 0.448.
        /// This sets world z, unlike AddNewGameObject, which sets local z.
        /// </summary>
        public void ResortAllByZOrder()
        {
            var blockComponents = _rootNode.GetComponentsInChildren<BlockComponent>();
            for (int i = 0; i < blockComponents.Length; i++)
            {
                var off = i/1000f;
                var zOrder = GetProperZ(blockComponents[i].blockData.transformComponentData.zOrder) - off;
                var pos = blockComponents[i].transform.position; 
                pos.z = zOrder;
                blockComponents[i].transform.position = pos;
            }
        }

        /// <summary>
        /// Reuses a PhysicsRotate left from an earlier play session and enables it again instead of
        /// adding a second one.
        /// </summary>
        private void TryAddRotateComponent(BlockComponent blockComponent)
        {
            var physicsRotate = blockComponent.GetComponent<PhysicsRotate>();
            if (physicsRotate == null)
            {
                physicsRotate = blockComponent.gameObject.AddComponent<PhysicsRotate>();
            }
            physicsRotate.enabled = true;
            physicsRotate.inverse = -1;
            physicsRotate.speed = blockComponent.blockData.rotateComponentData.rotateSpeed;
        }
        
        /// <summary>
        /// Undoes play-time changes. It empties the blink groups, disables rotation, puts back the
        /// saved z rotation, and reapplies each piece's stored property block.
        /// </summary>
        public void RestoreToEdit()
        {
            PhysicsIndependentBlink.Clear();
            var blockComponents = _rootNode.GetComponentsInChildren<BlockComponent>();
            foreach (var blockComponent in blockComponents)
            {
                var rotate = blockComponent.GetComponent<PhysicsRotate>();
                if (rotate != null)
                    rotate.enabled = false;

                var localEuler = blockComponent.transform.localEulerAngles;
                localEuler.z = blockComponent.blockData.transformComponentData.rotation;
                blockComponent.transform.localEulerAngles = localEuler;
                blockComponent.GetComponent<MeshRenderer>().SetPropertyBlock(blockComponent.materialPropertyBlock);
            }
        }

        public void RestoreToPlay()
        {
            var blockComponents = _rootNode.GetComponentsInChildren<BlockComponent>();
            foreach (var blockComponent in blockComponents)
            {
                // Only non-single-color pieces in Character mode are registered again; Music and
                // Screen groups are not rebuilt here.
                if (blockComponent.blockData.colorComponentData.colorMode != ColorMode.SingleColor &&
                    blockComponent.blockData.blinkComponentData.blinkMode == BlinkMode.Character)
                {
                    PlayerController.instance.AddBlinkItem(blockComponent.gameObject,
                        blockComponent.blockData.colorComponentData, blockComponent.blockData.blinkComponentData);
                }
            }
        }

        public int GetTriggeredFrame()
        {
            // Always 0.
            return 0;
        }

        /// <summary>
        /// Casts _objectData, giving null if it is not UgcBlockData.
        /// </summary>
        private UgcBlockData _ugcBlockData
        {
            get
            {
                return _objectData as UgcBlockData;
            }
            set
            {
                _objectData = value;
            }
        }

        public IPanelEditableData GetEditData()
        {
            // The edit data holds a reference to this block rather than a copy of its values.
            // EditComplete then does nothing.
            return new UgcBlockEditData() {RefBlock = this};
        }

        public void EditComplete(IPanelEditableData panelEditableData)
        {
        }

        public Transform GetContentTransform()
        {
            return _content.transform;
        }

        /// <summary>
        /// Returns null until the first UgcBlock has been constructed.
        /// </summary>
        public static List<Sprite> GetSpriteList()
        {
            return _sprites;
        }

        /// <summary>
        /// Character mode registers the piece with the player controller. Music and Screen modes
        /// group pieces by a text key, so pieces with equal keys go to the same entry. The key
        /// joins mode, sprite, color mode, colors and, for single color, both brightness values.
        /// Screen mode also adds duration, delay and start offset, while Music mode leaves timing
        /// out. So two Music pieces that differ only in timing share a key.
        /// </summary>
        private void ProcessColorChange(BlockComponent blockComponent)
        {
            var blinkMode = blockComponent.blockData.blinkComponentData.blinkMode;
            if (blinkMode == BlinkMode.Character)
            {
                // nothing else need 2 do
                PlayerController.instance.AddBlinkItem(blockComponent.gameObject,
                    blockComponent.blockData.colorComponentData, blockComponent.blockData.blinkComponentData);
            }
            else if (blinkMode == BlinkMode.Music || blinkMode == BlinkMode.Screen)
            {
                // The key stays empty if the color mode is neither SingleColor nor MultiColor.
                var key = "";
                if (blinkMode == BlinkMode.Screen)
                {
                    key = "";
                    if (blockComponent.blockData.colorComponentData.colorMode == ColorMode.SingleColor)
                    {
                        key += (int) blinkMode;
                        key += blockComponent.blockData.spriteName;
                        key += (int)blockComponent.blockData.colorComponentData.colorMode;
                        key += blockComponent.blockData.colorComponentData.colorA;
                        key += blockComponent.blockData.colorComponentData.brightnessA;
                        key += blockComponent.blockData.colorComponentData.brightnessB;
                        key += blockComponent.blockData.blinkComponentData.blinkDuration;
                        key += blockComponent.blockData.blinkComponentData.blinkDelay;
                        key += blockComponent.blockData.blinkComponentData.blinkStartOffset;
                    } 
                    else if (blockComponent.blockData.colorComponentData.colorMode == ColorMode.MultiColor)
                    {
                        key += (int) blinkMode;
                        key += blockComponent.blockData.spriteName;
                        key += (int)blockComponent.blockData.colorComponentData.colorMode;
                        key += blockComponent.blockData.colorComponentData.colorA;
                        key += blockComponent.blockData.colorComponentData.colorB;
                        key += blockComponent.blockData.blinkComponentData.blinkDuration;
                        key += blockComponent.blockData.blinkComponentData.blinkDelay;
                        key += blockComponent.blockData.blinkComponentData.blinkStartOffset;
                    }
                    
                    PhysicsIndependentBlink.AddOrCreate(key, blockComponent.blockData.colorComponentData, blockComponent.blockData.blinkComponentData, blockComponent.GetComponent<MeshRenderer>());
                }
                else
                {
                    key = "";
                    if (blockComponent.blockData.colorComponentData.colorMode == ColorMode.SingleColor)
                    {
                        key += (int) blinkMode;
                        key += blockComponent.blockData.spriteName;
                        key += (int)blockComponent.blockData.colorComponentData.colorMode;
                        key += blockComponent.blockData.colorComponentData.colorA;
                        key += blockComponent.blockData.colorComponentData.brightnessA;
                        key += blockComponent.blockData.colorComponentData.brightnessB;
                    } 
                    else if (blockComponent.blockData.colorComponentData.colorMode == ColorMode.MultiColor)
                    {
                        key += (int)blinkMode;
                        key += blockComponent.blockData.spriteName;
                        key += (int)blockComponent.blockData.colorComponentData.colorMode;
                        key += blockComponent.blockData.colorComponentData.colorA;
                        key += blockComponent.blockData.colorComponentData.colorB;
                    }
                
                    PhysicsIndependentBlink.AddOrCreate(key, blockComponent.blockData.colorComponentData, blockComponent.blockData.blinkComponentData, blockComponent.GetComponent<MeshRenderer>());
                }
            }
        }

        public void ResetContent()
        {
        }

        public int GetInnerCount()
        {
            // Counts pieces only; collider children carry no BlockComponent.
            return _rootNode.GetComponentsInChildren<BlockComponent>().Length;
        }

        /// <summary>
        /// The start position is the x of the object's position.
        /// </summary>
        public float GetStartPosition() => GetPosition().x;

        /// <summary>
        /// A fixed offset of 5.
        /// </summary>
        public float HorizontalOffset => 5f;
        public void Reached()
        {
            
        }

        #region IRestorable
        /// <summary>
        /// Explicit interface member that forwards to the base GetSrcId.
        /// </summary>
        int IPanelEditableObject.GetSrcId()
        {
            return GetSrcId();
        }

        #endregion

        /// <summary>
        /// Null until ContentUpdated runs.
        /// </summary>
        private GameObject _rootNode;
    }
}
