/*
 * Player tuning assembled in one asset: a mode config, movement, jump and gravity values, and
 * collider, roping, flight, combat and trail parameters. It also holds a list of speeds indexed by
 * speed level. GetSpeed is the only member that computes anything, and it reads from that list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsPlayerSettings", menuName = "Physics/PhysicsPlayerSettings")]
public class PhysicsPlayerSettings : ScriptableObject
{
    [Header("Mode Config")]
    public ScriptableObject modeConfig;

    [Header("Params")]
    public int SrcId;
    /// <summary>
    /// Hidden from the inspector, so its default of 6 stays unless code or serialized data sets it.
    /// </summary>
    [HideInInspector] public float Speed = 6f;
    public int DefaultSpeedLevel = 2;
    public float speedUpRate = 1.5f;
    public float jumpHeight = 6f;
    public float maxSpeed = 1000f;
    public float slideEndingOffset;
    public Vector3 gravity = new Vector3(0f, -50f, 0f);
    public float drag;
    public List<float> speedList = new List<float> { 10f };

    [Header("Capsule Collider Params")]
    public float radius = 0.5f;
    public float height = 2f;

    [Header("Roping Params")]
    public float slidingJumpHeight = 6f;
    public float spanOfAllowingSlideEndingJump = 0.1f;

    [Header("Fly Settings")]
    public float flyRadius = 0.5f;
    public float flyHeight = 2f;
    public float force = 100f;
    public float flyMaxUpSpeed = 1000f;
    public float flyMaxDownSpeed = 1000f;
    /// <summary>
    /// The range limits only the inspector slider; code can still assign values outside -5 to 5.
    /// </summary>
    [Range(-5f, 5f)]
    public float rotationRate = -2.5f;
    public Vector3 flyGravity = new Vector3(0f, -50f, 0f);

    [Header("Combat Settings")]
    public Vector2 combatAreaOffset = new Vector2(2f, 0f);
    public Vector2 combatAreaSize = new Vector2(2f, 2f);
    public float attackSustain = 1f;
    public float attackInterval = 0.1f;
    public float onAirSpan = 1.25f;
    public int attackMaxPhase = 3;
    public float attackPhaseDuration = 1f;

    [Header("Trail Effect")]
    public float trailDuration = 0.5f;
    public float trailInterval = 0.1328f;
    public float trailAlpha = 1f;
    public float trailXOffset;
    public bool trailIsBackground = false;

    /// <summary>
    /// Returns the speed stored at the given level. When the level is past the end of the list, it
    /// logs an error and falls back to index 0.
    /// </summary>
    public float GetSpeed(int level)
    {
        // With the default one-entry list {10}, a call with level 2 takes this branch, logs the
        // error and returns 10.
        if (level >= speedList.Count)
        {
            Debug.LogError("没有该速度等级");
            level = 0;
        }

        return speedList[level];
    }
}
