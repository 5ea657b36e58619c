using UnityEngine;
using System;

/// <summary>
/// Frees a ball that has stopped, or nearly stopped, on a slope. After timeToUnlockThePlayer
/// seconds at or below unlockVelocityThreshold, it either ends the shot or pushes the ball
/// downhill.
/// </summary>
public class CheckBallStuck : MonoBehaviour
{
    //Variabili pubbliche 
    [SerializeField]
    private float timeToUnlockThePlayer = 1f;

    [SerializeField]
    private float unlockVelocityThreshold = 0.025f;

    //Variabili per lo sblocco della palla in pendenza
    [SerializeField]
    private float forceValue = 1.44f;

    [SerializeField]
    private ForceMode forceMode = ForceMode.Impulse;

    //Variabili private
    private GolfPlayer player;

    private float time;

    private UIPopupSystem popupSystem;

    private Vector3 lastCollisionStayNormal;

    private Vector3 lastPositiveVelocity;

    /// <summary>
    /// Bots read the monkey constant set and every other ball reads the default set.
    /// </summary>
    private GameConstantsSO gameConstantsSO
    {
        get
        {
            if (player.IsBot())
            {
                return GameConstants.Instance.GameConstantsSOForMonkeys;
            }

            return GameConstants.Instance.GameConstantsSO;
        }
    }

    //Metodi della classe CheckBallStuck

	private void Awake()
	{
		player = GetComponent<GolfPlayer>();
	}

	// Use this for initialization
	void Start() 
	{
		popupSystem = UIManager.Instance.GetSystem<UIPopup>() as UIPopupSystem;
	}

	// Update is called once per frame
	void Update()
	{
        if (GameManager.Instance == null)
        {
            return;
        }

        // Only the player's own ball is handled. Any other ball disables this component for good.
        if (!player.IsPlayer())
        {
            this.enabled = false;
            return;
        }

        if (player.IsOnSand)
        {
            return;
        }

        //Sblocco palla da pendenza
        bool isNotInTutorial = !TutorialManager.Instance.IsInState(typeof(FirstGameplayTutorial));
        bool isReadyToRoll = player.ShotsCount > 0;
        bool isBallStuck = player.BallRigidbody.velocity.magnitude <= unlockVelocityThreshold;
        bool isPopupEmpty = popupSystem.ActivePopupsCount == 0;
        bool isSuddenDeathNotOver = !GameManager.Instance.SuddenDeathTimerEnded;
        bool isNotRespawning = !player.IsRespawning;

        bool isInputDisabled = !Manager<InputsManager>.Instance.IsInputEnable;
        bool isCircleHidden = !player.uiObjects.IsCircleEnabled;
        bool isBallNotDragging = !Manager<InputsManager>.Instance.InputBall.IsDragging;

        if (isNotInTutorial && isReadyToRoll && isBallStuck && isPopupEmpty && isSuddenDeathNotOver && isNotRespawning)
        {
            // The countdown runs while input is off, or while the aim circle is hidden and the
            // ball is not being dragged. Any other frame restarts it.
            if (isInputDisabled || (isCircleHidden && isBallNotDragging))
            {
                time -= Time.deltaTime;
                if (time <= 0)
                {
                    // slope = 0 , normal vale = (0, 1, 0)
                    // slope = 45 , normal value = (0, 0.7, 0.7);
                    // slope = 90 , normal value = (0, 0, 1);

                    if (player.SlopeAngle < gameConstantsSO.MaxSlopeForRolling || player.SlopeAngle == 90)
                    {
                        Stop();
                    }
                    else
                    {
                        if (gameConstantsSO.EnableCheckBallStuckOnSlope)
                        {
                            Roll();
                        }
                        else
                        {
                            Stop();
                        }
                    }
                    // The timer is reset after acting, so another attempt needs a full wait.
                    ResetTimer();
                }
            }
            else
            {
                ResetTimer();
            }
        }
        else
        {
            ResetTimer();
        }
    }

    private void FixedUpdate()
    {
        // Keeps the last velocity above 0.5 as a fallback push direction for Roll.
        if(player.BallRigidbody.velocity.magnitude > 0.5f)
        {
            lastPositiveVelocity = player.BallRigidbody.velocity;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        // Only the first contact normal is kept, and Roll treats it as the slope normal.
        lastCollisionStayNormal = collision.contacts[0].normal;
    }

    private void Stop()
    {
        Debug.Log("<color=red>FORCE STOP</color> (Vel => " + player.BallRigidbody.velocity + ", Slope: " + player.SlopeAngle + ")");
        Manager<InputsManager>.Instance.SetInputEnabled(true);
        player.uiObjects.ResetCircle();
        player.StopMoving(true, true);
    }

    private void Roll()
    {
        Debug.Log("<color=red>FORCE ROLL</color> (Vel => " + player.BallRigidbody.velocity + ", Slope: " + player.SlopeAngle + ")");
        
        //lastCollisionStayNormal è sulla slope
        //vogliamo cercare l'orizzontale (angolo a 90gradi con normale)
        //il vettore risultato è quello che va normalizzato per calcolare la direzione è bene!
        //cross fra il normale e il vettore up mi da l'asse orizzontale
        Vector3 side = Vector3.Cross(lastCollisionStayNormal, Vector3.up);
        //cross fra il normale e l'orizzonte mi da il normale rispetto all'orizzonte, che è quello che ci interessa
        Vector3 cross = Vector3.Cross(lastCollisionStayNormal, side.normalized);

        //il vettore deve essere normalizzato
        cross.Normalize();
        Debug.Log("DIR => " + cross.sqrMagnitude);
        // A normal parallel to up makes both cross products zero, so the push falls back to the
        // reverse of the last fast velocity.
        if(cross.sqrMagnitude == 0)
        {
            cross = -lastPositiveVelocity.normalized;
        }

        Debug.DrawRay(player.BallRigidbody.transform.position, side * 10, Color.blue, 10.0f);
        Debug.DrawRay(player.BallRigidbody.transform.position, cross * 10, Color.yellow, 10.0f);

        // For normal (0, 0.7, 0.7), side is (-1, 0, 0) and the push direction is about (0, -0.71,
        // 0.71), which points down the slope, scaled by forceValue.
        player.BallRigidbody.AddForce(cross * forceValue, forceMode);
    }

	private void ResetTimer()
	{
        time = timeToUnlockThePlayer;
	}
}
