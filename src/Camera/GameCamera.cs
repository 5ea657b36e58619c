using System;
using UnityEngine;

[Serializable]
public class CameraPosition
{
    public bool SnapInstantly;
    public float Speed = 5f;
}

/// <summary>
/// Moves the camera container after the player's ball, or above its hole in the aereal state.
/// The main camera is a child of the container, placed by the scene.
/// </summary>
public class GameCamera : MonoBehaviour
{
    public CameraPosition CameraPosition = new CameraPosition();
    public float AerealHeight = 20f;

    CameraManager manager;
    LuckyShotCamera luckyShotCamera;

    void Start()
    {
        manager = Manager<CameraManager>.Instance;
        luckyShotCamera = manager.GetComponentInChildren<LuckyShotCamera>(true);
        GameManager.Instance.ThePlayer.Spawned += OnPlayerSpawned;
    }

    // The player hands back the direction the camera looked at when it shot.
    void OnPlayerSpawned(Vector3 lookDirection)
    {
        manager.CameraContainer.forward = new Vector3(lookDirection.x, 0f, lookDirection.z);
    }

    void LateUpdate()
    {
        if (manager.OverrideInLuckyShotMode && luckyShotCamera.IsPlaying)
        {
            return;
        }

        GolfPlayer player = GameManager.Instance.ThePlayer;
        Vector3 target = player.BallRigidbody.transform.position;
        if (manager.State == CameraManager.GameplaycameraState.Aereal && player.CurrentHole != null)
        {
            target = player.CurrentHole.GetHoleTrans().position + Vector3.up * AerealHeight;
        }

        Transform container = manager.CameraContainer;
        container.position = CameraPosition.SnapInstantly ? target : Vector3.Lerp(container.position, target, CameraPosition.Speed * Time.deltaTime);
        CameraPosition.SnapInstantly = false;
    }
}
