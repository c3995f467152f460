using System;
using System.Collections;
using UnityEngine;

namespace Dig
{
    /// <summary>
    /// A popup on its own object, a child of the screen that uses it, so hiding the popup never
    /// stops the screen's coroutines. Animated, it grows in and shrinks out by its scale.
    /// </summary>
    public class PopupDialog : MonoBehaviour
    {
        public float AnimationTime = 0.25f;

        public event EventHandler FinishedAnimating;
        public event EventHandler PopupClosed;

        public void Show(bool animate)
        {
            Show(animate, 0f);
        }

        /// <summary>
        /// The object is active from the call on, but stays at zero scale until the delay has
        /// passed; FinishedAnimating follows an animated show.
        /// </summary>
        public void Show(bool animate, float delay)
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            if (animate || delay > 0f)
            {
                transform.localScale = Vector3.zero;
                StartCoroutine(Grow(animate, delay));
            }
            else
            {
                transform.localScale = Vector3.one;
            }
        }

        /// <summary>An open popup closes and raises PopupClosed; a closed one stays as it is.</summary>
        public void Hide(bool animate)
        {
            if (!gameObject.activeSelf)
                return;
            StopAllCoroutines();
            if (animate)
            {
                StartCoroutine(Shrink());
            }
            else
            {
                Close();
            }
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        private IEnumerator Grow(bool animate, float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);
            if (animate)
            {
                for (float t = 0f; t < AnimationTime; t += Time.deltaTime)
                {
                    transform.localScale = Vector3.one * Mathfx.Hermite(0f, 1f, t / AnimationTime);
                    yield return null;
                }
            }
            transform.localScale = Vector3.one;
            if (animate && FinishedAnimating != null)
                FinishedAnimating(this, EventArgs.Empty);
        }

        private IEnumerator Shrink()
        {
            for (float t = 0f; t < AnimationTime; t += Time.deltaTime)
            {
                transform.localScale = Vector3.one * Mathfx.Hermite(1f, 0f, t / AnimationTime);
                yield return null;
            }
            Close();
        }

        private void Close()
        {
            transform.localScale = Vector3.zero;
            gameObject.SetActive(false);
            if (PopupClosed != null)
                PopupClosed(this, EventArgs.Empty);
        }
    }
}
