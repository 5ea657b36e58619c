using UnityEngine;
using Utils;

/// <summary>
/// What the ball stands on, once per physics step: the ground and its slope under the ball, and
/// the terrain from the trigger meshes it touches (tagged "Sand" or "Ice"; grass elsewhere).
/// The state of the step before is kept in the Was* values.
/// </summary>
public class BallCollision : MonoBehaviour
{
    // The effects shown where the ball lands, by TerrainType.
    [SerializeField]
    private GameObject[] landingVfxs = new GameObject[0];

    public float SlopeAngle { get; private set; }
    public bool IsOnGround { get; private set; }
    public bool WasOnGround { get; private set; }
    public bool IsOnSand { get; private set; }
    public bool WasOnSand { get; private set; }
    public bool IsOnIce { get; private set; }
    public bool WasOnIce { get; private set; }
    public bool IsOnGrass { get; private set; }
    public bool WasOnGrass { get; private set; }

    // The ball has just landed from the air.
    public bool CameFromHeaven { get; private set; }

    private float radius;
    private bool terrainOverridden;

    private void Awake()
    {
        radius = GetComponentInChildren<SphereCollider>().radius;
    }

    private void FixedUpdate()
    {
        UpdateTriggerDetectionCycle();
    }

    public void UpdateTriggerDetectionCycle()
    {
        WasOnGround = IsOnGround;
        WasOnSand = IsOnSand;
        WasOnIce = IsOnIce;
        WasOnGrass = IsOnGrass;

        RaycastHit hit;
        IsOnGround = Physics.SphereCast(new Ray(transform.position, Vector3.down), radius * 0.5f, out hit, radius, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
        SlopeAngle = IsOnGround ? Vector3.Angle(hit.normal, Vector3.up) : 0f;
        if (!IsOnGround)
        {
            terrainOverridden = false;
        }

        bool sand = false;
        bool ice = false;
        foreach (Collider other in Physics.OverlapSphere(transform.position, radius))
        {
            if (other.isTrigger && other is MeshCollider)
            {
                sand |= other.GetTag().Contains("Sand");
                ice |= other.GetTag().Contains("Ice");
            }
        }
        IsOnSand = IsOnGround && sand && !terrainOverridden;
        IsOnIce = IsOnGround && ice && !terrainOverridden;
        IsOnGrass = IsOnGround && !IsOnSand && !IsOnIce;

        CameFromHeaven = IsOnGround && !WasOnGround;
        if (CameFromHeaven)
        {
            TerrainType terrain = IsOnSand ? TerrainType.Sand : IsOnIce ? TerrainType.Ice : TerrainType.Grass;
            for (int i = 0; i < landingVfxs.Length; i++)
            {
                landingVfxs[i].SetActive(i == (int)terrain);
            }
        }
    }

    // The ball plays as on grass wherever it lies, until it next leaves the ground.
    public void OverrideTerrainBehaviour()
    {
        terrainOverridden = true;
        IsOnSand = false;
        IsOnIce = false;
        IsOnGrass = IsOnGround;
    }

    public void DisableAllVfxs()
    {
        foreach (GameObject vfx in landingVfxs)
        {
            vfx.SetActive(false);
        }
    }
}
