/*
 * Hands a ball entering the hole trigger to its GolfPlayer. Players and bots reach the hole at
 * once. Any other golfer only sets a delayed flag on its first entry, and on later entries in rush
 * mode it reaches the hole and moves back to its spawn point.
 */
using UnityEngine;

public class HoleTrigger : MonoBehaviour 
{
    private void OnTriggerEnter(Collider collider)
    {
        //Ciclo il trigger
        GolfPlayer golfPlayer = collider.transform.parent.GetComponent<GolfPlayer>();
        if (golfPlayer == null)
        {
            return;
        }

        if (golfPlayer.IsPlayerOrBot())
        {
            if (golfPlayer != null)
            {
                golfPlayer.OnReachHole();
            }
        }
        else
        {
            if (golfPlayer.hasReachHoleDelayed)
            {
                if (GameManager.Instance.SelectedGameplayType == GameManager.GameplayTypes.rush)
                {
                    golfPlayer.OnReachHole();
                    golfPlayer.MoveToSpawnPoint();
                }
            }
            else
            {
                golfPlayer.hasReachHoleDelayed = true;
            }
        }
    }
}
