using UnityEngine;

/// <summary>
/// A hole of an environment scene: the cup is where its HoleTrigger sits, and its SpawnPoint
/// children are the start positions, in order.
/// </summary>
public class Hole : MonoBehaviour
{
    public int Id;

    public Transform GetHoleTrans()
    {
        return GetComponentInChildren<HoleTrigger>(true).transform;
    }

    public Vector3 GetHolePos()
    {
        return GetHoleTrans().position;
    }

    public SpawnPoint GetSpawnPoint(int index)
    {
        return GetComponentsInChildren<SpawnPoint>(true)[index];
    }
}
