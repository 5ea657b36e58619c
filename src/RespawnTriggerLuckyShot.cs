/*
 * Notifies the lucky shot manager whenever a collider whose parent holds a GolfPlayer enters this
 * trigger.
 */
using UnityEngine;

public class RespawnTriggerLuckyShot : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        //Ciclo il trigger
        GolfPlayer golfPlayer = collider.transform.parent.GetComponent<GolfPlayer>();
        if (golfPlayer != null)
        {
            LuckyShotManager.Instance.OnRespawnTriggerDetected();
        }
    }
}
