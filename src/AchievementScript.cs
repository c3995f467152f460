/*
 * Shows a pop-up for each unlocked achievement, one at a time. Start subscribes to the player
 * data's AchievementUnlocked event and hides the object. Each event is queued, and
 * ShowNextAchievement takes the oldest entry whenever nothing is on screen. Update then runs three
 * timed phases on unscaled real time: slide down, hold, fade out. When the fade ends it calls
 * ShowNextAchievement again, which either starts the next queued pop-up or hides the object.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Dig.Common;

namespace Dig
{
    public class AchievementScript : MonoBehaviour
    {
        public TextMeshPro AchievementHeading;
        public TextMeshPro AchievementName;
        public I2.Loc.Localize AchievementNameLocalise;
        public tk2dSprite AchievementIcon;
        public tk2dSlicedSprite AchievementBackground;
        private bool showing;
        /// <summary>
        /// Phase timers in seconds: 0.75 s move, 3 s hold, 2 s fade. Each phase starts only after
        /// the previous counter reaches its limit.
        /// </summary>
        private float moveTimeCounter;
        private float showTimeCounter;
        private float fadeTimeCounter;
        /// <summary>
        /// Real time of the previous frame. Every phase adds the gap since then, so a timeScale
        /// change does not stop the pop-up.
        /// </summary>
        private float lastUpdateTime;
        float moveTime = 0.75f;
        float showTime = 3f;
        float fadeTime = 2f;
        private Color fadeHeadingColor = Color.white;
        private Color fadeWhiteColor = Color.white;
        private Color fadeBlackColor = Color.black;
        readonly Vector3 startPosition = new Vector3(0, 0, 0);
        readonly Vector3 endPosition = new Vector3(0, -160, 0);
        /// <summary>
        /// First-in, first-out: entries are appended and always taken from index 0.
        /// </summary>
        private List<AchievementUnlockedEventArgs> achievementQueue = new List<AchievementUnlockedEventArgs>();

        // Use this for initialization
        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {
            // The heading keeps its own colour, and later only its alpha is changed.
            fadeHeadingColor = AchievementHeading.color;

            // The handler attached below stays on while the object is inactive, so unlocks are
            // still queued and reactivate it.
            gameObject.SetActive(false);

            gameObject.transform.localPosition = new Vector3(0, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
            lastUpdateTime = Time.realtimeSinceStartup;

            Utils.playerData.AchievementUnlocked += HandleAchievementUnlocked;
        }

        void OnDestroy()
        {
            // Detaches the handler so player data no longer calls into this destroyed component.
            Utils.playerData.AchievementUnlocked -= HandleAchievementUnlocked;
        }

        // Update is called once per frame
        void Update()
        {
            if (showing)
            {
                if (moveTimeCounter < moveTime)
                {
                    moveTimeCounter += Time.realtimeSinceStartup - lastUpdateTime;
                    transform.localPosition = Mathfx.Vector3Hermite(startPosition, endPosition, moveTimeCounter / moveTime);
                }
                else if (showTimeCounter < showTime)
                {
                    showTimeCounter += Time.realtimeSinceStartup - lastUpdateTime;
                }
                else if (fadeTimeCounter < fadeTime)
                {
                    fadeTimeCounter += Time.realtimeSinceStartup - lastUpdateTime;
                    // Clamping makes the final frame compute the end alpha exactly and makes the
                    // check below succeed.
                    if (fadeTimeCounter > fadeTime)
                    {
                        fadeTimeCounter = fadeTime;
                    }

                    // One alpha is copied to all three colours so heading, name, icon and
                    // background fade together.
                    fadeHeadingColor.a = Mathfx.Sinerp(1f, 0f, (fadeTime - fadeTimeCounter / fadeTime));
                    fadeWhiteColor.a = fadeHeadingColor.a;
                    fadeBlackColor.a = fadeHeadingColor.a;

                    UpdateTransparencies();

                    if (fadeTimeCounter >= fadeTime)
                    {
                        ShowNextAchievement();
                    }
                }
            }

            // Refreshed every frame, even when idle, so the next delta spans only one frame.
            lastUpdateTime = Time.realtimeSinceStartup;
        }

        private void HandleAchievementUnlocked(object sender, AchievementUnlockedEventArgs e)
        {
            achievementQueue.Add(e);

            // While a pop-up is showing, the new entry waits until the current fade finishes.
            if (!showing)
            {
                ShowNextAchievement();
            }
        }

        private void ShowNextAchievement()
        {
            if (achievementQueue.Count > 0)
            {
                AchievementUnlockedEventArgs achievement = achievementQueue[0];
                achievementQueue.RemoveAt(0);

                fadeWhiteColor.a = 1f;
                fadeBlackColor.a = 1f;
                fadeHeadingColor.a = 1f;
                moveTimeCounter = 0;
                showTimeCounter = 0;
                fadeTimeCounter = 0;
                // Alphas, counters and position are reset before activation, so the new pop-up
                // never appears faded or part-way down.
                transform.localPosition = startPosition;

                UpdateTransparencies();

                showing = true;
                gameObject.SetActive(true);

                AchievementIcon.SetSprite("Achievements_" + achievement.Definition.Key);
                AchievementNameLocalise.SetTerm("Achievement/"+ achievement.AchivementKey + "_Name");

                // Update does not run while the object is inactive, so the stored time may be old,
                // and resetting it keeps the first move step from jumping.
                lastUpdateTime = Time.realtimeSinceStartup;
            }
            else
            {
                // With an empty queue the pop-up is hidden, and the next unlock starts one
                // directly.
                showing = false;
                gameObject.SetActive(false);
            }
        }

        private void UpdateTransparencies()
        {
            AchievementHeading.color = fadeHeadingColor;
            AchievementName.color = fadeWhiteColor;
            AchievementIcon.color = fadeWhiteColor;
            AchievementBackground.color = fadeBlackColor;
        }
    }
}
