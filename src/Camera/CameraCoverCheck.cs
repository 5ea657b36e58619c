/*
 * Each late frame casts a ray from the camera to the player's ball, ignoring triggers and stopping
 * at the ball, and marks the hit collider's parent CameraCoverObject as covering, unmarking the
 * one of the frame before; forced transparency is set at once or after a delay.
 */
using System.Collections;
using UnityEngine;

/// <summary>On the main camera: marks the cover object between the camera and the player's ball.</summary>
public class CameraCoverCheck : MonoBehaviour
{
    CameraCoverObject covering;

    void LateUpdate()
    {
        CameraCoverObject cover = null;
        Vector3 ball = GameManager.Instance.ThePlayer.BallRigidbody.transform.position;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, ball - transform.position, out hit, Vector3.Distance(transform.position, ball), Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
        {
            cover = hit.collider.GetComponentInParent<CameraCoverObject>();
        }

        // The old mark is cleared before the new one is set, so an object hit again in the next
        // frame stays marked.
        if (covering != null)
        {
            covering.Covering = false;
        }
        covering = cover;
        if (cover != null)
        {
            cover.Covering = true;
        }
    }

    public void ForceTransparent(CameraCoverObject coverObject, bool transparent)
    {
        coverObject.ForcedTransparent = transparent;
    }

    public void ForceTransparentDelayed(CameraCoverObject coverObject, bool transparent, float delay)
    {
        StartCoroutine(ForceTransparentAfter(coverObject, transparent, delay));
    }

    IEnumerator ForceTransparentAfter(CameraCoverObject coverObject, bool transparent, float delay)
    {
        yield return new WaitForSeconds(delay);
        ForceTransparent(coverObject, transparent);
    }
}
