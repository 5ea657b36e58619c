using UnityEngine;

/// <summary>Scenery that turns transparent while it hides the ball from the camera, or while forced.</summary>
public class CameraCoverObject : MonoBehaviour
{
    public bool ForcedTransparent { get; set; }
    public bool Covering { get; set; }

    public bool IsTransparent
    {
        get { return ForcedTransparent || Covering; }
    }
}
