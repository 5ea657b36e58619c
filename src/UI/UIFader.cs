/*
 * Each fade stops the one running and moves the overlay's alpha on from its present value, so an
 * interrupted fade carries on without a jump.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen overlay: FadeIn covers the screen with a colour over the given time, FadeOut
/// uncovers it.
/// </summary>
public class UIFader : MonoBehaviour
{
    [SerializeField] private Image Overlay;

    public void FadeIn(float time, Color color)
    {
        Fade(time, color, 1f);
    }

    public void FadeOut(float time)
    {
        // Keeps the overlay's present colour and fades only its alpha.
        FadeOut(time, Overlay.color);
    }

    public void FadeOut(float time, Color color)
    {
        Fade(time, color, 0f);
    }

    private void Fade(float time, Color color, float alpha)
    {
        StopAllCoroutines();
        StartCoroutine(FadeCoroutine(time, color, alpha));
    }

    IEnumerator FadeCoroutine(float time, Color color, float alpha)
    {
        float startAlpha = Overlay.color.a;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            // The colour's RGB switches at once, while alpha moves linearly with elapsed time:
            // going from 0 to 1 over 0.5 s, alpha is 0.5 at 0.25 s.
            Overlay.color = new Color(color.r, color.g, color.b, startAlpha + (alpha - startAlpha) * t / time);
            yield return null;
        }
        // Lands exactly on the target, also when time is 0 and the loop never runs.
        Overlay.color = new Color(color.r, color.g, color.b, alpha);
    }
}
