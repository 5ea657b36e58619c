/*
 * Keeps the lucky shot's rings, stored innermost first. A ball is scored by its horizontal
 * distance from the target's centre in the target's local space, checked against each ring's
 * radius from the inside out. A won ring is deactivated, so the lookups skip it. Effects restart
 * by being turned off and on at a new position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Concentric rings around the hole. Areas go innermost first; an area's prize index is its place
/// plus one, as prize 0 is the hole itself. Effects are replayed by activating them again.
/// </summary>
public class LuckyShotTarget : MonoBehaviour
{
    public LuckyShotTargetArea[] Areas;
    public GameObject[] AreaBallEffects;
    public GameObject RespawnEffect;
    public GameObject HoleParticle;
    public GameObject PremiumParticles;
    public float RemoveTime = 0.5f;

    // Shows the areas whose prize is not won yet, growing the target from nothing.
    public void Animate(float duration, List<int> wonPrizes)
    {
        for (int i = 0; i < Areas.Length; i++)
        {
            // wonPrizes is indexed by prize index, so ring i reads entry i + 1 and the list needs
            // at least Areas.Length + 1 entries; a nonzero entry hides that ring.
            Areas[i].gameObject.SetActive(wonPrizes[i + 1] == 0);
        }
        SetupPremiumParticles(true);
        // Grows from zero to the scale the target has now.
        StartCoroutine(Scale(transform, Vector3.zero, transform.localScale, duration));
    }

    // The ring under the player's ball; none if it lies outside or the ring is already won.
    public LuckyShotTargetArea GetTargetArea()
    {
        // Local space makes Radius count in the target's own scaled units.
        Vector3 ball = transform.InverseTransformPoint(GameManager.Instance.ThePlayer.BallRigidbody.transform.position);
        // Height is dropped: a ball at local (3, 2, 4) is 5 away, so with radii 1, 3 and 6 the
        // third ring matches.
        float distance = new Vector3(ball.x, 0f, ball.z).magnitude;
        foreach (LuckyShotTargetArea area in Areas)
        {
            if (distance <= area.Radius)
            {
                // The first ring that contains the ball decides; if it is already won, the result
                // is null even though an outer ring would also contain the ball.
                return area.gameObject.activeSelf ? area : null;
            }
        }
        return null;
    }

    /// <summary>
    /// The first active ring in the array is the innermost one not yet won.
    /// </summary>
    public LuckyShotTargetArea GetInnermostTargetArea()
    {
        foreach (LuckyShotTargetArea area in Areas)
        {
            if (area.gameObject.activeSelf)
            {
                return area;
            }
        }
        return null;
    }

    public int IndexOf(LuckyShotTargetArea area)
    {
        // Ring i gives prize index i + 1; an area not in Areas gives 0, the hole's index.
        return Array.IndexOf(Areas, area) + 1;
    }

    public void RemoveAreaAnimated(LuckyShotTargetArea area)
    {
        StartCoroutine(Remove(area));
    }

    IEnumerator Remove(LuckyShotTargetArea area)
    {
        // Unity runs the nested Scale enumerator to its end before the ring is deactivated.
        yield return Scale(area.transform, area.transform.localScale, Vector3.zero, RemoveTime);
        area.gameObject.SetActive(false);
    }

    IEnumerator Scale(Transform target, Vector3 from, Vector3 to, float duration)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            target.localScale = Vector3.Lerp(from, to, t / duration);
            yield return null;
        }
        target.localScale = to;
    }

    public void PlayBallEffectOnRespawn(Vector3 position)
    {
        Replay(RespawnEffect, position);
    }

    public void PlayBallEffectOnTargetArea(Vector3 position, int areaIndex)
    {
        // areaIndex is a prize index, so ring 1 uses the first effect and 0 would be out of range.
        Replay(AreaBallEffects[areaIndex - 1], position);
    }

    public void StopAllBallEffects()
    {
        RespawnEffect.SetActive(false);
        foreach (GameObject effect in AreaBallEffects)
        {
            effect.SetActive(false);
        }
    }

    public void PlayHoleParticle()
    {
        Replay(HoleParticle, transform.position);
    }

    public void PlayPremiumEffects()
    {
        Replay(PremiumParticles, transform.position);
    }

    public void SetupPremiumParticles(bool enabled)
    {
        // Shown only when enabled and no free shot is available.
        PremiumParticles.SetActive(enabled && !LuckyShotManager.Instance.IsFreeShotAvailable);
    }

    public static void Replay(GameObject effect, Vector3 position)
    {
        effect.transform.position = position;
        // Turning the effect off first means turning it on restarts it even if it was already
        // active.
        effect.SetActive(false);
        effect.SetActive(true);
    }
}
