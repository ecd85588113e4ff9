/*
 * Serializable inspector settings. MovmentConfig holds the player tuning values read by the
 * movement controller, and Stop describes one waypoint of a moving platform.
 */
using UnityEngine;

[System.Serializable]
public struct MovmentConfig
{
    [Header("Mouse Settings")]
    public float LookSensitivity;
    
    [Header("Player Speed")]
    public float SprintSpeed;
    public float WalkSpeed;
    public float Acceleration;
    public float AirborneAcceleration;

    [Header("Player Drag")]
    public float GroundedDrag;
    public float AirDrag;
    public float SliddingDrag;

    [Header("Jump")]
    public float JumpPower;
    public float WallJumpPower;
    public float JumpCooldown;
    public float JumpPitty;
    public int AirJumps;

    [Header("Wall Running")]
    public float WallGrip;
    /// <summary>
    /// Ground counts as standable only when the dot product of its normal with world up exceeds
    /// this value. For example, 0.7 rejects slopes steeper than about 45 degrees.
    /// </summary>
    public float FlatThreshold;

    [Header("Player Heights")]
    public float SlidingHeight;
    public float StandingHeight;
    public float AirborneHeight;

    [Header("Animation Configs")]
    public float ViewRollSpeed;
    public float CrouchSpeed;


}
[System.Serializable]
public struct Stop{
    public Transform transform;
    public float travelSpeed;
    public float targetTime;
    public float stopTime;

}
