using UnityEngine;

namespace Dig
{
    /// <summary>
    /// The castle shown on the build screen's castle pages. CastleSprites holds the sprite names of
    /// the four castles; a change of castle can grow the new one in.
    /// </summary>
    public class MenuCastle : MonoBehaviour
    {
        public tk2dSprite CastleSprite;
        public string[] CastleSprites = new string[4];
        public float GrowTime = 0.25f;

        private float growCounter = 0f;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>The grow runs in Update, so it waits while the build screen is hidden.</summary>
        public void SetupCastle(int castleIndex, bool animate)
        {
            CastleSprite.SetSprite(CastleSprites[castleIndex]);
            if (animate)
            {
                growCounter = GrowTime;
                CastleSprite.transform.localScale = Vector3.zero;
            }
            else
            {
                growCounter = 0f;
                CastleSprite.transform.localScale = Vector3.one;
            }
        }

        private void Update()
        {
            if (growCounter > 0f)
            {
                growCounter -= Time.deltaTime;
                if (growCounter < 0f)
                    growCounter = 0f;
                CastleSprite.transform.localScale = Vector3.one * Mathfx.Hermite(1f, 0f, growCounter / GrowTime);
            }
        }
    }
}
