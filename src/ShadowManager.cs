using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ShadowManager.
/// Manages character shadow behavior
/// </summary>
public class ShadowManager : MonoBehaviour
{
    /// <summary>
    /// The shadow projector.
    /// </summary>
    public GameObject ShadowProjectorGO;

    public Projector ShadowProjector;

    /// <summary>
    /// The shadow blob.
    /// </summary>
    public GameObject ShadowBlobGO;

    /// <summary>
    /// The cluling distance.
    /// </summary>
    public int cullingDistance = 5;

    /// <summary>
    /// The offset.
    /// </summary>
    public float offset = 0.01f;

    public List<Projector> blobShadowList;

    public bool IsDynamicShadow;

    private bool isPlayer;
    private GolfPlayer player;
    private Light currentEnvLight;

    public LayerMask shadowRayLayermask;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        player = GetComponentInParent<GolfPlayer>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // The player's own ball uses the projector shadow and other balls use the blob.
        isPlayer = player.IsPlayer();
        if (isPlayer)
        {
            ShadowProjectorGO.SetActive(true);
            ShadowBlobGO.SetActive(false);
        }
        else
        {
            ShadowBlobGO.SetActive(true);
            ShadowProjectorGO.SetActive(false);
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if (GameManager.Instance == null)
        {
            return;
        }

        // The first light found has its shadows switched off once. If no light is found, nothing
        // below runs that frame.
        if (!IsDynamicShadow)
        {
            if (currentEnvLight == null)
            {
                currentEnvLight = FindObjectOfType<Light>();

                if (currentEnvLight == null)
                {
                    return;
                }

                currentEnvLight.shadows = LightShadows.None;
            }
            // Hides player shadows when in hole.
            if (isPlayer)
            {
                ShadowProjectorGO.SetActive(!player.IsInHole);
            }

            //Compute blob light position only if is enemy
            RaycastHit rayRes;

            // Places the blob on the first non-trigger hit within 100 units below, raised by
            // offset.
            if (!isPlayer && Physics.Raycast(transform.position, Vector3.down, out rayRes, 100, shadowRayLayermask, QueryTriggerInteraction.Ignore))
            {
                var localPos = transform.InverseTransformPoint(rayRes.point);
                ShadowBlobGO.transform.localPosition = localPos + Vector3.up * offset;
            }
        }
    }

    public void Enable()
    {
        gameObject.SetActive(true);
        ShadowProjectorGO.SetActive(isPlayer);
    }

    /// <summary>
    /// Also turns the projector off. Enable turns it back on for the player's ball only.
    /// </summary>
    public void Disable()
    {
        gameObject.SetActive(false);
        ShadowProjectorGO.SetActive(false);
    }
}
