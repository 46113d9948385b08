/*
 * Builds box colliders along a rope. GenerateConnections pairs each joint with the next and calls
 * Generate(Vector3, Vector3), having set isConnectedRope, so each pair gets its own child collider
 * object with a PhysicsItemRopeSegment, added to segments in order; FindNextSegment follows that
 * order. The Transform overload stores start and end and, unless told not to, fits one collider
 * between them, reusing obj on later calls. OnEnable and OnDisable toggle only the collider most
 * recently made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PhysicsProject.Scripts.Physics
{
    // 物理绳索
    public class PhysicsItemRope : PhysicsItemBase
    {
        public Transform start;

        public Transform end;

        public BoxCollider boxCollider;

        public bool isConnectedRope; // 是否是连接成的绳子（用joint连接）
        
        /// <summary>
        /// Created once for a single rope; later Generate calls reposition and resize it. A connected
        /// rope creates a new collider object per segment.
        /// </summary>
        private GameObject obj;
        private int count = 0;

        [SerializeField]
        private List<Transform> joints;

        [SerializeField]
        private System.Collections.Generic.List<GameObject> segments; //段

        private void Awake()
        {
            segments = new List<GameObject>();
            if (joints == null)
            {
                joints = new List<Transform>();
            }

            // In a test scene the serialized joints are connected right away.
            if (IsTestScene)
            {
                GenerateConnections();
            }
        }

        /// <summary>
        /// segments isn't cleared, so a second call appends after the earlier segments.
        /// </summary>
        public void Generate(List<Transform> list)
        {
            joints = list;
            GenerateConnections();
        }

        public void AddJoint(Transform joint)
        {
            joints.Add(joint);
        }

        public void GenerateConnections()
        {
            isConnectedRope = true;
            // n joints give n-1 segments; e.g. 4 joints make 3.
            for (int i = 0; i < joints.Count; i++)
            {
                if (i + 1 >= joints.Count)
                {
                    break;
                }

                var s = joints[i].position;
                var e = joints[i + 1].position;

                Generate(s, e);
            }

            // Needs at least one joint; an empty list throws here.
            start = joints[0];
            end = joints[joints.Count - 1];
        }

        /// <summary>
        /// Returns the segment built right after currentSegment, or null when it is the last one or
        /// not in the list.
        /// </summary>
        public PhysicsItemRopeSegment FindNextSegment(GameObject currentSegment)
        {
            for (int i = 0; i < segments.Count; i++)
            {
                if (segments[i] == currentSegment)
                {
                    if (i + 1 >= segments.Count)
                    {
                        break;
                    }

                    return segments[i + 1].GetComponent<PhysicsItemRopeSegment>();
                }
            }

            return null;
        }

        public void Generate(Transform startBar, Transform endBar, bool generate = true)
        {
            start = startBar;
            end = endBar;

            // With generate false only the end transforms are stored.
            if (start != null && end != null && generate)
            {
                Generate(start.position, end.position);
            }
        }


        public void Generate(Vector3 startPoint, Vector3 endPoint)
        {
            // A new object is made the first time, or on every call once the rope is connected;
            // count keeps the names distinct.
            if (!obj || isConnectedRope)
            {
                obj = new GameObject("RopeCollider " + count++);
                obj.transform.parent = this.transform;
                var handler = obj.AddComponent<PhysicsTriggerHandler>();
                boxCollider = handler.boxCollider;
                obj.layer = LayerMask.NameToLayer("Rope");
            }
            obj.transform.position = this.transform.position;

            // 计算节点1和节点2之间的向量
            Vector3 diff = endPoint - startPoint;

            // 设置碰撞器的中心位置为节点1和节点2之间的一半距离
            boxCollider.size = new Vector3(diff.magnitude, 0.25f, 1);
            // E.g. from (0,0,0) to (4,3,0): the box is 5 long and centred at (2,1.5,0).
            Vector3 midPoint = diff * 0.5f;
            obj.transform.position = startPoint + midPoint;

            // 计算节点1和节点2之间的方向向量和角度
            Vector3 directionVector = endPoint - obj.transform.position;
            // The vector from the centre to the end points the same way as diff, so for (4,3) the
            // box turns about 36.87° around Z.
            float angle = Mathf.Atan2(directionVector.y, directionVector.x) * Mathf.Rad2Deg;

            // 将碰撞器的边缘对准节点1和节点2
            obj.transform.rotation = Quaternion.Euler(0, 0, angle);
            if (isConnectedRope)
            {
                // The segment keeps the world endpoints of its span.
                var segment = obj.GetComponent<PhysicsItemRopeSegment>();
                if (!segment)
                {
                    segment = obj.AddComponent<PhysicsItemRopeSegment>();
                }

                segment.startPoint = startPoint;
                segment.endPoint = endPoint;
                segments.Add(obj);
            }
        }

        private void OnEnable()
        {

            if(boxCollider!=null)
                boxCollider.enabled = true;
        }

        private void OnDisable()
        {
            if(boxCollider!=null)
                boxCollider.enabled = false;
        }
    }
}
