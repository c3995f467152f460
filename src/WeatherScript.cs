/*
 * ChangeWeather records the current sky and cloud colours as the start and takes the page's tints
 * from Utils as the target. Update then moves the blend forward each frame. Because the start is
 * read from the sprites, a change made during a blend carries on from the colours shown at that
 * moment.
 */
using UnityEngine;
using Dig.Common;

namespace Dig
{
    /// <summary>
    /// Tints the menu sky and clouds for the level page shown, blending over BlendTime when
    /// animated.
    /// </summary>
    public class WeatherScript : MonoBehaviour
    {
        public tk2dSlicedSprite Sky;
        public tk2dSprite[] Clouds;
        public float BlendTime = 0.5f;

        private float blendCounter = 0f;
        private Color skyFrom;
        private Color skyTo;
        private Color[] cloudsFrom;
        private Color cloudTo;

        public void ChangeWeather(bool animate, int pageNumber)
        {
            skyFrom = Sky.color;
            skyTo = Utils.GetChapterTint(pageNumber, true);
            cloudsFrom = new Color[Clouds.Length];
            for (int i = 0; i < Clouds.Length; i++)
                cloudsFrom[i] = Clouds[i].color;
            cloudTo = Utils.GetCloudTint(pageNumber);

            if (animate)
            {
                blendCounter = BlendTime;
            }
            else
            {
                blendCounter = 0f;
                // A counter of zero also stops any blend in progress, so Update cannot overwrite
                // the target afterwards.
                Blend(1f);
            }
        }

        private void Update()
        {
            // The counter starts at zero, so Blend never runs here before ChangeWeather has filled
            // cloudsFrom.
            if (blendCounter > 0f)
            {
                blendCounter -= Time.deltaTime;
                if (blendCounter < 0f)
                    blendCounter = 0f;
                // With BlendTime 0.5 and 0.2 left, t is 1 - 0.4 = 0.6; clamping the counter at
                // zero makes the last step exactly 1.
                Blend(1f - blendCounter / BlendTime);
            }
        }

        private void Blend(float t)
        {
            Sky.color = Color.Lerp(skyFrom, skyTo, t);
            for (int i = 0; i < Clouds.Length; i++)
                Clouds[i].color = Color.Lerp(cloudsFrom[i], cloudTo, t);
        }
    }
}
