using System;
using UnityEngine;

/// <summary>
/// Aims and shoots the player's ball by a drag: pulling back sets the power and the opposite
/// direction, seen from the game camera; the release shoots.
/// </summary>
public class InputBall : MonoBehaviour
{
    // A drag of this fraction of the screen's height gives full power.
    [SerializeField]
    private float fullPowerDrag = 0.35f;

    // A release below this power shoots nothing.
    [SerializeField]
    private float minShotPower = 0.06f;

    public Vector3 CurrentDirection { get; set; }
    public float CurrentShootPower { get; private set; }
    public bool IsDragging { get; private set; }
    public bool IsShooting { get; private set; }

    public event Action<float, Vector3> Shot;

    private GolfPlayer player;
    private Vector3 dragStart;

    private void Awake()
    {
        player = GetComponentInParent<GolfPlayer>();
    }

    private void Update()
    {
        if (IsShooting && !player.IsMoving() && !player.RecentlyShot())
        {
            IsShooting = false;
        }

        if (!player.IsPlayer())
        {
            return;
        }

        InputProvider input = InputProvider.Instance;
        if (!IsDragging && input.WasPressed && Manager<InputsManager>.Instance.IsInputEnable)
        {
            IsDragging = true;
            dragStart = input.Position;
        }

        if (!IsDragging)
        {
            return;
        }

        if (input.IsPressed)
        {
            Aim(input.Position - dragStart);
            return;
        }

        IsDragging = false;
        if (input.WasReleased && CurrentShootPower >= minShotPower && player.CanShoot())
        {
            IsShooting = true;
            if (Shot != null) Shot(CurrentShootPower, CurrentDirection);
            player.OnShoot(CurrentShootPower, CurrentDirection);
        }
        CurrentShootPower = 0f;
    }

    private void Aim(Vector3 drag)
    {
        CurrentShootPower = Mathf.Clamp01(drag.magnitude / (Screen.height * fullPowerDrag));
        Vector3 forward = Manager<CameraManager>.Instance.CameraContainer.forward;
        forward.y = 0f;
        forward.Normalize();
        Vector3 right = Vector3.Cross(Vector3.up, forward);
        CurrentDirection = -(right * drag.x + forward * drag.y).normalized;
    }
}
