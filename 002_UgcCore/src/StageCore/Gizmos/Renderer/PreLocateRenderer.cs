/*
 * Builds one mesh of unit-square cells, each a quad coloured by its LocationRenderData, on the
 * GameObject it is attached to. Awake adds the MeshFilter and MeshRenderer. DrawLocation rebuilds
 * the vertex, triangle and colour lists from scratch and pushes them to the mesh, while
 * RemoveLocation deletes single cells from those same lists and pushes them again. The three lists
 * and _count must stay in step: four vertices, four colours and six triangle indices per cell,
 * with _count equal to the number of cells.
 */
namespace UgcCore.StageCore.Gizmos.Renderer
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Point is the lower-left corner of one cell; RenderColor defaults to blue.
    /// </summary>
    public class LocationRenderData
    {
        public Vector2 Point;
        public Color RenderColor = Color.blue;
    }

    public class PreLocateRenderer : MonoBehaviour
    {
        private  readonly List<Vector3> _verticesList = new List<Vector3>();
        private readonly List<int> _trianglesList = new List<int>();
        /// <summary>
        /// Two triangles over one quad's corners 0 to 3; DrawOneRect shifts them by four for every
        /// earlier cell.
        /// </summary>
        private readonly int[] _baseTriangle= new[] { 0, 1, 2, 2, 3, 0 };
        private readonly List<Color> _colorList = new List<Color>();
        private Mesh _mesh;
        private MeshRenderer _meshRenderer;
        /// <summary>
        /// Number of quads now in the lists, used as the base for the next quad's triangle indices.
        /// </summary>
        private int _count;
        
        private void Awake()
        {
            this.Init();
        }

        private void Init()
        {
            var meshFilter = gameObject.AddComponent<MeshFilter>();
            this._meshRenderer = gameObject.AddComponent<MeshRenderer>();
            // The material comes from the stage config's FillShader, so the application and its
            // config must exist when Awake runs.
            _meshRenderer.material = new Material(UgcCore.GameApplicationCore.GameApplication.CurrentApplication.GameApplicationConfig.StageConfigData.FillShader);
            this._mesh = meshFilter.mesh;
        }

        /// <summary>
        /// A null list leaves the mesh unchanged, but an empty list clears it, because the lists
        /// are emptied and pushed as they are.
        /// </summary>
        public void DrawLocation(List<LocationRenderData> gridList)
        {
            if (gridList == null)
            {
                return;
            }
            this._verticesList.Clear();
            this._trianglesList.Clear();
            this._colorList.Clear();
            this._count = 0;
            foreach (var d in gridList)
            {
                this.DrawOneRect(d.Point, d.RenderColor);
            }
            this.UpdateMesh();
        }

        /// <summary>
        /// The mesh is cleared first, so the old triangles never point past the new vertices.
        /// </summary>
        private void UpdateMesh()
        {
            this._mesh.Clear();
            this._mesh.vertices = this._verticesList.ToArray();
            this._mesh.triangles = _trianglesList.ToArray();
            this._mesh.colors = _colorList.ToArray();
        }

        /// <summary>
        /// Corners go lower-left, upper-left, upper-right, lower-right, each one unit away from
        /// point.
        /// </summary>
        private void DrawOneRect(Vector2 point, Color color)
        {
            var rect = new Vector3[4];
            rect[0] = point;
            rect[1] = point + Vector2.up;
            rect[2] = point + new Vector2(1, 1);
            rect[3] = point + new Vector2(1, 0);
            this._verticesList.AddRange(rect);
            
            // Mesh colours are per vertex, so the colour is added once per corner to keep the
            // colour count equal to the vertex count.
            for (int i = 0; i < 4; i++)
            {
                this._colorList.Add(color);
            }
            var count = 6;
            var triangles = new int[count];
            for (int i = 0; i < triangles.Length; i++)
            {
                // Example: the third cell (_count 2) gets indices 8, 9, 10, 10, 11, 8.
                triangles[i] = this._baseTriangle[i] + 4 * _count;
            }
            this._trianglesList.AddRange(triangles);
            ++_count;
        }

        /// <summary>
        /// Only the mesh is emptied; the lists keep their cells, so a later RemoveLocation pushes
        /// the remaining ones back.
        /// </summary>
        public void Clear()
        {
            this._mesh.Clear();
        }

        public void RemoveLocation(List<Vector2> list)
        {
            foreach (var d in list)
            {
                // Example: with cells (0,0) then (0,1), the point (0,1) is first found at index 1
                // as a corner of the first cell, and the search below then moves on to index 4.
                var index = _verticesList.IndexOf(d);
                // A cell's quad starts at its point; the other corners can be the points of
                // neighbouring cells.
                while (index > -1 && index % 4 != 0)
                {
                    index = _verticesList.IndexOf(d, index + 1);
                }
                // A point that has no cell of its own is skipped.
                if (index <= -1)
                {
                    continue;
                }

                _verticesList.RemoveRange(index, 4);
                // Removing the last six indices instead of the cell's own works because cell k
                // always uses 4k to 4k+3. Once four vertices are cut out, the later cells shift
                // down by one, so the first n-1 index groups still match them.
                _trianglesList.RemoveRange(_trianglesList.Count - 6, 6);
                _colorList.RemoveRange(index, 4);
                --_count;
            }
            this.UpdateMesh();
        }
    }
}
