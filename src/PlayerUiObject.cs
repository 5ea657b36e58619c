/*
 * Drives the per-ball UI. On start it points the canvas at the main camera and shows a nickname
 * only for opponents. Each frame, for the local player only, it scales the aim circle and toggles
 * the ball area indicator from movement, input and shot power. ResetCircle collapses the circle
 * while marking it showable again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PlayerUiObject.
/// All objects in the playerui prefab.
/// </summary>
public class PlayerUiObject : MonoBehaviour
{
	#region Inspector variables

    [SerializeField]
    private Canvas UIElementCanvas;

    [SerializeField]
    private UIPlayerIndicator playerIndicator;

    [SerializeField]
    private GameObject ballAreaIndicator;

    [SerializeField]
    private RectTransform circle;

    [SerializeField]
    private RectTransform nameHandler;

    [SerializeField]
    private Text nameText;

    #endregion

    #region Private variables

    private InputBall inputBall;
    private GolfPlayer player;
    private bool isSoundPlayed = false;
    private bool showCircle = true;

    #endregion

    #region Public properties

    /// <summary>
    /// True only while the indicator and all of its parents are active.
    /// </summary>
    public bool IsCircleEnabled
    {
        get { return ballAreaIndicator.activeInHierarchy; }
    }

    #endregion

    #region Public methods

    public UIPlayerIndicator GetUIIndicator()
    {
        return playerIndicator;
    }
    
    #endregion

    #region Private methods

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        UIElementCanvas.worldCamera = Manager<CameraManager>.Instance.MainCamera;

        player = GetComponentInParent<GolfPlayer>();

        // Opponents never get the ball area indicator; their name label is shown instead.
        if (player.IsOpponent())
        {
            ballAreaIndicator.SetActive(false);
            nameHandler.gameObject.SetActive(true);
            nameText.text = player.Nickname;
        }
        else
        {
            nameHandler.gameObject.SetActive(false);
        }
            

        playerIndicator.gameObject.SetActive(false);

        inputBall = Manager<InputsManager>.Instance.InputBall;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if (!player.IsPlayer())
        {
            return;
        }

        // While the ball moves, a countdown runs, input is off or the ball is in a moving area,
        // the circle collapses to zero scale. Without a GameManager the countdown test counts as
        // false.
        if (player.IsMoving() || (GameManager.Instance ? GameManager.Instance.IsInCountDown : false) || !Manager<InputsManager>.Instance.IsInputEnable || player.IsInMovingArea)
        {
            showCircle = false;
            ballAreaIndicator.SetActive(false);
            circle.localScale = Vector3.zero;
        }
        else
        {
            // Maps shot power 0 to 0.06 onto 0 to 1, clamped: power 0.03 gives 0.5, and any power
            // of 0.06 or more gives 1, which hides the circle.
            float pulse = Mathf.InverseLerp(0f, 0.06f, inputBall.CurrentShootPower);

            showCircle = pulse < 1f;

            // While dragging, the circle shrinks with pulse squared: a pulse of 0.5 gives 0.25, so
            // the scale moves from 1 toward 0.3 and lands at 0.825.
            if (inputBall.IsDragging)
            {
                // Show circle pulse
                circle.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.3f, pulse * pulse);
            }
            else
            {
                // If we arrive here, ball (original position) has been found
                // There's a major problem: ball is kinematic even if it's stationary
                // In order to minimize icon flickering, set appropriate value manually
                if (player.IsKinematic)
                {
                    showCircle = true;
                }
                
                // Show circle
                circle.localScale = Vector3.Lerp(circle.localScale, Vector3.one, Time.deltaTime * 8f);
            }

            // Any of these states hides the indicator even when showCircle is true.
            if (player.IsMoving() || player.IsInHole || player.RecentlyShot() || inputBall.IsShooting || player.IsMagnetized || player.IsInMovingArea || !player.IsOnGround || player.IsRespawning )
            {
                ballAreaIndicator.SetActive(false);
            }
            else
            {
                ballAreaIndicator.SetActive(showCircle);
            }
        }
    }

    public void SetName(string name)
    {
        nameText.text = name;
    }

    public void ResetCircle()
    {
        circle.localScale = Vector3.zero;
        
        showCircle = true;
    }

    #endregion
}
