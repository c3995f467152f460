/*
 * Slides a wave banner across the screen in three timed legs: the text panel enters from the left,
 * drifts through the centre, then exits right, while the bar graphic mirrors it from the opposite
 * side. Showing a banner takes two calls. SetupReadyForPlay stores the text and the first leg,
 * then Play copies them in and starts the state machine that Update advances. A linked shield
 * starts automatically as this one begins its exit, so banners can chain. Game pause freezes the
 * animation.
 */
using UnityEngine;
using TMPro;
using Dig.Common;

namespace Dig
{
    public class ActionShield : MonoBehaviour
    {
        /// <summary>
        /// Fraction of the current leg, from 0 to 1. It grows by deltaTime times speed, so a leg
        /// lasts 1/speed seconds.
        /// </summary>
        private float counter;
        private float z;

        public Transform BarsTransform;
        public Transform WaveTranform;
        public TextMeshPro WaveText;
        public TextMeshPro WaveTextOutline;

        /// <summary>
        /// Shield that is started when this one leaves its middle leg, if that shield has been set
        /// up.
        /// </summary>
        public ActionShield LinkedActionShield = null;
        public bool ReadyToPlay;

        /// <summary>
        /// True from Play until the middle leg ends. The exit leg still runs after it becomes
        /// false.
        /// </summary>
        public bool Playing;

        private Vector3 startPosition = Vector3.zero;
        private Vector3 endPosition = Vector3.zero;
        private float speed = 1f;
        private string nextText;
        private bool nextTextIsLocaliseKey;
        private Vector3 nextStartPosition = Vector3.zero;
        private Vector3 nextEndPosition = Vector3.zero;
        private float nextSpeed = 1f;

        /// <summary>
        /// Start is the entry leg, Middle the slow centre drift and End the exit. None means idle.
        /// </summary>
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
            // Small negative depth reused for every leg's positions. SetupReadyForPlay reads it,
            // so it holds -0.001 only once Start has run.
            z = -0.001f;
            startPosition = new Vector3(-640f, 0, z);
            WaveTranform.localPosition = startPosition;
            // Bars always take the negated wave position, so they sit at +640 while the wave is at
            // -640.
            BarsTransform.localPosition = -startPosition;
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
                        // On the switching frame the counter is reset before interpolating. That
                        // frame draws the new leg's first point, which matches where the old leg
                        // ended.
                        CurrentState = ActionState.Middle;
                        startPosition = new Vector3(-15f, 0, z);
                        endPosition = new Vector3(15f, 0, z);
                        // Speed 0.9 makes the centre drift last about 1.11 s, against about 0.57 s
                        // for each entry and exit leg at speed 1.75.
                        speed = 0.9f;
                        counter = 0f;
                    }

                    WaveTranform.localPosition = Mathfx.Vector3Hermite(startPosition, endPosition, counter);
                    BarsTransform.localPosition = Mathfx.Vector3Hermite(-startPosition, -endPosition, counter);
                }
                else if (CurrentState == ActionState.Middle)
                {
                    if (counter >= 1f)
                    {
                        CurrentState = ActionState.End;
                        startPosition = new Vector3(15f, 0, z);
                        endPosition = new Vector3(640f, 0, z);
                        speed = 1.75f;
                        counter = 0f;
                        // The linked shield starts without its own sound, and only if it is ready.
                        if(LinkedActionShield != null)
                        {
                            if(LinkedActionShield.ReadyToPlay == true)
                            {
                                LinkedActionShield.Play(false);
                            }
                        }
                        Playing = false;
                    }

                    WaveTranform.localPosition = Mathfx.Vector3Sinerp(startPosition, endPosition, counter);
                    BarsTransform.localPosition = Mathfx.Vector3Sinerp(-startPosition, -endPosition, counter);
                }
                else if (CurrentState == ActionState.End)
                {
                    if (counter >= 1f)
                    {
                        CurrentState = ActionState.None;
                        // Holding counter at 1 puts both transforms exactly at their end positions
                        // on the last frame.
                        counter = 1f;
                    }

                    WaveTranform.localPosition = Mathfx.Vector3Hermite(startPosition, endPosition, counter);
                    BarsTransform.localPosition = Mathfx.Vector3Hermite(-startPosition, -endPosition, counter);
                }
            }
        }

        public void SetupReadyForPlay(string text, bool textIsLocaliseKey)
        {
            nextText = text;
            nextTextIsLocaliseKey = textIsLocaliseKey;
            
            // The entry leg runs from -640 to -15 at speed 1.75.
            nextStartPosition = new Vector3(-640f, 0, z);
            nextEndPosition = new Vector3(-15f, 0, z);
            nextSpeed = 1.75f;

            ReadyToPlay = true;
        }

        public void Play(bool playStartSound)
        {
            // Play without a prior SetupReadyForPlay does nothing. ReadyToPlay is cleared here, so
            // each setup allows one play.
            if(ReadyToPlay == true)
            {
                if(nextTextIsLocaliseKey)
                {
                    // A localise key goes to the Localize components of both text objects, and
                    // otherwise the literal text is set.
                    WaveText.GetComponent<I2.Loc.Localize>().SetTerm(nextText);
                    WaveTextOutline.GetComponent<I2.Loc.Localize>().SetTerm(nextText);
                }
                else
                {
                    WaveText.text = nextText;
                    WaveTextOutline.text = nextText;
                }

                CurrentState = ActionState.Start;
                ReadyToPlay = false;
                Playing = true;
                startPosition = nextStartPosition;
                endPosition = nextEndPosition;
                speed = nextSpeed;

                WaveTranform.localPosition = startPosition;
                BarsTransform.localPosition = -startPosition;

                counter = 0f;
                if (playStartSound)
                {
                    Utils.gameAudioManager.PlayGameSound(GameAudioManager.GameSoundEffect.WaveTextWhoosh);
                }
            }
        }
    }
}
