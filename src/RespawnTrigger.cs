/*
 * Sends a GolfPlayer whose collider's parent enters this trigger back to its last shot point, with
 * zero delay.
 */
using UnityEngine;

public class RespawnTrigger : MonoBehaviour 
{
    private void OnTriggerEnter(Collider collider)
    {
        //Ciclo il trigger
        GolfPlayer golfPlayer = collider.transform.parent.GetComponent<GolfPlayer>();
        if (golfPlayer != null)
        {
            golfPlayer.RespawnToLastShootPointDelayed(0);
        }
    }
}
