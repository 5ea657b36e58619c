/*
 * Serialized tuning asset; GameConstants holds one for the players' balls and one for the bots.
 * The field initializers are only the defaults of a newly created asset, since the values saved in
 * an asset replace them.
 */
using UnityEngine;

/// <summary>
/// Tuning values of the ball, the shot help, the hole magnet and the match.
/// </summary>
public class GameConstantsSO : ScriptableObject
{
    [Header("Rolling")]
    public float MaxSlopeForRolling = 10f;
    public bool EnableCheckBallStuckOnSlope = true;
    public float SpeedThresholdForInputEnableOnTapInRush = 0.5f;

    [Header("Shot")]
    public float DegreePerLevel = 2f;
    public float TooCloseToHelpDistance = 1f;
    public float MinimumHelpingAngleTrigger = 3f;
    public float ShootAngleOnSand = 40f;

    [Header("Hole magnet")]
    public float BaseMagnetInnerForce = 5f;
    public float RepulsivePower = 5f;
    public float MaximumAllowedAngleInner = 120f;
    public float InnerRadius = 0.4f;
    public float DeltaAltitude = 3.5f;
    public float MagnetInnerRadiusIncrementPerLevel = 0.4f;
    public float MaxMagnetAttractBallSpeed = 5f;
    public float NoEscapeRadius = 0.18f;

    [Header("Match")]
    public float GoToAirAfterHole_WaitTime = 1.5f;
    /// <summary>
    /// In seconds: when all holes load, GameManager sets the match start to Time.time plus this,
    /// and IsInCountDown stays true until then.
    /// </summary>
    public float CountdownTime = 3f;
}
