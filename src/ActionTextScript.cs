/*
 * Plays a slide-across banner from a single call. Play sets the text and restarts a three-leg
 * animation that Update advances while the game is not paused. The label moves from -640 to -30,
 * drifts to 30, then leaves to 640. The bars always take the negated position, so they cross from
 * the other side. Each leg lasts 1/speed seconds: 0.5 s in, 1 s across and 0.5 s out.
 */
using UnityEngine;
using TMPro;
using Dig.Common;

namespace Dig
{
    public class ActionTextScript : MonoBehaviour
    {
        /// <summary>
        /// Fraction through the current leg. Update raises it by deltaTime times speed.
        /// </summary>
        private float counter;

        public TextMeshPro WaveText;
        public TextMeshPro WaveTextShadow;
        public GameObject ActionLabel;
        public GameObject ActionBars;

        private Vector3 startPosition = Vector3.zero;
        private Vector3 endPosition = Vector3.zero;
        private float speed = 1f;

        enum ActionState
        {
            None,
            Start,
            Middle,
            End
        }
        private ActionState CurrentState;

        // Use this for initialization
        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {
            transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
        }

        // Update is called once per frame
        void Update()
        {
            if (Utils.gameState.Paused) return;

            if (CurrentState != ActionState.None)
            {
                counter += Time.deltaTime * speed;

                if (CurrentState == ActionState.Start)
                {
                    if (counter >= 1f)
                    {
                        startPosition = new Vector3(-30f, 0, 0);
                        endPosition = new Vector3(30f, 0, 0);
                        speed = 1f;
                        counter = 0f;
                        // The counter is zeroed before drawing, so the switching frame shows the
                        // new leg's start, which equals the old leg's end.
                        CurrentState = ActionState.Middle;
                    }

                    ActionLabel.transform.localPosition = Mathfx.Vector3Sinerp(startPosition, endPosition, counter);
                    ActionBars.transform.localPosition = Mathfx.Vector3Sinerp(-startPosition, -endPosition, counter);
                }
                else if (CurrentState == ActionState.Middle)
                {
                    if (counter >= 1f)
                    {
                        startPosition = new Vector3(30f, 0, 0);
                        endPosition = new Vector3(640f, 0, 0);
                        speed = 2f;
                        counter = 0f;
                        CurrentState = ActionState.End;
                    }

                    // The middle leg uses plain linear Lerp, unlike the entry and exit legs.
                    ActionLabel.transform.localPosition = Vector3.Lerp(startPosition, endPosition, counter);
                    ActionBars.transform.localPosition = Vector3.Lerp(-startPosition, -endPosition, counter);
                }
                else if (CurrentState == ActionState.End)
                {
                    if (counter >= 1f)
                    {
                        CurrentState = ActionState.None;
                        // Returning here leaves the label where the last frame drew it, just short
                        // of 640.
                        return;
                    }

                    ActionLabel.transform.localPosition = Mathfx.Vector3Sinerp(startPosition, endPosition, counter);
                    ActionBars.transform.localPosition = Mathfx.Vector3Sinerp(-startPosition, -endPosition, counter);
                }
            }
        }

        public void Play(string text, bool textIsLocaliseKey)
        {
            if (textIsLocaliseKey)
            {
                WaveText.GetComponent<I2.Loc.Localize>().SetTerm(text);
                // The shadow text is optional and skipped when unassigned.
                if (WaveTextShadow != null)
                {
                    WaveTextShadow.GetComponent<I2.Loc.Localize>().SetTerm(text);
                }
            }
            else
            {
                WaveText.text = text;
                if (WaveTextShadow != null)
                {
                    WaveTextShadow.text = text;
                }
            }


            startPosition = new Vector3(-640f, 0, 0);
            endPosition = new Vector3(-30f, 0, 0);
            speed = 2f;

            // Play may be called mid-animation: resetting the counter and state restarts from the
            // entry leg.
            counter = 0f;

            CurrentState = ActionState.Start;

            // Both objects are placed at once, so nothing shows at a stale position before the
            // next Update.
            ActionLabel.transform.localPosition = startPosition;
            ActionBars.transform.localPosition = -startPosition;
        }
    }
}
