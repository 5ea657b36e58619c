/*
 * Logs the shot power when the ball is hit and the straight-line distance from that shot point to
 * where the ball stops, by subscribing to the shot and stop events of the parent player and
 * unsubscribing on destroy.
 */
using UnityEngine;

public class DebugMeasureDistanceByShotPower : MonoBehaviour 
{
    private GolfPlayer player;

	private Vector3 start;

	// Use this for initialization
	void Start() 
	{
        player = GetComponentInParent<GolfPlayer>();
        player.GetComponentInChildren<InputBall>().Shot += OnPlayer_Shot;
        player.Stopped += OnPlayer_Stopped;
    }

    void OnDestroy()
    {
        player.GetComponentInChildren<InputBall>().Shot -= OnPlayer_Shot;
        player.Stopped -= OnPlayer_Stopped;
    }

    void OnPlayer_Stopped()
    {
        Vector3 stop = player.BallRigidbody.transform.position;

        float dist = Vector3.Distance(start, stop);

        Debug.Log("<color=yellow>DIST => </color>" + dist);
    }

    void OnPlayer_Shot(float power, Vector3 direction)
    {
        Debug.Log("<color=cyan>POW =>  </color>" + power);

        // Recorded here so that the next Stopped event measures from this shot's position.
        start = player.BallRigidbody.transform.position;
    }
}
