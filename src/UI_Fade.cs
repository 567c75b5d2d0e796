using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-view fade panel under the player rig: fades the view to black or white and back.
/// </summary>
public class UI_Fade : MonoBehaviour
{
    [Tooltip("The panel that covers the view; the Image on this object when unset.")]
    public Image fadeImage;
    [Tooltip("Seconds a fade takes.")]
    public float fadeDuration = 1f;

    private Coroutine fading;

    void Awake()
    {
        if (!fadeImage)
        {
            fadeImage = GetComponent<Image>();
        }
    }

    public void FadeBlack()
    {
        Fade(Color.black, 0f, 1f);
    }

    public void FadeBlackOut()
    {
        Fade(Color.black, 1f, 0f);
    }

    public void FadeWhite()
    {
        Fade(Color.white, 0f, 1f);
    }

    public void FadeWhiteOut()
    {
        Fade(Color.white, 1f, 0f);
    }

    /// <summary>
    /// Replaces any fade under way. The panel is drawn only while it is not fully clear.
    /// </summary>
    private void Fade(Color color, float fromAlpha, float toAlpha)
    {
        if (!fadeImage)
        {
            return;
        }
        if (fading != null)
        {
            StopCoroutine(fading);
        }
        fading = StartCoroutine(FadeOverTime(color, fromAlpha, toAlpha));
    }

    private IEnumerator FadeOverTime(Color color, float fromAlpha, float toAlpha)
    {
        fadeImage.enabled = true;
        for (float t = 0f; t < fadeDuration; t += Time.deltaTime)
        {
            SetAlpha(color, Mathf.Lerp(fromAlpha, toAlpha, t / fadeDuration));
            yield return null;
        }
        SetAlpha(color, toAlpha);
        fadeImage.enabled = toAlpha > 0f;
        fading = null;
    }

    private void SetAlpha(Color color, float alpha)
    {
        color.a = alpha;
        fadeImage.color = color;
    }
}
