using System.Collections;
using TMPro;
using UnityEngine;
using Dig.Common;

namespace Dig
{
    /// <summary>
    /// A level select button: the level number, up to three stars, and a lock while the level is
    /// locked. Back from a level it can show the state from before and switch to the new one later.
    /// </summary>
    public class LevelButton : MonoBehaviour
    {
        public TextMeshPro NumberLabel;
        public GameObject[] StarSprites;
        public GameObject LockSprite;

        public LevelData LevelData;
        public bool WaitingToAnimate;

        public void SetLevelData(LevelData data)
        {
            LevelData = data;
            ShowLevelData(data);
        }

        /// <summary>
        /// Shows the state from before the level was played; when what the button shows has changed,
        /// it waits for StartAnimation to show the new one.
        /// </summary>
        public void PrepToAnimateLevelData(LevelData original, LevelData current)
        {
            LevelData = current;
            if (original.Unlocked != current.Unlocked || original.Stars != current.Stars)
            {
                ShowLevelData(original);
                WaitingToAnimate = true;
            }
            else
            {
                ShowLevelData(current);
            }
        }

        public void StartAnimation(float delay)
        {
            StartCoroutine(Animate(delay));
        }

        private IEnumerator Animate(float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowLevelData(LevelData);
            WaitingToAnimate = false;
        }

        private void ShowLevelData(LevelData data)
        {
            NumberLabel.text = data.LevelNumber.ToString();
            NumberLabel.gameObject.SetActive(data.Unlocked);
            LockSprite.SetActive(!data.Unlocked);
            for (int i = 0; i < StarSprites.Length; i++)
                StarSprites[i].SetActive(i < data.Stars);
        }
    }
}
