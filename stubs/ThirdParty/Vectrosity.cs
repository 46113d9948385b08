// Stand-in for the Vectrosity library (third-party Unity plug-in, namespace Vectrosity). Called members only: the
// VectorLine constructor, drawTransform, rectTransform, lineWidth and VectorLine.Destroy; LineType and Joins. A line
// is a plain object holding its values and its own GameObject with a RectTransform (named after the line, placed by the
// caller); drawing it is left out. Destroy destroys that GameObject and clears the caller's reference.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }
    public enum Joins { Fill, Weld, None }

    public class VectorLine
    {
        readonly GameObject m_GameObject;

        public string name { get; set; }
        public List<Vector2> points2 { get; set; }
        public LineType lineType { get; set; }
        public Joins joins { get; set; }
        public float lineWidth { get; set; }
        public Color color { get; set; } = Color.white;
        public Transform drawTransform { get; set; }
        public RectTransform rectTransform { get { return m_GameObject != null ? m_GameObject.transform as RectTransform : null; } }

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
        {
            this.name = name; points2 = points ?? new List<Vector2>(); lineWidth = width; this.lineType = lineType; this.joins = joins;
            m_GameObject = new GameObject(name, typeof(RectTransform));
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            if (line.m_GameObject != null) Object.Destroy(line.m_GameObject);
            line = null;
        }
    }
}
