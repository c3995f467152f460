/*
 * Show and Hide both stop any fade still running, so the later call always takes over; without
 * animation they set the alpha at once. A hide fades from whatever alpha the cover has, so cutting
 * off a show partway carries on smoothly. The cover always ends inactive after a hide, and the
 * event fires only when a show fade runs to its end.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dig
{
    /// <summary>
    /// Covers the screen while scenes change. The cover fades in and out; an animated show raises
    /// LoadingFinishedAnimating once the screen is fully covered.
    /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        public tk2dSlicedSprite Cover;
        public float FadeTime = 0.5f;

        public event Action LoadingFinishedAnimating;

        public void Show(bool animate)
        {
            // Stopping here also means a Hide during a fading show cancels that show's
            // LoadingFinishedAnimating.
            StopAllCoroutines();
            Cover.gameObject.SetActive(true);
            if (animate)
            {
                StartCoroutine(Fade(0f, 1f, true));
            }
            else
            {
                SetAlpha(1f);
            }
        }

        public void Hide(bool animate)
        {
            StopAllCoroutines();
            // An already inactive cover is only set to zero alpha, with no fade.
            if (animate && Cover.gameObject.activeSelf)
            {
                // A show stopped at alpha 0.4 fades from 0.4 to 0, still over the full FadeTime.
                StartCoroutine(Fade(Cover.color.a, 0f, false));
            }
            else
            {
                SetAlpha(0f);
                Cover.gameObject.SetActive(false);
            }
        }

        private IEnumerator Fade(float from, float to, bool showing)
        {
            // Unscaled time keeps the fade running while Time.timeScale is zero.
            for (float t = 0f; t < FadeTime; t += Time.unscaledDeltaTime)
            {
                SetAlpha(Mathf.Lerp(from, to, t / FadeTime));
                yield return null;
            }
            // The loop exits before t reaches FadeTime, so the exact target is set here.
            SetAlpha(to);
            if (showing)
            {
                if (LoadingFinishedAnimating != null)
                    LoadingFinishedAnimating();
            }
            else
            {
                Cover.gameObject.SetActive(false);
            }
        }

        private void SetAlpha(float alpha)
        {
            Color color = Cover.color;
            color.a = alpha;
            Cover.color = color;
        }
    }
}
