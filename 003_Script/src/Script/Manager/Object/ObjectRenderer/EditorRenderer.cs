/*
 * Draws corner brackets around a selected edit object with immediate-mode GL lines each time Unity
 * renders the object. Init must run first to supply the object, the application and the shared
 * line material. The two selection setters switch drawing on and choose its colour.
 */
using Script.Manager.Object.ObjectLogic;
using UgcCore.GameApplicationCore;
using UnityEngine;

namespace Script.Manager.Object.ObjectRenderer
{
    [DisallowMultipleComponent]
    public class EditorRenderer : MonoBehaviour
    {
        private Material _material;
        
        private EditObject _object;
        private Matrix4x4 _matrix4X4;
        private Bounds _bounds;

        private Color _selectionColor;
        private UgcCore.GameApplicationCore.GameApplication _application;


        /// <summary>
        /// Created from the stage config's line shader by the first Init and then shared by every
        /// instance.
        /// </summary>
        private static Material _selectMaterial;
        
        private Vector3 _scale;
        private bool _isSelected;
        private bool _isCopySelected;
        public void Init(EditObject coreObject, UgcCore.GameApplicationCore.GameApplication application)
        {
            _application = application;
            _object = coreObject;
            if (_selectMaterial==null)
            {
                _selectMaterial = new Material(_application.GameApplicationConfig.StageConfigData.LineShader);
            }
            _scale = Vector3.one;
            _material = _selectMaterial;
        }

        private void OnRenderObject()
        {
            RenderSelection();
        }

        /// <summary>
        /// The colour follows whichever selection was switched on last. Clearing a flag leaves the
        /// colour unchanged.
        /// </summary>
        public void SetClickSelected(bool isSelected)
        {
            _isSelected = isSelected;
            if (_isSelected)
            {
                _selectionColor = _application.GameApplicationConfig.StageConfigData.ObjectSelectionColor;
            }
        }

        public void SetCopySelect(bool isSelected)
        {
            _isCopySelected = isSelected;
            if (_isCopySelected)
            {
                _selectionColor = Color.blue;
            }
        }
        
        private void RenderSelection()
        {
            if(!_isSelected && !_isCopySelected) return;
            CaculateSelectionBounds();
            _material.SetPass(0);
            GL.PushMatrix();
            // Vertices use only the bounds extents, so the box is centred on the object's centre
            // point and turned with its rotation.
            _matrix4X4 = Matrix4x4.TRS(_object.GetCenterPoint(), _object.GetRotation(), _scale);
            GL.MultMatrix(_matrix4X4);
            GL.Begin(GL.LINES);
            GL.Color(_selectionColor);
            // Visits the 8 corners of the box. From each corner, a line runs inward along each
            // axis, and the s argument flips the direction toward the centre.
            for (int x = -1;x<=1;x+=2)
            {
                for (int y = -1;y<=1;y+=2)
                {
                    for (int z = -1;z<=1;z+=2)
                    {
                        var p = new Vector3(_bounds.extents.x * x, _bounds.extents.y * y,_bounds.extents.z*z);
                        Vector3 extents = _bounds.extents;
                        // With unit scale each line spans the full extent. Example: extent x 2 at
                        // corner x +1 draws from 2 to 0, meeting the opposite corner's line, so
                        // the full edges appear.
                        var sizeX = new Vector3(Mathf.Min(extents.x / Mathf.Abs(_scale.x), _bounds.extents.x), 0, 0);
                        var sizeY = new Vector3(0, Mathf.Min(extents.y / Mathf.Abs(_scale.y), _bounds.extents.y), 0);
                        var sizeZ = new Vector3(0, 0, Mathf.Min(extents.z / Mathf.Abs(_scale.z), _bounds.extents.z));
                        DrawCorner( p, sizeX, sizeY, sizeZ, new Vector3(-1*x, -1*y, -1*z));
                    }
                }
            }
            
            GL.End();
            GL.PopMatrix();
        }

        /// <summary>
        /// Each of the three inward segments is emitted twice, as vertex pairs for GL.LINES.
        /// </summary>
        private void DrawCorner(Vector3 p, Vector3 sizeX, Vector3 sizeY,Vector3 sizeZ,Vector3 s)
        {
            GL.Vertex(p);
            GL.Vertex(p + sizeX * s.x);
            GL.Vertex(p);
            GL.Vertex(p + sizeY * s.y);
            GL.Vertex(p);
            GL.Vertex(p + sizeZ * s.z);
            GL.Vertex(p);
            GL.Vertex(p + sizeX * s.x);
            GL.Vertex(p);
            GL.Vertex(p + sizeY * s.y);
            GL.Vertex(p);
            GL.Vertex(p + sizeZ * s.z);
        }

        private void CaculateSelectionBounds()
        {
            _bounds = new Bounds(_object.GetViewRect().center, _object.GetViewRect().size);
        }
    }
}
