/*
 * Moves CameraManager's camera container with a coroutine, and each call stops any move still
 * running, so only one moves it at a time. StartCutscene turns on the lucky-shot override and
 * jumps above the hole. IsPlaying stays true until EndCutscene.
 */
using System.Collections;
using UnityEngine;

/// <summary>Drives the camera container during the lucky shot's cutscenes.</summary>
public class LuckyShotCamera : MonoBehaviour
{
    public float CutsceneHeight = 8f;
    public float MoveTime = 1f;

    public bool IsPlaying { get; private set; }

    Transform Container
    {
        get { return Manager<CameraManager>.Instance.CameraContainer; }
    }

    // Opens on the target, above the hole.
    public void StartCutscene()
    {
        Manager<CameraManager>.Instance.OverrideInLuckyShotMode = true;
        Init(GameManager.Instance.ThePlayer.CurrentHole.GetHoleTrans().position + Vector3.up * CutsceneHeight, true);
    }

    public void Init(Vector3 position, bool snap)
    {
        IsPlaying = true;
        StopAllCoroutines();
        // A snap passes a duration of 0, so MoveTo skips its loop and places the container at
        // once.
        StartCoroutine(MoveTo(position, snap ? 0f : MoveTime));
    }

    // Brings the view back to the ball at its spawn point.
    public void AnimateOnRestart(float duration)
    {
        // Leaves IsPlaying as it is.
        StopAllCoroutines();
        StartCoroutine(MoveTo(GameManager.Instance.ThePlayer.BallRigidbody.transform.position, duration));
    }

    public void EndCutscene()
    {
        StopAllCoroutines();
        IsPlaying = false;
    }

    IEnumerator MoveTo(Vector3 position, float duration)
    {
        Vector3 start = Container.position;
        // With a duration of 1 s, after 0.25 s the container is a quarter of the way; t can
        // overshoot, so the assignment after the loop lands it exactly.
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            Container.position = Vector3.Lerp(start, position, t / duration);
            yield return null;
        }
        Container.position = position;
    }
}
