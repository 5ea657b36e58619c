using UnityEngine;

/// <summary>
/// Marks a start position of a hole; its forward is the first look direction.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
}
