// Stand-in for the ProCamera2D library (third-party Unity plug-in, namespace Com.LuisPedroFonseca.ProCamera2D), whose
// interfaces, enums (UpdateType, MovementAxis ...) and ConstantShakeLayer the project keeps in
// 003_Script/src/Com/LuisPedroFonseca/ProCamera2D. Called members only: the ProCamera2D component and
// MinMaxSliderAttribute. The camera follows for real: Move(deltaTime) brings the camera's position, on each followed
// axis (FollowHorizontal, FollowVertical), toward the influence-weighted middle of its targets plus the offset, smoothed
// over HorizontalFollowSmoothness/VerticalFollowSmoothness seconds (0 snaps). OffsetX/OffsetY are fractions of half the
// camera's view width/height (GetOffsetX/GetOffsetY give them in world units). Move runs by itself in LateUpdate or
// FixedUpdate as UpdateType says, and only when called with ManualUpdate. IsXAxisMoving/IsYAxisMoving tell whether the
// last Move changed that coordinate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
        public Vector2 TargetOffset;
        public Vector3 TargetPosition { get { return TargetTransform.position + (Vector3)TargetOffset; } }
    }

    public class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D s_Instance;
        /// <summary>The ProCamera2D of the scene (the last one awoken, else the first found).</summary>
        public static ProCamera2D Instance
        {
            get { if (s_Instance == null) s_Instance = FindObjectOfType<ProCamera2D>(); return s_Instance; }
        }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        public MovementAxis Axis = MovementAxis.XY;
        public UpdateType UpdateType = UpdateType.LateUpdate;
        public bool FollowHorizontal = true;
        public bool FollowVertical = true;
        public float HorizontalFollowSmoothness = 0.15f;
        public float VerticalFollowSmoothness = 0.15f;
        public float OffsetX;
        public float OffsetY;

        public bool IsXAxisMoving { get; private set; }
        public bool IsYAxisMoving { get; private set; }

        float m_VelocityH, m_VelocityV;

        void Awake() { s_Instance = this; }
        void OnDestroy() { if (s_Instance == this) s_Instance = null; }
        void LateUpdate() { if (UpdateType == UpdateType.LateUpdate) Move(Time.deltaTime); }
        void FixedUpdate() { if (UpdateType == UpdateType.FixedUpdate) Move(Time.fixedDeltaTime); }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default)
        {
            var target = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV, TargetOffset = targetOffset };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveAllCameraTargets(float duration = 0f) { CameraTargets.Clear(); }

        // The camera's horizontal and vertical coordinates on the movement plane.
        float H(Vector3 v) { return Axis == MovementAxis.YZ ? v.z : v.x; }
        float V(Vector3 v) { return Axis == MovementAxis.XY ? v.y : Axis == MovementAxis.XZ ? v.z : v.y; }
        Vector3 WithHV(Vector3 v, float h, float vert)
        {
            switch (Axis)
            {
                case MovementAxis.XZ: return new Vector3(h, v.y, vert);
                case MovementAxis.YZ: return new Vector3(v.x, vert, h);
                default: return new Vector3(h, vert, v.z);
            }
        }

        Vector2 HalfView()
        {
            Camera cam = GetComponent<Camera>();
            if (cam == null) return Vector2.one;
            Vector3 p = transform.position;
            float depth = Mathf.Abs(Axis == MovementAxis.XY ? p.z : Axis == MovementAxis.XZ ? p.y : p.x);
            float half = cam.orthographic ? cam.orthographicSize : depth * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(half * cam.aspect, half);
        }

        public float GetOffsetX() { return OffsetX * HalfView().x; }
        public float GetOffsetY() { return OffsetY * HalfView().y; }

        /// <summary>One step of following the targets over deltaTime seconds.</summary>
        public void Move(float deltaTime)
        {
            Vector3 pos = transform.position;
            float h = H(pos), v = V(pos), sumH = 0f, sumV = 0f, wH = 0f, wV = 0f;
            foreach (CameraTarget t in CameraTargets)
            {
                if (t == null || t.TargetTransform == null) continue;
                Vector3 tp = t.TargetPosition;
                sumH += H(tp) * t.TargetInfluenceH; wH += t.TargetInfluenceH;
                sumV += V(tp) * t.TargetInfluenceV; wV += t.TargetInfluenceV;
            }
            float newH = h, newV = v;
            if (FollowHorizontal && wH > 0f) newH = Smooth(h, sumH / wH + GetOffsetX(), ref m_VelocityH, HorizontalFollowSmoothness, deltaTime);
            if (FollowVertical && wV > 0f) newV = Smooth(v, sumV / wV + GetOffsetY(), ref m_VelocityV, VerticalFollowSmoothness, deltaTime);
            IsXAxisMoving = Mathf.Abs(newH - h) > 1e-5f;
            IsYAxisMoving = Mathf.Abs(newV - v) > 1e-5f;
            transform.position = WithHV(pos, newH, newV);
        }

        /// <summary>Puts the camera at this horizontal/vertical position at once (the depth stays).</summary>
        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            transform.position = WithHV(transform.position, cameraPos.x, cameraPos.y);
            m_VelocityH = m_VelocityV = 0f;
        }

        /// <summary>Critically damped approach to target, reaching it in about smoothTime seconds.</summary>
        static float Smooth(float current, float target, ref float velocity, float smoothTime, float dt)
        {
            if (dt <= 0f) return current;
            if (smoothTime <= 0f) { velocity = 0f; return target; }
            float omega = 2f / smoothTime, x = omega * dt, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target, temp = (velocity + omega * change) * dt;
            velocity = (velocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if ((target - current > 0f) == (output > target)) { output = target; velocity = 0f; }
            return output;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : PropertyAttribute
    {
        public readonly float Min, Max;
        public MinMaxSliderAttribute(float min, float max) { Min = min; Max = max; }
    }
}
