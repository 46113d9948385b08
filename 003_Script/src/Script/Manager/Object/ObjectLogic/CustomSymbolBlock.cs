/*
 * Shows a textured quad, the target, inside a custom block and, in the Edit state, adds a handle
 * with a z-order label, a line and a triangle turned toward the target. Two meshes are built once
 * and kept as statics: an x-mirrored quad for the target and a small triangle. ContentUpdated
 * builds the target from the block data in PrepareModel and then, only when editing, creates the
 * handle pieces and aims them. GetEditData snapshots the data before the panel changes it.
 * EditComplete keeps those changes or, when given null, restores the snapshot via Rollback, and
 * then re-aims the line and triangle in both cases.
 */
using System;

using UnityEngine;

using Script.GameLogic;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectLogic;
using PhysicsProject;

using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore;
using Script.GameLogic.CustomSkin;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSymbolBlock : CustomBlock
    {
        /// <summary>
        /// Shared by every instance and built by the first constructor call. Both statics are set
        /// in the same branch, so _triangle is never null once _mesh is set.
        /// </summary>
        private static Mesh _mesh;
        private static Mesh _triangle;
        /// <summary>
        /// This snapshot is taken in GetEditData and restored by Rollback.
        /// </summary>
        private Manager.Object.ObjectData.CustomSymbolBlockData _backupData;
        private GameObject _target;
        private GameObject _triangleObject;
        private TextMesh _textMesh;
        private LineRenderer _lineRenderer;

        /// <summary>
        /// The getter yields null if _objectData is not this data type. The setter writes the base
        /// class's _objectData, so assigning here replaces the data the base holds.
        /// </summary>
        private Manager.Object.ObjectData.CustomSymbolBlockData _customSymbolBlockData
        {
            get { return _objectData as Manager.Object.ObjectData.CustomSymbolBlockData; }
            set { _objectData = value; }
        }

        public CustomSymbolBlock(Manager.Object.ObjectData.CustomSymbolBlockData objectData) : base(objectData)
        {
            if (_mesh == null)
            {
                // Only the quad's mesh is kept. The temporary primitive object is destroyed after
                // its vertices are mirrored.
                var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
                var mesh = go.GetComponent<MeshFilter>().mesh;
                var vecs = mesh.vertices;
                for (var i = 0; i < vecs.Length; ++i)
                {
                    vecs[i].x *= -1;
                }
                mesh.vertices = vecs;
                mesh.RecalculateBounds();
                _mesh = mesh;
                GameObject.Destroy(go);

                // The shift below moves v1 to (-0.5, -0.2990381), v2 to (0, 0.5669873) and v3 to
                // (0.5, -0.2990381). This puts the apex on +y, which the -90 in
                // CalcTriangleRotation relies on.
                mesh = new Mesh();
                var v1 = new Vector3(0, 0.06698731f, 0);
                var v2 = new Vector3(0.5f, 0.9330127f, 0);
                var v3 = new Vector3(1, 0.06698731f, 0);

                var vertices = new Vector3[] { v1, v2, v3 };

                for (int i = 0; i < vertices.Length; ++i)
                {
                    vertices[i].x -= 0.5f;
                    vertices[i].y -= 0.3660254f;
                }

                mesh.vertices = vertices;
                mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1) };
                mesh.triangles = new int[] { 0, 1, 2 };
                _triangle = mesh;
                _triangle.RecalculateBounds();
            }
        }

        protected override void ContentUpdated()
        {
            // An empty spriteName falls back to the name of the first configured texture.
            if (string.IsNullOrEmpty(_customSymbolBlockData.spriteName))
            {
                _customSymbolBlockData.spriteName = this.GetConfigData<PhysicsCustomSymbolBlockSettings>().textures[0].name;
            }

            // PrepareModel creates _target. AddRotationComponent, CalcLinePositions and
            // CalcTriangleRotation all read _target, so it must exist before they run.
            PrepareModel();
            base.ContentUpdated();
            // A child named handle_icon must exist under _content.
            _handleIcon = _content.transform.Find("handle_icon").gameObject;
            _handleIcon.GetComponent<MeshRenderer>().material.renderQueue = 4000;

            _handleIcon.SetActive(false);
            // Outside Edit the method returns here. In that case _textMesh, _lineRenderer and
            // _triangleObject are never created and remain null.
            if (GameManager.GetInstance().GetCurrentState() != GameStateDefine.Edit)
            {
                return;
            }

            GameObject textObject = new GameObject("TextMesh");
            textObject.transform.parent = _handleIcon.transform;
            textObject.transform.localPosition = new Vector3(0, 0, -6.1f);
            textObject.tag = "HandleIcon";
            _textMesh = textObject.AddComponent<TextMesh>();
            // The label shows zOrder * 1000 with no decimals, the same value passed to GetProperZ.
            // For example, zOrder 0.003 shows 3.
            _textMesh.text = (_customSymbolBlockData.zOrder * 1000).ToString("0");
            _textMesh.alignment = TextAlignment.Center;
            _textMesh.anchor = TextAnchor.MiddleCenter;
            _textMesh.fontSize = 38;
            _textMesh.characterSize = 0.1f;
            _textMesh.color = Color.white;

            _textMesh.GetComponent<MeshRenderer>().material.shader = Shader.Find("PhysicsProject/Text Shader");
            // Set to 4001, one above the icon's 4000, so the label draws after the icon.
            _textMesh.GetComponent<MeshRenderer>().material.renderQueue = 4001;

            GameObject lineObject = new GameObject("LineRenderer");
            lineObject.transform.parent = _handleIcon.transform;
            lineObject.transform.localPosition = Vector3.zero;
            lineObject.tag = "HandleIcon";

            _triangleObject = new GameObject("Triangle");
            _triangleObject.transform.parent = _handleIcon.transform;
            _triangleObject.transform.localPosition = new Vector3(0, 0, -6f);
            _triangleObject.tag = "HandleIcon";
            _triangleObject.AddComponent<MeshFilter>().mesh = _triangle;
            _triangleObject.transform.localScale = Vector3.one * 0.5f;
            var triangleRenderer = _triangleObject.AddComponent<MeshRenderer>();

            _lineRenderer = lineObject.AddComponent<LineRenderer>();
            _lineRenderer.endWidth = _lineRenderer.startWidth = 0.05f;

            // All four handle renderers start disabled.
            _textMesh.GetComponent<MeshRenderer>().enabled = _lineRenderer.enabled = _handleIcon.GetComponent<MeshRenderer>().enabled = triangleRenderer.enabled = false;

            // Every handle piece goes on the HideInPreviewCamera layer.
            lineObject.layer = _triangleObject.layer = _textMesh.gameObject.layer = _handleIcon.layer = LayerMask.NameToLayer("HideInPreviewCamera");
            
            CalcLinePositions();
            CalcTriangleRotation();
        }

        private void CalcLinePositions()
        {
            // The line runs from the handle origin to the target's position relative to _content,
            // with x negated and both ends at z -6. Because useWorldSpace is off, these points are
            // read in lineObject's local space.
            var positions = new Vector3[] { Vector3.zero, _target.transform.localPosition };
            positions[0].z = positions[1].z = -6f;
            positions[1].x *= -1;
            _lineRenderer.SetPositions(positions);
            _lineRenderer.useWorldSpace = false;
        }

        protected override void AddRotationComponent()
        {
            // The rotation component goes on _target, so PrepareModel must already have created
            // it.
            _physicsRotate = _target.AddComponent<PhysicsRotateSelf>();
        }

        private void PrepareModel()
        {
            var go = new GameObject("target");
            go.transform.parent = _content.transform;
            // Scale applies uniformly on x and y and stays at 1 on z.
            go.transform.localScale = new Vector3(_customSymbolBlockData.scale, _customSymbolBlockData.scale, 1);
            var vec = _customSymbolBlockData.offset;
            go.transform.localPosition = vec;
            
            vec = go.transform.position;
            // After the offset is applied locally, world z is replaced by GetProperZ(zOrder *
            // 1000). Depth therefore ignores offset.z.
            vec.z = GetProperZ(_customSymbolBlockData.zOrder * 1000);
            go.transform.position = vec;

            // The spriteName must match a configured texture name. Otherwise Find returns null and
            // reading .texture throws.
            var texture = GetConfigData<PhysicsCustomSymbolBlockSettings>().textures.Find(obj => obj.name == _customSymbolBlockData.spriteName).texture;
            // Each block gets its own material with renderQueue 3500, while the mesh is the shared
            // static quad.
            var material = new Material(Shader.Find(kDefaultShader)) { mainTexture = texture, renderQueue = 3500 };
            go.AddComponent<MeshRenderer>().material = material;
            go.AddComponent<MeshFilter>().mesh = _mesh;

            _target = go;
            _content.SetActive(true);
        }

        private void OnZOrderChangedInUiEditor()
        {
            _textMesh.text = (_customSymbolBlockData.zOrder * 1000).ToString("0");
        }

        private void CalcTriangleRotation()
        {
            var currentPosition = _triangleObject.transform.position;
            // The target's x and y are compared at the triangle's own z, so only the in-plane
            // direction counts.
            var endPosition = new Vector3(_target.transform.position.x, _target.transform.position.y, currentPosition.z);

            var dir = (endPosition - currentPosition).normalized;
            // Atan2 gives the angle from +x, and subtracting 90 turns the triangle's +y apex
            // toward the target. For example, a target straight to the right gives 0 - 90 = -90
            // degrees.
            var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f;
            _triangleObject.transform.eulerAngles = new Vector3(0, 0, angle);

            // When the triangle and target coincide, normalized gives zero, and the rotation is
            // reset to none.
            if (dir == Vector3.zero)
            {
                _triangleObject.transform.eulerAngles = Vector3.zero;
            }
        }

        private void Rollback()
        {
            // A clone is restored so _backupData stays unchanged and can serve a second rollback.
            _customSymbolBlockData = _backupData.Clone() as Manager.Object.ObjectData.CustomSymbolBlockData;
            // Restores the rotation direction and angle on the component attached to _target.
            _physicsRotate.direction = _customSymbolBlockData.isRight ? RotateDirection.Right : RotateDirection.Left;
            _physicsRotate.SetAngle(_customSymbolBlockData.angle);

            var texture = GetConfigData<PhysicsCustomSymbolBlockSettings>().textures.Find(obj => obj.name == _customSymbolBlockData.spriteName).texture;
            _target.GetComponent<MeshRenderer>().material.mainTexture = texture;

            _target.GetComponent<MeshRenderer>().material.color = _customSymbolBlockData.color;
            _target.transform.localScale = new Vector3(_customSymbolBlockData.scale, _customSymbolBlockData.scale, 1);
            var vec = _customSymbolBlockData.offset;
            _target.transform.localPosition = vec;

            vec = _target.transform.position;
            vec.z = GetProperZ(_customSymbolBlockData.zOrder * 1000);
            _target.transform.position = vec;

            // Refreshes the z-order label to match the restored data.
            OnZOrderChangedInUiEditor();
        }
        public float GetProperZ(float zOrder)
        {
            // Callers pass zOrder * 1000. For example, 0 gives 0.45, 2 gives 0.25 and -1 gives
            // 1.65. Non-negative orders never exceed 0.45, negative ones are always above 1.55,
            // and larger orders get smaller z.
            if(zOrder >= 0)
            {
                return 0.45f - zOrder * 0.1f;
            }
            return 1.55f + Mathf.Abs(zOrder) * 0.1f;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            // The handle is hidden while playing and shown again by RestoreToEdit.
            _handleIcon.SetActive(false);
        }

        public override void RestoreToEdit()
        {
            base.RestoreToEdit();
            _handleIcon.SetActive(true);
        }

        /// <summary>
        /// The panel edits the live data and the target; the snapshot taken here is the rollback
        /// copy for a cancelled edit.
        /// </summary>
        public override IPanelEditableData GetEditData()
        {
            // Each call overwrites the earlier snapshot, so Rollback returns to the state at the
            // most recent GetEditData.
            _backupData = _customSymbolBlockData.Clone() as Manager.Object.ObjectData.CustomSymbolBlockData;
            return new UILogic.CustomSymbolBlockPanel.CustomSymbolBlockEditData
            {
                Target = _target, CustomSymbolBlockData = _customSymbolBlockData, PreviewCenter = _container.transform.position
            };
        }

        public override void EditComplete(IPanelEditableData panelEditableData)
        {
            // Null means the edit was cancelled, so the snapshot is restored. The line and
            // triangle are recomputed either way because the target may have moved.
            if(panelEditableData == null)
            {
                Rollback();
            }
            CalcLinePositions();
            CalcTriangleRotation();
        }
    }
}
