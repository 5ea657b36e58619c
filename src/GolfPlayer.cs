/*
 * Drives one golf ball in a match, whether it belongs to the local player, a bot steered by a
 * MonkeyAgent, or a remote opponent whose motion arrives over the network. A local or bot shot
 * enters through OnShoot, which turns power and direction into a rigidbody velocity via
 * ComputeDirectionBasedOnAccuracy and GetInitialVelocity and broadcasts it; opponent shots arrive
 * through OnShootFromNetwork, and Move and MoveInstantly apply later position updates. Each Update
 * sends positions while the ball moves, freezes it once it settles on ground, and refreshes the
 * graph distance used for ranking. StopMoving freezes the rigidbody and reports where it rests,
 * while OnReachHole, UpdateHoleCounter and the respawn methods advance or reset per-hole state.
 * Terrain and slope queries are forwarded to the BallCollision fetched in Start, so they need
 * Start to have run.
 */
using golf.ownership_info;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

/// <summary>
/// Chooses which trajectory preview child SetShotTrajectory activates for the local player.
/// </summary>
public enum ShotTrajectoryType
{
    Simple,
    Parabolic
}

public class GolfPlayer : MonoBehaviour
{
    /// <summary>
    /// Set by InitializeThePlayer or InitializeOpponentData. A Player whose MonkeyAgent is enabled
    /// counts as a bot, so IsPlayer is false for it while IsPlayerOrBot stays true.
    /// </summary>
    public enum PlayerTypes
    {
        Player,
        Opponent
    };

    // consts
    private const float SNAP_DISTANCE = 1.5f;
    /// <summary>
    /// Minimum seconds between position broadcasts in UpdateSendMovement, so a moving ball sends a
    /// little over three updates per second at most.
    /// </summary>
    private const float SEND_POSITION_RATE = 0.3f;

    // properties

    public uint ID { get; set; }
    /// <summary>
    /// For the local ball this comes from PlayerData core details; for opponents it is the value
    /// passed to InitializeOpponentData, which defaults to an empty string.
    /// </summary>
    public string longUserId { get; private set; }
    /// <summary>
    /// Incremented once per local or network shot and zeroed by ResetShotsCount when the hole
    /// counter advances. OnReachHole treats a value of exactly 1 as a hole in one.
    /// </summary>
    public int ShotsCount
    {
        get
        {
            return shotsCount;
        }
    }

    /// <summary>
    /// Index of the spawn point on the current hole; SetStartPosition clamps it so it is never
    /// negative.
    /// </summary>
    public int StartPositionID { get; private set; }

    public string UserId { get; private set; }

    public string Nickname { get; private set; }

    /// <summary>
    /// Set true by both initializers. When false, Move and OnShootFromNetwork leave the rigidbody
    /// alone and UpdateSendMovement sends nothing.
    /// </summary>
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// Set true at the end of OnReachHole and cleared by MoveToSpawnPoint and, for local or bot
    /// balls, RespawnToPosition. While true, shooting is blocked, positions are not sent, and rush
    /// mode skips rank updates.
    /// </summary>
    public bool IsInHole { get; private set; }

    /// <summary>
    /// True while the ball is frozen, because StopMoving switches the rigidbody to kinematic and
    /// every shot path switches it back.
    /// </summary>
    public bool IsKinematic
    {
        get
        {
            return ballRigidbody.isKinematic;
        }
    }

    public bool IsRespawning { get; private set; }

    /// <summary>
    /// This and the following Is/Was terrain flags are read straight from BallCollision.
    /// ballCollision is only assigned in Start, so reading any of them earlier fails on a null
    /// reference.
    /// </summary>
    public float SlopeAngle
    {
        get
        {
            return ballCollision.SlopeAngle;
        }
    }

    public bool IsOnGround
    {
        get
        {
            return ballCollision.IsOnGround;
        }
    }

    public bool WasOnGround
    {
        get
        {
            return ballCollision.WasOnGround;
        }
    }

    public bool IsOnSand
    {
        get
        {
            return ballCollision.IsOnSand;
        }
    }
    public bool WasOnSand
    {
        get
        {
            return ballCollision.WasOnSand;
        }
    }

    public bool IsOnIce
    {
        get
        {
            return ballCollision.IsOnIce;
        }
    }

    public bool WasOnIce
    {
        get
        {
            return ballCollision.WasOnIce;
        }
    }

    public bool IsOnGrass
    {
        get
        {
            return ballCollision.IsOnGrass;
        }
    }

    public bool WasOnGrass
    {
        get
        {
            return ballCollision.WasOnGrass;
        }
    }

    public bool CameFromHeaven
    {
        get
        {
            return ballCollision.CameFromHeaven;
        }
    }
    /// <summary>
    /// Replaced in Awake by the component found among the children, including inactive ones. OnQuit
    /// and OnGameEnded both notify it.
    /// </summary>
    public BallPowerHandler BallPowerHandler;

    // private
    private PlayerTypes playerType;

    public golf.ownership_info.level_type BotLevel { get; private set; }

    /// <summary>
    /// Hole id handed to StageManager.CurrentHoleById. Zeroed by InitializeThePlayer, optionally by
    /// InitializeOpponentData, and incremented only by UpdateHoleCounter.
    /// </summary>
    private int holeCounter;
    public int HoleCounter
    {
        get
        {
            return holeCounter;
        }
    }

    /// <summary>
    /// Looked up again from StageManager on every access and null when no StageManager exists, so
    /// callers that read it repeatedly query StageManager each time.
    /// </summary>
    public Hole CurrentHole
    {
        get
        {
            if (StageManager.Instance)
            {
                return StageManager.Instance.CurrentHoleById(HoleCounter);
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Null while holeCounter is 0; at holeCounter 2 it returns the hole with id 1. OnReachHole
    /// uses it for remote balls in rush games.
    /// </summary>
    public Hole PrevHole
    {
        get
        {
            if (StageManager.Instance && holeCounter - 1 >= 0)
            {
                return StageManager.Instance.CurrentHoleById(HoleCounter - 1);
            }
            else
            {
                return null;
            }
        }
    }

    private BallCollision ballCollision;
    private BallPhysics ballPhysics;
    private float startShootTime;
    /// <summary>
    /// While true, a non-forced StopMoving returns early and CanShoot is false. Set through
    /// SetIsMagnetized and cleared on every shot, spawn and respawn.
    /// </summary>
    private bool isMagnetized;

    public bool IsMagnetized
    {
        get
        {
            return isMagnetized;
        }
    }

    /// <summary>
    /// Same role as isMagnetized: it blocks non-forced stops and shooting, and is set through
    /// SetIsInMovingObjArea.
    /// </summary>
    private bool isInMovingArea;

    public bool IsInMovingArea
    {
        get
        {
            return isInMovingArea;
        }
    }

    /// <summary>
    /// Layers tested by the 40-unit ray in ComputeDirectionBasedOnAccuracy when looking for a
    /// collider tagged HoleMagnet.
    /// </summary>
    public LayerMask AccuracyRayCastLayerMask;
    public UnityEngine.Rigidbody BallRigidbody
    {
        get
        {
            return ballRigidbody;
        }
    }

    /// <summary>
    /// Opponents have a Nickname from InitializeOpponentData; the local ball only gets a UserId, so
    /// a null or empty Nickname falls back to UserId.
    /// </summary>
    public string PlayerDisplayName
    {
        get
        {
            return string.IsNullOrEmpty(Nickname) ? UserId : Nickname;
        }
    }

    public Vector3 CurrentVelocity
    {
        get;
        private set;
    }

    // events
    public event Action<Vector3> Spawned;
    /// <summary>
    /// Raised by SetRank, and with rank 1 when the local ball is initialized.
    /// </summary>
    public event Action<int> RankChanged;
    /// <summary>
    /// Raised with TotalScore by InitializeThePlayer and SetTotalScore; InitializeOpponentData
    /// zeroes the score without raising it.
    /// </summary>
    public event Action<int> ScoreChanged;
    /// <summary>
    /// Raised at the end of each StopMoving call that passes its early-return checks, whether the
    /// stop is forced or not.
    /// </summary>
    public event Action Stopped;
    /// <summary>
    /// First action of OnReachHole, before any hole time or effect is computed.
    /// </summary>
    public event Action BeginHoleReached;
    /// <summary>
    /// Raised last in UpdateHoleCounter, after the counter and the hole start time have been
    /// updated.
    /// </summary>
    public event Action EndHoleReached;
    /// <summary>
    /// Raised by OnShoot and by OnShootFromNetwork; the network path raises it only when IsPlaying
    /// is true.
    /// </summary>
    public event Action Shot;

    // misc
    private bool lastHoleCompleted;

    /// <summary>
    /// True from OnReachHole until ResetLastHoleCompleted or either initializer clears it.
    /// </summary>
    public bool LastHoleCompleted
    {
        get
        {
            return lastHoleCompleted;
        }
    }

    /// <summary>
    /// Match time, in GetMatchTime units, at which the current hole started. It is multiplied by
    /// 0.001 to give seconds, and standard games subtract it from the time the hole was reached.
    /// </summary>
    private float matchTimeFromStartHole;
    /// <summary>
    /// Seconds. In rush games it is overwritten with the absolute match time at holing; in standard
    /// games each hole adds its own duration, e.g. a hole started at 12000 and finished at 45000
    /// adds 33.
    /// </summary>
    public float HoleInTime;
    public LayerMask GroundLayer;
    /// <summary>
    /// Layers hit by the downward ray from 100 units above the spawn point in MoveToSpawnPoint.
    /// </summary>
    public LayerMask GodRayMask;
    [Header(" ")]
    public PlayerUiObject uiObjects;
    
    // private
    private int currentPoints;
    private int shotsCount;
    /// <summary>
    /// Ball position when the last local or bot shot was taken in OnShoot; respawns return here.
    /// Network shots do not update it.
    /// </summary>
    private Vector3 lastSavedPos;
    /// <summary>
    /// Time.time of the last position broadcast, compared with SEND_POSITION_RATE in
    /// UpdateSendMovement.
    /// </summary>
    private float sendPositionTimer;
    /// <summary>
    /// Fetched again from trailsContainer on initialization and on opponent spawns. Teleports clear
    /// and hide it, so no streak is drawn across the jump.
    /// </summary>
    public TrailRenderer trailRenderer;
    public GameObject trailsContainer;
    private ShotTrajectoryHandler shotTrajectoryHandler;
    private ShotTrajectoryPreviewParabolic shotTrajectoryPreviewParabolic;
    /// <summary>
    /// Non-null while RespawnCoroutine runs, which keeps a second respawn from starting.
    /// InitializeThePlayer and OnQuit stop it.
    /// </summary>
    private Coroutine respawnRoutine;
    /// <summary>
    /// Handle of the aerial-camera coroutine started when the local ball holes. It is stopped when
    /// a new hole is assigned or the ending hole is reached.
    /// </summary>
    private Coroutine OnReachHoleDelayedCoroutine;

    /// <summary>
    /// Countdown in seconds for a deferred teleport run by Update. Zero or -1 means nothing is
    /// pending, and MoveInstantly, OnShoot and RespawnToPosition cancel it with -1.
    /// </summary>
    private float moveAfterTime;
    private Vector3 posToMoveAfter;
    public bool FirstTime { get; set; }
    public ShadowManager ShadowManager { get; private set; }

    /// <summary>
    /// Path length to the goal along the hole's AI graph, written by ActOnPathOnStop. It is set to
    /// infinity on initialization and after holing.
    /// </summary>
    public float DistanceFromGoal;
    public Vector3 PositionOnGraph = Vector3.zero;
    public bool hasReachHoleDelayed;
    public ClubStatHandler PlayerClubStatHandler;

    [SerializeField]
    private UnityEngine.Rigidbody ballRigidbody;
    [SerializeField]
    private Transform ballContainer;
    [SerializeField]
    private Transform shotCursorContainer;
    [SerializeField]
    private MeshRenderer BallMesh;

    // Bot Specific
    private MonkeyAgent monkeyAgent;

    [Header("Shoot parameter")]
    public float PowMultiplier = 34.2f;
    /// <summary>
    /// How far ahead of the ball, along the shot direction, CalculateShotSlope samples the ground.
    /// </summary>
    public float ShotAngleCalcDistance = 0.1f;

    /// <summary>
    /// Direction passed to Spawned handlers. It is taken from the spawn point's forward when a hole
    /// is assigned and from the camera's forward at each local shot.
    /// </summary>
    private Vector3 lastLookDirection;

    /// <summary>
    /// When false, ResetTrails and RespawnToPosition do not turn the trail back on; only
    /// SetGraphicElementsEnabled changes it.
    /// </summary>
    private bool isPlayerVisible = true;

    /// <summary>
    /// Starts at 6 until SetRank assigns a real rank.
    /// </summary>
    public int CurrentRank = 6;
    #region public functions

    /// <summary>
    /// Caches child components; passing true lets the trajectory previews be found while they are
    /// inactive. BallRadius is the child SphereCollider's radius value, without transform scale.
    /// Components on ballRigidbody are fetched later, in Start.
    /// </summary>
    private void Awake()
    {
        shotTrajectoryHandler = GetComponentInChildren<ShotTrajectoryHandler>(true);
        shotTrajectoryPreviewParabolic = GetComponentInChildren<ShotTrajectoryPreviewParabolic>(true);
        BallPowerHandler = GetComponentInChildren<BallPowerHandler>(true);
        ShadowManager = GetComponentInChildren<ShadowManager>(true);
        PlayerClubStatHandler = GetComponentInChildren<ClubStatHandler>();
        
        BallRadius = GetComponentInChildren<SphereCollider>().radius;
        
        monkeyAgent = GetComponent<MonkeyAgent>();

        CheckBallStuck = GetComponent<CheckBallStuck>();
    }
    public float BallRadius { get; private set; }

    /// <summary>
    /// Unsubscribing before subscribing leaves a single handler even if InitializeThePlayer already
    /// subscribed. At this point playerType still holds its default value, Player, unless an
    /// initializer ran first, so IsPlayer depends only on whether the MonkeyAgent is enabled.
    /// </summary>
    private void Start()
    {
        ballCollision = ballRigidbody.GetComponent<BallCollision>();
        ballPhysics = ballRigidbody.GetComponent<BallPhysics>();
        if (IsPlayer() && StageManager.Instance != null)
        {
            StageManager.Instance.CurrentHoleAssigned -= OnStageManager_CurrentHoleAssigned;
            StageManager.Instance.CurrentHoleAssigned += OnStageManager_CurrentHoleAssigned;
        }
        ResetAll();
    }

    /// <summary>
    /// Runs a pending deferred teleport. Setting -1 first keeps it from firing again, e.g.
    /// MoveInstantlyAfter(pos, 0.5f) teleports on the first frame where the summed deltaTime
    /// reaches 0.5.
    /// </summary>
    private void Update()
    {
        if (moveAfterTime > 0)
        {
            moveAfterTime -= Time.deltaTime;
            if (moveAfterTime <= 0)
            {
                moveAfterTime = -1;
                MoveInstantly(posToMoveAfter);
            }
        }

        // Freezes a local or bot ball that has slowed below the IsMoving thresholds while
        // grounded. The useGravity check skips balls that are already stopped, because StopMoving
        // turns gravity off. StopMoving may still refuse on steep slopes or in magnet or moving
        // areas, so the check repeats each frame.
        if (IsPlayerOrBot() && !IsMoving() && ballCollision.IsOnGround && ballRigidbody.useGravity && !IsRespawning)
        {
            StopMoving(forceGround: true);
        }

        if (IsMoving())
        {
            UpdateSendMovement();
        }

        // In rush games a ball that is already in the hole stops updating its ranking; in every
        // other state it updates each frame.
        if (GameManager.Instance)
        {
            bool shouldUpdateRanking = false;
            if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingRush)
            {
                shouldUpdateRanking = !IsInHole;
            }
            else
            {
                shouldUpdateRanking = true;
            }

            if (shouldUpdateRanking)
            {
                UpdateRanking();
            }
        }
    }

    /// <summary>
    /// Bots read a separate tuning asset. The choice is made on each access because IsBot changes
    /// when the MonkeyAgent is enabled or disabled.
    /// </summary>
    private GameConstantsSO gameConstantsSO
    {
        get
        {
            if (IsBot())
            {
                return GameConstants.Instance.GameConstantsSOForMonkeys;
            }
            else
            {
                return GameConstants.Instance.GameConstantsSO;
            }
        }
    }

    /// <summary>
    /// Removes the hole-assigned handler so StageManager no longer calls into this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        if (StageManager.Instance != null)
        {
            StageManager.Instance.CurrentHoleAssigned -= OnStageManager_CurrentHoleAssigned;
        }
    }

    /// <summary>
    /// Opponents and bots get both previews disabled whatever type is passed; only the local player
    /// sees one.
    /// </summary>
    public void SetShotTrajectory(ShotTrajectoryType type)
    {
        if (!IsPlayer())
        {
            shotTrajectoryHandler.gameObject.SetActive(false);
            shotTrajectoryPreviewParabolic.gameObject.SetActive(false);
            return;
        }
        switch (type)
        {
            case ShotTrajectoryType.Simple:
                shotTrajectoryHandler.gameObject.SetActive(true);
                shotTrajectoryPreviewParabolic.gameObject.SetActive(false);
                break;
            case ShotTrajectoryType.Parabolic:
                shotTrajectoryHandler.gameObject.SetActive(false);
                shotTrajectoryPreviewParabolic.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Resets per-match state for the local ball and raises score 0 and rank 1.
    /// SetGraphicElementsEnabled uses ballCollision and trailRenderer, so this must run after Start
    /// and with a trail assigned. A failure while setting the ball texture's mip bias, read from
    /// config with a default of 0, is logged rather than thrown.
    /// </summary>
    public void InitializeThePlayer(uint id, string userId)
    {
        IsPlaying = true;
        ID = id;
        UserId = userId;
        longUserId = PlayerData.Instance.CoreDetails.Id;
        playerType = PlayerTypes.Player;
        holeCounter = 0;
        matchTimeFromStartHole = 0f;
        lastHoleCompleted = false;
        HoleInTime = 0f;
        DistanceFromGoal = float.PositiveInfinity;

        IsRespawning = false;

        if (respawnRoutine != null)
        {
            StopCoroutine(respawnRoutine);
            respawnRoutine = null;
        }

        if (IsPlayer())
            CheckBallStuck.enabled = true;

        shotsCount = 0;
        TotalScore = 0;
        if (ScoreChanged != null) ScoreChanged.Invoke(TotalScore);

        if (RankChanged != null) RankChanged.Invoke(1);

        if (IsPlayer() && StageManager.Instance != null)
        {
            StageManager.Instance.CurrentHoleAssigned -= OnStageManager_CurrentHoleAssigned;
            StageManager.Instance.CurrentHoleAssigned += OnStageManager_CurrentHoleAssigned;
        }

        TrailRenderer tmpRenderer = trailsContainer.GetComponentInChildren<TrailRenderer>();
        if (tmpRenderer != null)
        {
            trailRenderer = tmpRenderer;
        }
            

        SetGraphicElementsEnabled(true);

        try
        {
            BallMesh.materials[0].mainTexture.mipMapBias = ConfigurationManager.Instance.GeneralConfigs.GetFloatValue("BallMipmapLevelIngame", 0);
            Debug.Log("Setting mipmap level of ball to --> " + BallMesh.materials[0].mainTexture.mipMapBias);
        }

        catch (Exception e)
        {
            Debug.LogError("could not set mipmap bias " + e);
        }
    }

    /// <summary>
    /// Unlike the other places that raise Spawned, this one has no null check, so at least one
    /// handler must be attached.
    /// </summary>
    public void InvokeSpawnedEvent()
    {
        Spawned(lastLookDirection);
    }

    /// <summary>
    /// Sets up a remote ball: it activates the GameObject, hides the shot cursor and raises no
    /// score or rank events. With resetHoleCounter false, the existing hole counter is kept.
    /// </summary>
    public void InitializeOpponentData(uint id, string nickname, bool resetHoleCounter, string longUserId = "")
    {
        this.longUserId = longUserId;
        IsPlaying = true;
        ID = id;
        Nickname = nickname;
        playerType = PlayerTypes.Opponent;
        gameObject.SetActive(true);

        matchTimeFromStartHole = 0f;
        lastHoleCompleted = false;

        shotsCount = 0;
        TotalScore = 0;

        if (resetHoleCounter)
        {
            holeCounter = 0;
        }

        TrailRenderer tmpRenderer = trailsContainer.GetComponentInChildren<TrailRenderer>();
        if (tmpRenderer != null)
        {
            trailRenderer = tmpRenderer;
        }

        shotCursorContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only disables the bot AI, and does nothing when no GameManager exists.
    /// </summary>
    public void ResetAll()
    {
        if (GameManager.Instance) DisableBotAI();
    }

    /// <summary>
    /// On a successful assignment, the spawn point's forward becomes the look direction for later
    /// Spawned events. Any pending aerial-camera coroutine is cancelled whether or not the
    /// assignment succeeded.
    /// </summary>
    private void OnStageManager_CurrentHoleAssigned(bool success)
    {
        if (success && CurrentHole != null)
        {
            SpawnPoint sp = CurrentHole.GetSpawnPoint(StartPositionID);
            lastLookDirection = sp.transform.forward;
        }

        if (OnReachHoleDelayedCoroutine != null)
        {
            StopCoroutine(OnReachHoleDelayedCoroutine);
            OnReachHoleDelayedCoroutine = null;
        }
    }

    /// <summary>
    /// A kinematic ball never counts as moving. On a slope (angle above 0) speeds of 0.1 or more
    /// count as moving, on flat ground 0.45 or more; e.g. 0.3 units/s counts as moving on a slope
    /// but stopped on flat ground.
    /// </summary>
    public bool IsMoving()
    {
        bool kinematic = ballRigidbody.isKinematic;
        bool speedMeet = false;
        if (ballCollision.SlopeAngle > 0)
        {
            speedMeet = ballRigidbody.velocity.magnitude >= 0.1f;
        }
        else
        {
            speedMeet = ballRigidbody.velocity.magnitude >= 0.45f;
        }

        return kinematic == false && speedMeet == true;
    }


    /// <summary>
    /// True only in rush games, when the ball is grounded, no faster than the rush tap threshold,
    /// not rising (vertical velocity 0 or below) and on flat ground; every other case returns
    /// false.
    /// </summary>
    public bool SpeedCheckForStopForGartenor()
    {
        if (!IsOnGround)
        {
            return false;
        }
        if (GameManager.Instance != null && GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingRush)
        {
            if (ballRigidbody.velocity.magnitude <= gameConstantsSO.SpeedThresholdForInputEnableOnTapInRush)
            {
                if (ballRigidbody.velocity.y <= 0)
                {
                    if (SlopeAngle <= 0 && IsOnGround)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unless forceStop is set, it refuses on slopes steeper than MaxSlopeForRolling (except while
    /// respawning), inside moving areas and while magnetized. With forceGround, a 0.1-radius sphere
    /// cast of length BallRadius against the Ground layer puts the centre one radius along the hit
    /// normal; e.g. radius 0.2 over flat ground at y 0 gives y 0.2.
    /// </summary>
    public void StopMoving(bool forceStop = false, bool forceGround = true)
    {
        if (!forceStop)
        {
            if (SlopeAngle > gameConstantsSO.MaxSlopeForRolling && !IsRespawning)
            {
                return;
            }

            if (isInMovingArea)
            {
                return;
            }

            if (IsMagnetized)
            {
                return;
            }
        }

        if (forceGround)
        {
            Rigidbody rigidbody = BallRigidbody;

            RaycastHit hit;
            Ray ray = new Ray(rigidbody.transform.position, Vector3.down);
            bool didhit = Physics.SphereCast(ray, 0.1f, out hit, BallRadius, LayerMask.GetMask("Ground"), QueryTriggerInteraction.Ignore);

            if (didhit)
            {
                Vector3 hitNormal = hit.normal * BallRadius;
                Vector3 pos = hit.point + hitNormal;
                rigidbody.transform.position = pos;
            }
        }

        // Reported only for local or bot balls that were still under gravity, meaning they had
        // been moving, and not magnetized. The position is encoded as x_y_z with two decimals
        // each, e.g. 1.50_0.20_-3.00.
        if (IsPlayerOrBot() && ballRigidbody.useGravity && !isMagnetized)
        {
            // arrestamento
            string pos = string.Empty;
            pos += ballRigidbody.transform.position.x.ToString("F2") + "_";
            pos += ballRigidbody.transform.position.y.ToString("F2") + "_";
            pos += ballRigidbody.transform.position.z.ToString("F2");

            // send event to the others players
            OnStopMoving.Send(ID.ToString(), pos);
        }

        // Freezes the ball fully. Angular velocity is cleared through BallPhysics, which holds the
        // spin.
        ballRigidbody.useGravity = false;
        ballRigidbody.isKinematic = true;
        ballRigidbody.velocity = Vector3.zero;
        ballPhysics.AngularVelocity = Vector3.zero;

        if (Stopped != null) Stopped.Invoke();
        
        if (IsPlayer() && CameraPlanesManager.Instance)
            CameraPlanesManager.Instance.OnStopMoving();
    }

    /// <summary>
    /// Applies a remote update. For an opponent not in the hole, a drift of at least SNAP_DISTANCE
    /// from the reported position teleports the ball there; e.g. 2 units off snaps, 1 unit off
    /// keeps the simulated position. The reported velocity is then applied only while IsPlaying.
    /// </summary>
    public void Move(Vector3 velocity, Vector3 position, float rtt = -1)
    {
        float distance = (Vector3.Distance(position, ballRigidbody.position));
        if (!IsPlayerOrBot() && !IsInHole && distance >= SNAP_DISTANCE)
        {
            MoveInstantly(position, false);
        }

        if (!IsPlaying)
        {
            return;
        }

        ballRigidbody.isKinematic = false;
        ballRigidbody.useGravity = true;
        ballRigidbody.velocity = velocity;
    }

    /// <summary>
    /// Update performs the teleport once the time has run out; a second call replaces any pending
    /// one.
    /// </summary>
    public void MoveInstantlyAfter(Vector3 position, float time)
    {
        posToMoveAfter = position;
        moveAfterTime = time;
    }

    /// <summary>
    /// Hides the trail so the jump leaves no streak; later shots or ResetTrails turn it back on.
    /// StopMoving runs with ground snapping, so the ball lands on the surface below the given point
    /// when one is within a radius.
    /// </summary>
    public void MoveInstantly(Vector3 position, bool forceStop = false)
    {
        if (trailRenderer != null)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = false;
            trailRenderer.gameObject.SetActive(false);
        }
        moveAfterTime = -1;
        ballRigidbody.transform.position = position;
        StopMoving(forceStop);
    }

    /// <summary>
    /// Negative indexes are clamped, e.g. -1 becomes 0.
    /// </summary>
    public void SetStartPosition(int spawnPointIndex)
    {
        StartPositionID = spawnPointIndex;
        if(StartPositionID < 0) {
            StartPositionID = 0;
        }
    }

    public void ResetLastHoleCompleted()
    {
        lastHoleCompleted = false;
    }


    public bool IsOpponent()
    {
        return playerType == PlayerTypes.Opponent;
    }

    /// <summary>
    /// True only for the local human: Player type with no enabled MonkeyAgent.
    /// </summary>
    public bool IsPlayer()
    {
        return playerType == PlayerTypes.Player && !IsBot();
    }

    /// <summary>
    /// An enabled MonkeyAgent alone is enough, so a ball set up as an opponent still counts here
    /// once its bot AI is on.
    /// </summary>
    public bool IsPlayerOrBot()
    {
        return playerType == PlayerTypes.Player || IsBot();
    }

    public bool IsBot()
    {
        return monkeyAgent != null && monkeyAgent.enabled;
    }

    /// <summary>
    /// Does nothing without a current hole or spawn point. Otherwise it clears the hole, magnet and
    /// moving-area state and drops a ray from 100 units above the spawn point. The collider is off
    /// while the ball is placed one radius above the hit; e.g. a hit at y 2.03 with radius 0.1 puts
    /// the ball at y 2.13.
    /// </summary>
    public void MoveToSpawnPoint()
    {
        SpawnPoint spawnPoint = null;
        if (CurrentHole != null)
        {
            spawnPoint = CurrentHole.GetSpawnPoint(StartPositionID);
        }

        if (spawnPoint == null)
        {
            return;
        }

        ShadowManager.Enable();
        hasReachHoleDelayed = false;
        
        isMagnetized = false;
        isInMovingArea = false;
        IsInHole = false;
        ballContainer.gameObject.SetActive(true);
        ballContainer.eulerAngles = Vector3.zero;

        var sCollider = GetComponentInChildren<SphereCollider>();
        sCollider.enabled = false;
        Vector3 newBallPos = new Vector3(0, sCollider.radius, 0);

        Vector3 somethingUpThere = new Vector3(0, 100, 0);

        RaycastHit hit;
        Ray ray = new Ray(spawnPoint.transform.position + somethingUpThere, Vector3.down);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, GodRayMask, QueryTriggerInteraction.Ignore))
        {
            ballRigidbody.transform.position = hit.point + newBallPos;
        }
        else
        {
            Debug.LogError("God Raycast FAILED!");
            // use previous mechanism but hoping for the game not to crash
            ballRigidbody.transform.position = spawnPoint.transform.position + newBallPos;
        }

        sCollider.enabled = true;

        ballRigidbody.velocity = Vector3.zero;
        if (Spawned != null)
        {
            Spawned(lastLookDirection);
        }

        // tell the camera
        if (IsPlayerOrBot())
        {
            // Only the local player's camera is snapped to the new position and put back in
            // gameplay state.
            if (IsPlayer())
            {
                Manager<CameraManager>.Instance.GameCamera.CameraPosition.SnapInstantly = true;
                Manager<CameraManager>.Instance.SetGameCameraState(CameraManager.GameplaycameraState.Gameplay);
            }
        }
        else
        {
            TrailRenderer tmpRenderer = trailsContainer.GetComponentInChildren<TrailRenderer>();
            if (tmpRenderer != null)
            {
                trailRenderer = tmpRenderer;
            }
        }

        // A non-forced stop with ground snapping. The trail is turned back on 0.01 s later through
        // ResetTrails, after the teleport has taken effect.
        StopMoving();
        Invoke("ResetTrails", 0.01f);
    }


    /// <summary>
    /// Called by name through Invoke, so renaming this method silently breaks the delayed trail
    /// reset.
    /// </summary>
    private void ResetTrails()
    {
        if (trailRenderer != null && isPlayerVisible)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = true;
            trailRenderer.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called from Update only while the ball moves. The timestamp is sent in whole milliseconds of
    /// Time.time, e.g. 12.3456 s is sent as 12346.
    /// </summary>
    private void UpdateSendMovement()
    {
        if (!IsPlaying)
        {
            return;
        }

        if (IsInHole)
        {
            return;
        }

        if (IsPlayerOrBot())
        {
            if (Time.time - sendPositionTimer > SEND_POSITION_RATE)
            {
                sendPositionTimer = Time.time;
                int timeSent = Mathf.RoundToInt(sendPositionTimer * 1000);
                OnMove.Send(ID, ballRigidbody.transform.position, ballRigidbody.velocity, timeSent);
            }
        }

    }
    
    /// <summary>
    /// Without a GameManager it returns after the event, flag and shadow steps, leaving IsInHole
    /// false and the ball visible. Rush games store the absolute match time at holing; standard
    /// games add this hole's duration. Effects, sounds, flyers and the network message follow, and
    /// the ball is hidden last.
    /// </summary>
    public void OnReachHole()
    {
        if (BeginHoleReached != null) BeginHoleReached();

        lastHoleCompleted = true;

        if (this.ShadowManager != null) this.ShadowManager.Disable();

        if (!GameManager.Instance)
        {
            return;
        }

        if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingRush)
        {
            HoleInTime = GameManager.Instance.GetMatchTime() * 0.001f;
        }
        else if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingStandard)
        {
            float newTimeInHole = (GameManager.Instance.GetMatchTime() - matchTimeFromStartHole) * 0.001f;
            HoleInTime += newTimeInHole;
        }

        if (IsPlayer())
        {
            GolfAnalytics.Instance.OnHoleReached();
        }

        // Remote balls in rush games use the hole one id below holeCounter; all other cases use
        // the current hole. Lucky-shot games get no hole effect.
        Hole hole = null;
        if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.rush && !IsPlayerOrBot())
        {
            hole = PrevHole;
        }
        else
        {
            hole = CurrentHole;
        }
        if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingLuckyShot)
        {
            hole = null;
        }
        if (hole != null)
        {
            List<CustomizationItemData> holeFXcustomItems = null;
            try
            {
                // The local player's equipped hole effect comes from the player's customization;
                // an opponent's comes from the opponent manager list at index ID. The first
                // equipped item is shown unless Optimized is set, and any exception is only
                // logged.
                if (IsPlayer())
                {
                    holeFXcustomItems = Manager<PlayerCustomizationDataManager>.Get().GetCustomizationHandlerForSlot(CustomizationItemData.EquippedSetMode.MODE_CLASSIC).GetEquippedItemsOfType(CustomizationConfigurationTypeStepCell.UI_ANIMATION__HOLE_FX);
                }
                else
                {
                    holeFXcustomItems = Manager<GolfOpponentsCustomizationManager>.Get().opponentCustomizationManagers[(int)ID].GetCustomizationHandlerForSlot(CustomizationItemData.EquippedSetMode.MODE_CLASSIC).GetEquippedItemsOfType(CustomizationConfigurationTypeStepCell.UI_ANIMATION__HOLE_FX);
                }

                if (!Optimized && holeFXcustomItems != null && holeFXcustomItems.Count > 0)
                {
                    // add hole fx VFX
                    EffectsManager.Instance.AddEffect(holeFXcustomItems[0].OtherModel.apparence, hole.GetHolePos(), 1f,
                        holeFXcustomItems[0].OtherModel.duration, true);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("problem with Hole Effect " + e);
            }
        }

        // Exactly one shot plays the hole-in-one sound; other counts play the normal hole sound.
        // The local player hears a 2D sound, while others get a 3D sound at the hole's transform.
        var holeSoundVolume = IsPlayer() ? 0.9f : 1f;
        if (ShotsCount == 1)
        {
            if (IsPlayer())
            {
                if (GameAudioManager.Instance)
                {
                    GameAudioManager.Instance.PlaySound("hole_in_one");
                }
            }
            else
            {
                if (AudioRequestsManager.Instance != null && CurrentHole != null)
                {
                    AudioRequestsManager.Instance.Request3DSound(CurrentHole.GetHoleTrans(), "hole_in_one", volume: holeSoundVolume);
                }
            }
        }
        else
        {
            if (IsPlayer())
            {
                GameAudioManager.Instance.PlaySound("hole_in", holeSoundVolume);
            }
            else
            {
                if (AudioRequestsManager.Instance != null && CurrentHole != null)
                {
                    AudioRequestsManager.Instance.Request3DSound(CurrentHole.GetHoleTrans(), "hole_in", volume: holeSoundVolume);
                }
            }
        }

        // Tutorial games always show the rush score flyer. Otherwise a hole in one shows its own
        // flyer, rush games show the rush flyer, and standard games also show the classic score
        // flyer.
        if (IsPlayer())
        {

            if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingTutorial)
            {
                Manager<UIFlyersRequestsManager>.Instance.RequestInGameFlyerShow<UIFlyerScoreRush>();
            }
            else
            {

                if (shotsCount == 1)
                {
                    Manager<UIFlyersRequestsManager>.Instance.RequestInGameFlyerShow<UIFlyerHoleInOne>();
                }
                else if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingRush)
                {
                    Manager<UIFlyersRequestsManager>.Instance.RequestInGameFlyerShow<UIFlyerScoreRush>();
                }

                if (GameManager.Instance.CurrentGameState == GameState.GameStateTypes.PlayingStandard)
                {
                    Manager<UIFlyersRequestsManager>.Instance.RequestInGameFlyerShow<UIFlyerScoreClassic>();
                }
            }

            // Only the local player schedules the aerial camera switch; a new hole assignment or
            // reaching the ending hole cancels it.
            OnReachHoleDelayedCoroutine = StartCoroutine(OnReachHoleDelayed());
        }

        if (IsPlayerOrBot())
        {
            if (CurrentHole != null)
            {
                OnHoleCompleted.Send(ID, currentPoints, CurrentHole.Id);
            }
        }

        // để stop hẳn
        IsInHole = true;
        DistanceFromGoal = Mathf.Infinity;
        ballContainer.gameObject.SetActive(false);
        if (trailRenderer != null)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = false;
            trailRenderer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits GoToAirAfterHole_WaitTime seconds, then switches to the aerial camera and clears its
    /// own handle.
    /// </summary>
    IEnumerator OnReachHoleDelayed()
    {
        yield return new WaitForSeconds(gameConstantsSO.GoToAirAfterHole_WaitTime);

        // Let the user see the animation of the ball if the hole
        Manager<CameraManager>.Instance.SetGameCameraState(CameraManager.GameplaycameraState.Aereal);

        if (OnReachHoleDelayedCoroutine != null)
        {
            StopCoroutine(OnReachHoleDelayedCoroutine);
            OnReachHoleDelayedCoroutine = null;
        }
    }

    /// <summary>
    /// Requires GameManager.Instance, since it has no null check. Moving from counter 0 to 1 makes
    /// CurrentHole the hole with id 1 and PrevHole the hole with id 0, zeroes the shot count and
    /// records the start time for standard hole timing.
    /// </summary>
    public void UpdateHoleCounter()
    {
        holeCounter++;
        ResetShotsCount();
        matchTimeFromStartHole = GameManager.Instance.GetMatchTime();
        if (EndHoleReached != null) EndHoleReached.Invoke();
    }

    /// <summary>
    /// Turning the magnet on hands the ball back to physics with gravity; turning it off only
    /// clears the flag and leaves the rigidbody state as it is.
    /// </summary>
    public void SetIsMagnetized(bool magnetized)
    {
        isMagnetized = magnetized;
        if (magnetized)
        {
            ballRigidbody.useGravity = true;
            ballRigidbody.isKinematic = false;
        }
    }

    /// <summary>
    /// Same pattern as SetIsMagnetized, for moving-object areas.
    /// </summary>
    public void SetIsInMovingObjArea(bool inMovingArea)
    {
        isInMovingArea = inMovingArea;
        if (inMovingArea)
        {
            ballRigidbody.useGravity = true;
            ballRigidbody.isKinematic = false;
        }
    }

    /// <summary>
    /// Balls other than the local player subscribe to hole assignments here, unsubscribing first so
    /// only one handler stays. Only local and bot balls are then stopped, non-forced with ground
    /// snapping, and the local player also cancels the pending aerial camera.
    /// </summary>
    public void OnReachEndingHole()
    {
        if (!IsPlayer() && StageManager.Instance != null)
        {
            StageManager.Instance.CurrentHoleAssigned -= OnStageManager_CurrentHoleAssigned;
            StageManager.Instance.CurrentHoleAssigned += OnStageManager_CurrentHoleAssigned;
        }

        if (!IsPlayerOrBot())
        {
            return;
        }

        StopMoving(false, true);

        if (IsPlayer() && OnReachHoleDelayedCoroutine != null)
        {
            StopCoroutine(OnReachHoleDelayedCoroutine);
            OnReachHoleDelayedCoroutine = null;
        }
    }

    /// <summary>
    /// Overwrites the score and always raises ScoreChanged, even when the value is unchanged.
    /// </summary>
    public void SetTotalScore(int points)
    {
        TotalScore = points;
        if (ScoreChanged != null) ScoreChanged.Invoke(TotalScore);
    }

    #endregion

    #region private functions

    /// <summary>
    /// Casts 0.5 units down under the ball. On a tilted surface it samples the ground
    /// ShotAngleCalcDistance ahead (down 1 unit, or up 1 unit when that point is buried) and
    /// returns the unit vector between the two hits. For example, a point 0.1 ahead and 0.02 higher
    /// tilts the shot up about 11 degrees. Flat ground or a miss returns dir unchanged.
    /// </summary>
    public Vector3 CalculateShotSlope(Vector3 dir)
    {
        RaycastHit hit;
        float ray_angle = 0.0f;
        Vector3 resultDir = dir;
        Vector3 originalPoint = Vector3.zero;
        Vector3 adjacentPoint = Vector3.zero;
        if (Physics.Raycast(ballRigidbody.position, Vector3.down, out hit, 0.5f))
        {
            ray_angle = Vector3.Angle(Vector3.up, hit.normal);
            originalPoint = hit.point;
        }

        float calcDistance = ShotAngleCalcDistance;
        if (ray_angle > 0)
        {
            if (Physics.Raycast(ballRigidbody.position + dir * calcDistance, Vector3.down, out hit, 1f))
            {
                adjacentPoint = hit.point;
            }
            else if (Physics.Raycast(ballRigidbody.position + dir * calcDistance, Vector3.up, out hit, 1f))
            {
                adjacentPoint = hit.point;
            }

            if (adjacentPoint != Vector3.zero)
            {
                resultDir = (adjacentPoint - originalPoint).normalized;
                Debug.DrawLine(originalPoint, adjacentPoint, Color.blue);
            }
        }
        return resultDir;
    }

    /// <summary>
    /// With a GameManager it also needs no countdown running and input enabled; without one, as
    /// when visiting the course, only the ball's own state counts.
    /// </summary>
    public bool CanShoot()
    {
        if (GameManager.Instance)
        {
            return !IsRespawning && !IsMoving() && !IsInHole && !IsMagnetized && !isInMovingArea && !GameManager.Instance.IsInCountDown && Manager<InputsManager>.Instance.IsInputEnable;
        }
        else
        {
            // this is the case when visiting the course
            return !IsRespawning && !IsMoving() && !IsInHole && !IsMagnetized && !isInMovingArea;
        }
    }

    /// <summary>
    /// Bot version: the input check is replaced by a check that the sudden-death timer has not
    /// ended.
    /// </summary>
    public bool BotCanShoot()
    {
        if (GameManager.Instance)
        {
            return !IsRespawning && !IsMoving() && !IsInHole && !IsMagnetized && !isInMovingArea && !GameManager.Instance.IsInCountDown && !GameManager.Instance.SuddenDeathTimerEnded;
        }
        else
        {
            return !IsRespawning && !IsMoving() && !IsInHole && !IsMagnetized && !isInMovingArea;
        }
    }

    /// <summary>
    /// Club stat indexes are logged 1-based, so a missing stat shows as 0. Hit sounds: sand always
    /// plays sand_hit; otherwise power below 0.4 plays green, 0.4 up to 0.8 yellow, 0.8 to 1 red,
    /// and above 1 plays nothing. Local players then take power and direction from InputBall, bots
    /// from the arguments.
    /// </summary>
    public void OnShoot(float shotPower, Vector3 shotDirection)
    {
        int powerClubID = PlayerClubStatHandler.IndexOf(ClubStatType.Power) + 1;
        int accClubID = PlayerClubStatHandler.IndexOf(ClubStatType.Accuracy) + 1;
        int helpClubID = PlayerClubStatHandler.IndexOf(ClubStatType.Guideline) + 1;
        if (IsPlayer())
        {
            Debug.LogWarning("<color=yellow>CLUB => </color>Pow: + " + powerClubID
                         + ", Acc: " + accClubID
                         + ", Guid: " + helpClubID);
        }

        if (IsPlayer())
        {
            Debug.LogWarning("<color=yellow>SHOOT => </color>Pow: + " + shotPower
                   + ", Dir: " + shotDirection
                   + " (Mag: " + shotDirection.sqrMagnitude + ")"
                   );
        }

        if (Shot != null) Shot();

        if (AudioRequestsManager.Instance)
        {
            var hitSoundVolume = IsPlayer() ? 1f : 0.6f;
            if (AudioRequestsManager.Instance != null)
            {
                if (IsOnSand)
                {
                    AudioRequestsManager.Instance.Request3DSound(BallRigidbody.transform, "sand_hit", volume: hitSoundVolume);
                }
                else if (shotPower < 0.4f)
                {
                    AudioRequestsManager.Instance.Request3DSound(BallRigidbody.transform, "hit_green", volume: hitSoundVolume);
                }
                else if (shotPower >= 0.4f && shotPower < 0.8f)
                {
                    AudioRequestsManager.Instance.Request3DSound(BallRigidbody.transform, "hit_yellow", volume: hitSoundVolume);
                }
                else if (shotPower >= 0.8f && shotPower <= 1f)
                {
                    AudioRequestsManager.Instance.Request3DSound(BallRigidbody.transform, "hit_red", volume: hitSoundVolume);
                }
            }
        }

        moveAfterTime = -1;
        if (Manager<CameraManager>.Instance)
            lastLookDirection = Manager<CameraManager>.Instance.CameraContainer.forward;

        startShootTime = Time.time;

        // On grass the direction follows the ground slope; the local player's is written back into
        // InputBall, since the velocity is computed from there below.
        if (IsOnGrass)
        {
            if (IsPlayer())
            {
                Manager<InputsManager>.Instance.InputBall.CurrentDirection = CalculateShotSlope(shotDirection);
            }
            else if (IsBot())
            {
                shotDirection = CalculateShotSlope(shotDirection);
            }
        }
        else // if you are not one grass than make the ball press into the ground
        {
            if (IsPlayer())
            {
                Manager<InputsManager>.Instance.InputBall.CurrentDirection = shotDirection;
                // Off grass the local ball gets spin about an axis perpendicular to the aim,
                // scaled by power; e.g. aim and ball forward both (0,0,1) give (0,0,10) crossed
                // with up, (-10,0,0), and at power 0.5 that is (-5,0,0).
                ballPhysics.AngularVelocity = Vector3.Cross((shotDirection + ballRigidbody.transform.forward).normalized * 10, Vector3.up) * shotPower;
            }
        }
        shotsCount++;

        isMagnetized = false;
        isInMovingArea = false;
        Vector3 velocity = Vector3.zero;

        // Bots use the shotPower argument directly. The local player uses InputBall's current
        // power and the accuracy-helped direction, so the shotPower argument only picks the sound
        // for them.
        if (IsBot())
        {
            velocity = GetInitialVelocity(shotPower, shotDirection);
        }
        else if (IsPlayer())
        {
            float sPower = Manager<InputsManager>.Instance.InputBall.CurrentShootPower;
            Vector3 shotDirectionHelped = ComputeDirectionBasedOnAccuracy(Manager<InputsManager>.Instance.InputBall.CurrentDirection);
            velocity = GetInitialVelocity(sPower, shotDirectionHelped);
        }

        Vector3 torque = Vector3.zero;
        ballRigidbody.isKinematic = false;
        ballRigidbody.useGravity = true;
        ballRigidbody.velocity = velocity;
        ballRigidbody.AddTorque(torque, ForceMode.Impulse);

        if (trailRenderer != null)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = true;
            trailRenderer.gameObject.SetActive(true);
        }

        // Recorded in the same frame the velocity is set, before physics has moved the ball, so it
        // holds the shot's starting point used by respawns.
        lastSavedPos = BallRigidbody.transform.position;
        if (IsPlayer())
        {
            Debug.LogWarning("<color=green>VEL => </color>Pow: + " + velocity
                   + " (Mag: " + velocity.sqrMagnitude + ")"
                   );
        }

        if (IsPlayer() && GolfAnalytics.Instance)
        {
            GolfAnalytics.Instance.OnMatchShot();
        }

        if (GolfNetworkManager.Instance)
        {
            if (IsPlayer())
            {
                CameraPlanesManager.Instance.OnShotTaken();
            }
            OnShotTaken.Send(ID, BallRigidbody.transform.position, velocity);
        }
    }

    // helping function to calc the help AI of the shoot
    private Vector3 ComputeDirectionBasedOnAccuracy(Vector3 currentDirection)
    {
        // Falls back to any Hole in the scene and returns the aim unchanged when there is none.
        // The hole position is flattened to the ball's height, and no help is given within
        // TooCloseToHelpDistance.
        Hole hole;
        if (CurrentHole != null)
        {
            hole = CurrentHole;
        }
        else
        {
            hole = GameObject.FindObjectOfType<Hole>();
            if (hole == null)
            {
                return currentDirection;
            }
        }

        Vector3 holePos = hole.GetHolePos();
        holePos.y = ballRigidbody.position.y;
        Vector3 directionTowardsHole = (holePos - ballRigidbody.transform.position);
        if (directionTowardsHole.magnitude <= gameConstantsSO.TooCloseToHelpDistance)
        {
            return currentDirection;
        }

        //
        // INSIDE MAGNET CIRCLE?
        //
        RaycastHit firstHit;
        // Help applies only when the aim, cast up to 40 units, first hits a collider tagged
        // HoleMagnet.
        if (Physics.Raycast(ballRigidbody.transform.position, currentDirection, out firstHit, 40f, AccuracyRayCastLayerMask) && firstHit.collider.GetTag() == "HoleMagnet")
        {
            float initialDirectionAngle = Vector3.Angle(currentDirection, directionTowardsHole.normalized);

            // A unit vector perpendicular to the hole direction, used to place two targets 0.12
            // units either side of the hole centre, 0.24 apart.
            var anotherOrthogonal = Vector3.RotateTowards(directionTowardsHole.normalized, -directionTowardsHole.normalized, Mathf.PI / 2, 2f);

            float qLength = 0.24f;
            Vector3 qRightPos = holePos + anotherOrthogonal * (qLength / 2f);
            Vector3 qLeftPos = holePos - anotherOrthogonal * (qLength / 2f);

            // recompute direction after user error influence

            var rightDir = (qRightPos - ballRigidbody.transform.position).normalized;
            var leftDir = (qLeftPos - ballRigidbody.transform.position).normalized;
            var rightAngleToCDir = Vector3.Angle(rightDir, currentDirection);
            var leftAngleToCDir = Vector3.Angle(leftDir, currentDirection);

            // A side counts as better when its target lies closer to the aim, in angle, than the
            // hole centre does. Help continues only when exactly one side is better; neither or
            // both returns the aim unchanged.
            var isRightBetter = (rightAngleToCDir - initialDirectionAngle) < 0;
            var isLeftBetter = (leftAngleToCDir - initialDirectionAngle) < 0;
            if (isRightBetter && !isLeftBetter || !isRightBetter && isLeftBetter)
            {
            }
            else
            {
                return currentDirection;
            }

            Vector3 idealDir = isRightBetter ? rightDir : leftDir;

            var angleToGoalDir = isRightBetter ? Vector3.Angle(rightDir, directionTowardsHole) : Vector3.Angle(leftDir, directionTowardsHole);
            // The help zone is DegreePerLevel times the club's accuracy value; e.g. 2 degrees per
            // level at accuracy 3 gives a 6-degree zone.
            var userAccuracy = gameConstantsSO.DegreePerLevel;
            var accuracyEffect = PlayerClubStatHandler.AccuracyConfig.Value;
            var angleForPlayerZone = userAccuracy * accuracyEffect;

            // Aims with angleToGoalDir above MinimumHelpingAngleTrigger and at least the zone get
            // no help. For example, 4 degrees with a 6-degree zone is helped, and the aim turns
            // toward the chosen side by a random 4 to 6 degrees. RotateTowards stops at idealDir,
            // so the turn never passes it.
            if (angleToGoalDir > gameConstantsSO.MinimumHelpingAngleTrigger && angleToGoalDir >= angleForPlayerZone)
            {
                return currentDirection;
            }

            var customAdjustedAngle = UnityEngine.Random.Range(angleToGoalDir, angleForPlayerZone);
            var customRadian = customAdjustedAngle * Mathf.PI / 180;
            return Vector3.RotateTowards(currentDirection, idealDir, customRadian, 2f).normalized;
        }

        return currentDirection;
    }

    /// <summary>
    /// Speed is (power + curve(power) × amplitude) × PowMultiplier along the direction; e.g. power
    /// 0.5, curve value 0.2 and amplitude 0.5 give 0.6 × 34.2 = 20.52. On sand the vertical part of
    /// the velocity is dropped, the horizontal part is pitched by ShootAngleOnSand about a
    /// horizontal axis (a positive angle raises it) and scaled by the parabolic power curve at that
    /// power.
    /// </summary>
    public Vector3 GetInitialVelocity(float shotPower, Vector3 direction)
    {

        float accAmplitude = PlayerClubStatHandler.PowerConfig.Amplitude;
        AnimationCurve accAnimationCurve = PlayerClubStatHandler.PowerConfig.AnimationCurve;
        float accPowerMultiplier = accAnimationCurve.Evaluate(shotPower) * accAmplitude;

        Vector3 shootVelocity = direction * (shotPower + accPowerMultiplier) * PowMultiplier;

        if (IsOnSand)
        {
            // step 1
            Vector3 rotationAxis = Vector3.Cross(shootVelocity, Vector3.up);
            // step 2
            Vector3 dir = Vector3.Cross(Vector3.up, rotationAxis);
            // step 3
            shootVelocity = Quaternion.AngleAxis(gameConstantsSO.ShootAngleOnSand, rotationAxis) * dir;

            shootVelocity *= PlayerClubStatHandler.ParabolicPowerConfig.AnimationCurve.Evaluate(shotPower);
        }

        return shootVelocity;

    }
    #endregion

    #region network functions

    // call from the OnShotTaken event
    public void OnShootFromNetwork(Vector3 velocity, Vector3 position, float rtt = -1)
    {
        // Counted before the IsPlaying check, so the shot count grows even when the rest of the
        // method is skipped.
        shotsCount++;
        if (!IsPlaying)
        {
            return;
        }

        // The trigger detection cycle is refreshed before the ball is released, so the new flight
        // starts with a fresh cycle.
        ballCollision.UpdateTriggerDetectionCycle();

        if (Shot != null) Shot();

        isMagnetized = false;
        isInMovingArea = false;

        ballRigidbody.isKinematic = false;
        ballRigidbody.useGravity = true;
        ballRigidbody.velocity = velocity;

        if (trailRenderer != null)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = true;
            trailRenderer.gameObject.SetActive(true);
        }

        ballRigidbody.AddTorque(Vector3.zero, ForceMode.Impulse);
    }

    public void ResetShotsCount()
    {
        shotsCount = 0;
    }

    /// <summary>
    /// True within 0.09 s of the last OnShoot; network shots do not set startShootTime.
    /// </summary>
    public bool RecentlyShot()
    {
        if (Time.time - startShootTime < 0.09f)
        {
            return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Like OnGameEnded, but it also stops a running respawn coroutine.
    /// </summary>
    public void OnQuit()
    {
        this.BallPowerHandler.OnGameEnded();
        CheckBallStuck.enabled = false;

        if (respawnRoutine != null)
        {
            StopCoroutine(respawnRoutine);
            respawnRoutine = null;
        }
    }

    public void OnGameEnded()
    {
        this.BallPowerHandler.OnGameEnded();
        CheckBallStuck.enabled = false;
    }

    public void OverrideTerrainBehaviour()
    {
        ballCollision.OverrideTerrainBehaviour();
    }

    /// <summary>
    /// Calls made while a respawn is already in progress are ignored. Only local and bot balls
    /// start the coroutine, and the requested delay is passed on to it.
    /// </summary>
    public void RespawnToLastShootPointDelayed(float delay = 0.0f)
    {
        if (IsRespawning)
            return;

        IsRespawning = true;

        if (respawnRoutine != null)
            return;

        if (!IsPlayerOrBot())
        {
            return;
        }
        respawnRoutine = StartCoroutine(RespawnCoroutine(delay));
    }

    /// <summary>
    /// Waits the delay frame by frame in scaled time. For the local player it then plays a sound
    /// and fades to white at once; RespawnToPosition fades back out over 0.5 s.
    /// </summary>
    private IEnumerator RespawnCoroutine(float delay = 0.0f)
    {
        float t = 0;
        while (t < delay)
        {
            t += Time.deltaTime;
            yield return null;
        }


        if (IsPlayer())
        {
            if (GameAudioManager.Instance)
            {
                GameAudioManager.Instance.PlaySound("outbound", 0.25f);
            }

            // fade out when try to respawn
            if (UIManager.Instance.Fader != null)
            {
                UIManager.Instance.Fader.FadeIn(0f, Color.white);
            }
        }

        RespawnToPosition(lastSavedPos);

        // This is done because the Camera Manager waits for the end of frame
        // and all this kind of coroutines are StartCoroutine and run the following frame
        // if the fade in is ended, without changing the camera that is in the moving position,
        // but in the green one.
        // This is also essential for the magnet area implementation.
        yield return new WaitForEndOfFrame();
        IsRespawning = false;

        respawnRoutine = null;
    }

    /// <summary>
    /// The trail is hidden before the teleport and shown again after it, only while the ball is
    /// visible. Only local and bot balls move. Their StopMoving is non-forced without ground
    /// snapping, but during RespawnCoroutine IsRespawning is true, so the steep-slope refusal is
    /// skipped. Spawned is raised for every ball.
    /// </summary>
    public void RespawnToPosition(Vector3 position)
    {
        if (trailRenderer != null && isPlayerVisible)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = false;
            trailRenderer.gameObject.SetActive(false);
        }

        moveAfterTime = -1;

        if (IsPlayerOrBot())
        {
            ballRigidbody.transform.position = position;
            IsInHole = false;
            ballContainer.gameObject.SetActive(true);
            ballContainer.eulerAngles = Vector3.zero;


            isMagnetized = false;
            isInMovingArea = false;
            StopMoving(false, false);

            if (IsPlayer())
            {
                Manager<CameraManager>.Instance.GameCamera.CameraPosition.SnapInstantly = true;
                // fade out when try to respawn
                if (UIManager.Instance.Fader != null)
                {
                    UIManager.Instance.Fader.FadeOut(.5f, Color.white);
                }
            }

        }

        if (trailRenderer != null && isPlayerVisible)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = true;
            trailRenderer.gameObject.SetActive(true);
        }

        if (Spawned != null)
        {
            Spawned(lastLookDirection);
        }
    }


    /// <summary>
    /// Fades to white at once. The last block hides the trail again after RespawnToPosition
    /// re-enabled it, so the trail ends up hidden.
    /// </summary>
    public void RespawnToLastShootPoint()
    {
        // fade out when try to respawn
        if (UIManager.Instance.Fader != null)
        {
            UIManager.Instance.Fader.FadeIn(0f, Color.white);
        }


        if (IsPlayerOrBot())
        {
            RespawnToPosition(lastSavedPos);
        }

        if (trailRenderer != null && isPlayerVisible)
        {
            trailRenderer.Clear();
            trailRenderer.enabled = false;
            trailRenderer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Defaults to grass and checks trigger mesh colliders within 0.1 units. Ice is checked after
    /// Sand, so a spot tagged with both reports Ice; only the local player's club UI is updated.
    /// </summary>
    private void SetupClubInfoForTerrain()
    {
        TerrainType terrain = TerrainType.Grass;
        Collider[] colliders = Physics.OverlapSphere(ballRigidbody.position, 0.1f);
        for (int i = 0; i < colliders.Length; i++)
        {
            MeshCollider meshCollider = colliders[i].GetComponent<MeshCollider>();
            if (meshCollider == null)
            {
                continue;
            }

            if (meshCollider.isTrigger)
            {
                if (meshCollider.GetTag().Contains("Sand"))
                {
                    terrain = TerrainType.Sand;
                }
                if (meshCollider.GetTag().Contains("Ice"))
                {
                    terrain = TerrainType.Ice;
                }
            }
        }

        if (IsPlayer())
            UIManager.Instance.Get<UIIngame>().SetupClubInfo(terrain);
    }


    /// <summary>
    /// Also sets isPlayerVisible, which later trail re-enables check. VFX on the ball collision are
    /// turned off whether the ball is being shown or hidden.
    /// </summary>
    public void SetGraphicElementsEnabled(bool isEnabled)
    {
        BallMesh.enabled = isEnabled;
        trailRenderer.enabled = isEnabled;
        trailRenderer.gameObject.SetActive(isEnabled);

        uiObjects.gameObject.SetActive(isEnabled);

        isPlayerVisible = isEnabled;

        ballCollision.DisableAllVfxs();
    }


    public int GetCurrentRank()
    {
        return CurrentRank;
    }

    /// <summary>
    /// Straight-line distance to the hole centre, or 0 when there is no hole or rigidbody.
    /// </summary>
    public float GetDistanceFromCurrentHole()
    {
        if (CurrentHole == null || BallRigidbody == null)
        {
            return 0;
        }

        return Vector3.Distance(BallRigidbody.transform.position, CurrentHole.GetHolePos());
    }

    /// <summary>
    /// Starts Dijkstra from the graph node closest in a straight line, ignoring Goal nodes, so the
    /// graph needs at least one non-Goal node. ActOnPathOnStop receives the path.
    /// </summary>
    public void ComputeDistanceOnCurrentGraph()
    {
        if (CurrentHole == null)
        {
            return;
        }

        if (BallRigidbody == null)
        {
            return;
        }

        AIGraph aiGraph = CurrentHole.GetComponentInChildren<AIGraph>();
        if (aiGraph == null)
        {
            return;
        }

        PositionOnGraph = BallRigidbody.transform.position;

        List<POI> POIs = aiGraph.Graph.Nodes.Where(x => x.Type != POI.NodeType.Goal).OrderBy(x => Vector3.Distance(x.Position, PositionOnGraph)).ToList();

        POI closestPOIonGraph = POIs[0];

        aiGraph.Graph.Dijkstra(closestPOIonGraph, aiGraph.Goal, ActOnPathOnStop);
    }

    /// <summary>
    /// Distance is the horizontal gap from the ball to the path's second node plus that node's
    /// stored DistanceFromGoal; a one-node path uses that node. E.g. 3 units to path[1] plus its 20
    /// gives 23. The path must contain at least one node.
    /// </summary>
    void ActOnPathOnStop(List<POI> path)
    {
        POI pFrom;
        POI pTo;
        if (path.Count > 1)
        {
            pFrom = path[0];
            pTo = path[1];
        }
        else
        {
            pFrom = pTo = path[0];
        }

        Vector3 p1Position = pFrom.Position;
        Vector3 p2Position = pTo.Position;
        p1Position.y = p2Position.y;

        Vector3 outsideEndingHolePosition = PositionOnGraph;
        outsideEndingHolePosition.y = p2Position.y;

        DistanceFromGoal = (outsideEndingHolePosition - p2Position).magnitude + pTo.DistanceFromGoal;
    }

    public void SetRank(int rank)
    {
        CurrentRank = rank;
        if (RankChanged != null) RankChanged.Invoke(rank);
    }

    /// <summary>
    /// Runs each frame from Update. Every ball recomputes its own graph distance, but only the
    /// local player asks the rank manager to recompute ranks.
    /// </summary>
    public void UpdateRanking()
    {
        if (GameManager.Instance.rankManager == null)
        {
            return;
        }

        if (CurrentHole == null)
        {
            return;
        }

        ComputeDistanceOnCurrentGraph();

        if (IsPlayer())
        {
            GameManager.Instance.rankManager.UpdateUsersRank();
        }

    }


    public int TotalScore { get; private set; }
    public CheckBallStuck CheckBallStuck { get; private set; }

    #region BOT


    /// <summary>
    /// The level is clamped by integer value to the BEGINNER..PRO range. Once the agent is enabled,
    /// IsBot is true, so IsPlayer turns false and gameConstantsSO switches to the bot asset.
    /// </summary>
    public void EnableBotAI(golf.ownership_info.level_type botLevel, int matchId, int holeId, int recordId)
    {
        monkeyAgent.enabled = true;
        monkeyAgent.Mode = MonkeyMode.Playing;
        var botType = Mathf.Clamp((int)botLevel, (int)golf.ownership_info.level_type.BEGINNER, (int)golf.ownership_info.level_type.PRO);
        monkeyAgent.Type = (golf.ownership_info.level_type)botType;
        monkeyAgent.OnChangeOwnershipReceived(recordId);
    }

    public void DisableBotAI()
    {
        monkeyAgent.enabled = false;
    }

    /// <summary>
    /// Skipped once the ball is in the hole; otherwise the MonkeyAgent does the simulation.
    /// </summary>
    public void SimulateFuturePosition(int allMinimizedTimer)
    {
        if (IsInHole)
        {
            return;
        }
        monkeyAgent.SimulateFuturePosition(allMinimizedTimer);
    }

    #endregion

    public bool Optimized { get; set; }
    /// <summary>
    /// Optimized suppresses hole VFX in OnReachHole. Children are looked up by name, so renaming
    /// ShotCursorArrow or ShotTrajectoryHandler breaks this method.
    /// </summary>
    public void OptimizeForEditor()
    {
        Optimized = true;
        BallMesh.enabled = true;
        trailRenderer.enabled = false;
        trailRenderer.gameObject.SetActive(false);
        GetComponent<CharacterCustomizationHandler>().enabled = false;
        transform.Find("ShotCursorArrow").gameObject.SetActive(false);
        transform.Find("ShotTrajectoryHandler").gameObject.SetActive(false);
        uiObjects.gameObject.SetActive(false);
    }
}
