using UnityEngine;

/// <summary>A hole's obstacle that swings around its local z axis.</summary>
public class PendulumObject : MonoBehaviour
{
    public float Amplitude = 40f;
    public float Period = 3f;

    void Update()
    {
        transform.localRotation = Quaternion.Euler(0f, 0f, Amplitude * Mathf.Sin(2f * Mathf.PI * Time.time / Period));
    }
}
