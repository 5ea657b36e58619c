/*
 * Pulls a slow ball toward the current hole and gives a fast ball an upward impulse as it crosses
 * the hole. Each physics step reloads tuning values from the game constants, using the bot set for
 * bots. Work is skipped unless the hole is loaded and the ball is close to it both horizontally
 * and in height. Inside an accuracy-scaled radius an attraction force is applied and the player is
 * marked magnetized. A tiny trigger near the hole keeps pulling an almost stopped ball, and
 * isInTinyTrigger stops FixedUpdate from clearing the magnetized state meanwhile.
 */
using UnityEngine;

/// <summary>
/// PlayerHoleMagnet.
/// Manages player in hole
/// </summary>
public class PlayerHoleMagnet : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Each velocity component is halved when a slow ball first comes within the no-escape radius.
    /// </summary>
    private const float REDUCTION_X = 0.5f;
    private const float REDUCTION_Y = 0.5f;
    private const float REDUCTION_Z = 0.5f;

    #endregion

    /// <summary>
    /// The current power.
    /// </summary>
    private float currPower = 1.0f;

    private Transform ballTransform;

    private Rigidbody playerRigidBody;

    /// <summary>
    /// These defaults are overwritten by ParseGameConstants whenever GameConstants exists.
    /// </summary>
    private float ignoreDeltaAltitude = 3.5f;

    private float innerAttractionRadius = 0.4f;

    private float BaseInnerPower;

    private float noEscapeAttractionRadius = 0.18f;

    private GolfPlayer player;

    private bool inTrigger;

    private float maximumAllowedAngleInner = 120f;

    private Hole hole;

    private float RepulsivePowerOut = 200;

    private bool isInTinyTrigger;

    private float magnetInnerRadiusIncrementPerLevel = 0.4f;

    private float maxMagnetAttractSpeed = 5f;

    /// <summary>
    /// Bots read the monkey constant set; while no player has been found yet, the normal set is
    /// used.
    /// </summary>
    private GameConstantsSO gameConstantsSO
    {
        get
        {
            if (player == null)
            {
                return GameConstants.Instance.GameConstantsSO;
            }

            if (player.IsBot())
            {
                return GameConstants.Instance.GameConstantsSOForMonkeys;
            }

            return GameConstants.Instance.GameConstantsSO;
        }
    }

        /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        playerRigidBody = GetComponent<Rigidbody>();
        ballTransform = transform;
        player = GetComponentInParent<GolfPlayer>();
        inTrigger = false;

        // Without a GameManager the hole is looked up once here, and FixedUpdate uses it instead
        // of the player's current hole.
        if (GameManager.Instance == null)
        {
            hole = FindObjectOfType<Hole>();
        }

        ParseGameConstants();

        currPower = 0f;
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        inTrigger = false;
    }

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="lowSpeed">If set to <c>true</c> low speed.</param>
    /// <param name="dir">Dir.</param>
    private void OnTriggerEnterInternal(bool lowSpeed, Vector3 dir)
    {
        inTrigger = true;

        Vector3 currVelocity = playerRigidBody.velocity;
        // A slow ball keeps moving at half speed per axis. A fast ball gets an upward impulse, and
        // the 360 degree limit lets it through at any heading because Vector3.Angle never exceeds
        // 180.
        if (lowSpeed)
        {
            currVelocity.x *= REDUCTION_X;
            currVelocity.y *= REDUCTION_Y;
            currVelocity.z *= REDUCTION_Z;
            playerRigidBody.velocity = currVelocity;
        }
        else
        {
            currPower = RepulsivePowerOut;
            AddForce(playerRigidBody, Vector3.up, currPower, 360f, ForceMode.Impulse);
        }
    }

    void FixedUpdate()
    {
        Vector3 targetPos = Vector3.zero;

        if (player == null)
        {
            return;
        }

        if (playerRigidBody == null)
        {
            playerRigidBody = GetComponent<Rigidbody>();
        }

        if (player.IsInHole)
        {
            return;
        }

        if (StageManager.Instance == null)
        {
            return;
        }

        if (!StageManager.Instance.HoleLoaded)
        {
            return;
        }

        if (player.CurrentHole == null)
        {
            return;
        }

        //If we are playing normal game mode or where the forest background is present
        if (GameManager.Instance != null)
        {
            targetPos = player.CurrentHole.GetHolePos();
        }
        else
        {
            targetPos = hole.GetHolePos();
        }

        // Squared distance: beyond about 6.7 units (the square root of 45) from the hole, the
        // magnet does nothing.
        if ((ballTransform.position - targetPos).sqrMagnitude > 45.0f)
        {
            return;
        }

        bool lowSpeed = false;

        ParseGameConstants();

        // The ball is projected to the hole's height so that dist is purely horizontal; the
        // vertical gap is checked separately against ignoreDeltaAltitude.
        Vector3 adjustedPos = new Vector3(ballTransform.position.x, targetPos.y, ballTransform.position.z);
        float dist = Vector3.Distance(adjustedPos, targetPos);
        float deltaAltitude = ballTransform.position.y - targetPos.y;

        if (Mathf.Abs(deltaAltitude) > ignoreDeltaAltitude)
        {
            return;
        }

        if (player.BallRigidbody.velocity.magnitude < maxMagnetAttractSpeed)
        {
            lowSpeed = true;
        }

        //current Force Dir seguo hole
        Vector3 force_Dir = (targetPos - adjustedPos).normalized;


        // inTrigger makes the entry reaction fire once per crossing into the no-escape radius. It
        // re-arms only when the ball is farther than that radius, and at exactly that distance
        // neither branch runs.
        if (dist < noEscapeAttractionRadius && !inTrigger)
        {
            OnTriggerEnterInternal(lowSpeed, force_Dir);
        }
        else if (dist > noEscapeAttractionRadius)
        {
            inTrigger = false;
        }

        //compute dynamic radius depending on accuracy
        float accuracy = player.PlayerClubStatHandler.AccuracyConfig.Value;

        // The radius grows linearly with accuracy: with the defaults 0.4 and 0.4, an accuracy of 2
        // gives 0.4 + 2 × 0.4 = 1.2.
        float curInnerRadius = innerAttractionRadius + (accuracy * magnetInnerRadiusIncrementPerLevel);


        if (dist <= curInnerRadius && lowSpeed)
        {
            // Above speed 0.05 the ball is pulled toward the hole unless its heading is at least
            // maximumAllowedAngleInner degrees away from the hole direction. A nearly stopped ball
            // is unmagnetized unless the tiny trigger is holding it.
            if (player.BallRigidbody.velocity.magnitude > 0.05f)
            {
                player.SetIsMagnetized(true);
                currPower = BaseInnerPower;
                AddForce(playerRigidBody, force_Dir, currPower, maximumAllowedAngleInner, ForceMode.Acceleration);
            }
            else if (!isInTinyTrigger)
            {
                player.SetIsMagnetized(false);
            }
        }
        else if (!isInTinyTrigger)
        {
            player.SetIsMagnetized(false);
        }
    }

    private void ParseGameConstants()
    {
        if (GameConstants.Instance == null)
        {
            return;
        }

        BaseInnerPower = gameConstantsSO.BaseMagnetInnerForce;

        RepulsivePowerOut = gameConstantsSO.RepulsivePower;

        maximumAllowedAngleInner = gameConstantsSO.MaximumAllowedAngleInner;

        innerAttractionRadius = gameConstantsSO.InnerRadius;

        ignoreDeltaAltitude = gameConstantsSO.DeltaAltitude;

        magnetInnerRadiusIncrementPerLevel = gameConstantsSO.MagnetInnerRadiusIncrementPerLevel;

        maxMagnetAttractSpeed = gameConstantsSO.MaxMagnetAttractBallSpeed;

        noEscapeAttractionRadius = gameConstantsSO.NoEscapeRadius;
    }

    /// <summary>
    /// Skips the force when the velocity direction is at or beyond maxAngle from dir, unless
    /// ignoreAngle is set. A zero velocity normalizes to zero and Unity's Vector3.Angle returns 0
    /// for it, so a resting ball passes the check.
    /// </summary>
    private void AddForce(Rigidbody rb, Vector3 dir, float power, float maxAngle, ForceMode forceMode, bool ignoreAngle = false)
    {
        Vector3 currDir = rb.velocity.normalized;
        float currAngle = Vector3.Angle(currDir, dir);

        if (currAngle >= maxAngle && !ignoreAngle)
        {
            return;
        }

        rb.AddForce(dir * power, forceMode);
    }

    private void OnTriggerStay(Collider collider)
    {
        if (!enabled)
        {
            return;
        }

        // Should appen only one time
        if (GameUtils.GetTag(collider) == "HoleMagnetTiny")
        {
            // Only add the force to the player if is in trigger and if is in low speed
            // Get the Rigidbody velocity magnitude (distance in 1 second)
            if (playerRigidBody.velocity.sqrMagnitude <= 0.01f)
            {
                // Only at a speed of at most 0.1 does the tiny trigger take over: it flags the
                // player magnetized and pulls toward the hole with the angle check turned off.
                if (player == null || player.CurrentHole == null)
                {
                    return;
                }

                isInTinyTrigger = true;

                player.SetIsMagnetized(true);

                Vector3 targetPos = player.CurrentHole.GetHolePos();

                Vector3 adjustedPos = new Vector3(ballTransform.position.x, targetPos.y, ballTransform.position.z);

                Vector3 forceDir = (targetPos - adjustedPos).normalized;

                AddForce(playerRigidBody, forceDir, BaseInnerPower, 360f, ForceMode.Acceleration, true);

                return;
            }
        }

        // Reached for any other collider or for a faster ball, so staying in some other trigger
        // also clears the flag.
        isInTinyTrigger = false;
    }

    private void OnTriggerExit(Collider collider)
    {
        if (!enabled)
        {
            return;
        }

        if (GameUtils.GetTag(collider) == "HoleMagnetTiny")
        {
            isInTinyTrigger = false;
        }
    }
}
